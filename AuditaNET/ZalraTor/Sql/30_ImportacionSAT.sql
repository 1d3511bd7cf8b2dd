-- Where the CFDI import (CLS_ImportarCFDISATv2) writes each table it loads: book FieldsImport (CLS_FieldsImport_Info) and its column
-- mapping (detail, CLS_FieldsImportDetail_Info); the destination books of the SAT CFDI.
EXEC dbo.usp_RegistraBook 'FieldsImport', 'FieldsImport', 'FieldsImportDET';
EXEC dbo.usp_RegistraBook 'gComprobanteSATENC', 'gComprobanteSATENC', 'gComprobanteSATDET';
EXEC dbo.usp_RegistraBook 'Aud_ImpuestosTraslados', 'Aud_ImpuestosTraslados';
EXEC dbo.usp_RegistraBook 'Aud_ImpuestosRetenciones', 'Aud_ImpuestosRetenciones';
GO
IF OBJECT_ID('FieldsImport') IS NULL
CREATE TABLE FieldsImport (NUM_DOC INT NOT NULL PRIMARY KEY, Producto NVARCHAR(50) NOT NULL, BookOrigen NVARCHAR(100) NOT NULL, BookDestino NVARCHAR(100) NOT NULL,
    BookDestinoInterno NVARCHAR(128) NOT NULL);
GO
IF OBJECT_ID('FieldsImportDET') IS NULL
CREATE TABLE FieldsImportDET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL, CampoOrigen NVARCHAR(128) NOT NULL, CampoDestino NVARCHAR(128) NOT NULL,
    TipoCampo NVARCHAR(50) NULL, Parametro NVARCHAR(250) NULL);
GO
IF OBJECT_ID('gComprobanteSATENC') IS NULL
CREATE TABLE gComprobanteSATENC (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, CVE_ENC INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, CONT_ENC INT NULL,
    CantidadConLetraSAT NVARCHAR(500) NULL, CondicionesDePagoSAT NVARCHAR(500) NULL, DescuentoSAT FLOAT NULL, EmisorCalleSAT NVARCHAR(255) NULL,
    EmisorCodigoPostalSAT NVARCHAR(50) NULL, EmisorColoniaSAT NVARCHAR(255) NULL, EmisorEstadoSAT NVARCHAR(255) NULL, EmisorMunicipioSAT NVARCHAR(255) NULL,
    EmisorNoExteriorSAT NVARCHAR(50) NULL, EmisorPaisSAT NVARCHAR(255) NULL, EmisorRazonSocialSAT NVARCHAR(500) NULL, EmisorRFCSAT NVARCHAR(20) NULL,
    FolioSAT NVARCHAR(100) NULL, FormaDePagoSAT NVARCHAR(100) NULL, SATNoCertificadoSAT NVARCHAR(50) NULL, ReceptorCalleSAT NVARCHAR(255) NULL,
    ReceptorCodigoPostalSAT NVARCHAR(50) NULL, ReceptorColoniaSAT NVARCHAR(255) NULL, ReceptorEstadoSAT NVARCHAR(255) NULL, ReceptorMunicipioSAT NVARCHAR(255) NULL,
    ReceptorNoExteriorSAT NVARCHAR(50) NULL, ReceptorPaisSAT NVARCHAR(255) NULL, ReceptorRazonSocialSAT NVARCHAR(500) NULL, ReceptorRFCSAT NVARCHAR(20) NULL,
    SelloCFDSAT NVARCHAR(MAX) NULL, SATSelloSAT NVARCHAR(MAX) NULL, SerieSAT NVARCHAR(100) NULL, UUIDSAT NVARCHAR(50) NULL, ConfirmacionSAT NVARCHAR(50) NULL,
    TipoRelacionSAT NVARCHAR(10) NULL, CfdiRelacionadoUUIDSAT NVARCHAR(MAX) NULL, ReceptorResidenciafiscalSAT NVARCHAR(10) NULL, ReceptorNumRegIdTribSAT NVARCHAR(50) NULL,
    ReceptorUsoCFDISAT NVARCHAR(10) NULL, FechaTimbradoSAT DATETIME NULL, IdgMaestraSAT INT NULL, IvaSAT FLOAT NULL, SubtotalSAT FLOAT NULL, TotalSAT FLOAT NULL,
    ExportacionSAT NVARCHAR(10) NULL, DomicilioFiscalReceptorSAT NVARCHAR(10) NULL, RegimenFiscalReceptorSAT NVARCHAR(10) NULL);
GO
IF OBJECT_ID('gComprobanteSATDET') IS NULL
CREATE TABLE gComprobanteSATDET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL, CVE_BLOQ INT NULL, CVE_ENC INT NULL, FHA_ALTA DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, CONT_DET INT NULL, ClaveProducto NVARCHAR(255) NULL,
    Descripcion NVARCHAR(MAX) NULL, noIdentificacion NVARCHAR(255) NULL, unidad NVARCHAR(100) NULL, ClaveProdServ NVARCHAR(20) NULL, ClaveUnidad NVARCHAR(20) NULL,
    TrasladoImpuesto NVARCHAR(10) NULL, TrasladoTipoFactor NVARCHAR(20) NULL, RetencionImpuesto NVARCHAR(10) NULL, RetencionTipoFactor NVARCHAR(20) NULL,
    Cantidad FLOAT NULL, Importe FLOAT NULL, valorUnitario FLOAT NULL, DescuentoConcepto FLOAT NULL, TrasladoBase FLOAT NULL, TrasladoTasaoCuota FLOAT NULL,
    TrasladoImporte FLOAT NULL, IvaTraslado FLOAT NULL, IEPSTraslado FLOAT NULL, RetencionBase FLOAT NULL, RetencionTasaoCuota FLOAT NULL, RetencionImporte FLOAT NULL,
    ObjetoImp NVARCHAR(10) NULL);
GO
IF OBJECT_ID('Aud_ImpuestosTraslados') IS NULL
CREATE TABLE Aud_ImpuestosTraslados (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL, impuesto NVARCHAR(10) NULL,
    tipoFactor NVARCHAR(20) NULL, IdComprobante INT NULL, tasa FLOAT NULL, importe FLOAT NULL, Base FLOAT NULL);
GO
IF OBJECT_ID('Aud_ImpuestosRetenciones') IS NULL
CREATE TABLE Aud_ImpuestosRetenciones (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_ENC INT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, FHA_CAMBIO DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, ULTIMOUSR NVARCHAR(50) NULL, ACTUALIZADO BIT NULL, NUMDOCPADRE INT NULL, BLQPADRE INT NULL, CONT_ENC INT NULL, impuesto NVARCHAR(10) NULL,
    IdComprobante INT NULL, importe FLOAT NULL);
GO
-- CLS_UtilImport loads the taxes of the imported CFDI again through a work table made from these books' templates.
EXEC dbo.usp_RegistraPlantilla 'Aud_ImpuestosTraslados';
EXEC dbo.usp_RegistraPlantilla 'Aud_ImpuestosRetenciones';
GO
-- The mapping of the product AuditaNet: each loaded table to its book; a column C of the loaded table goes to the column of the book's table
-- that is C with "SAT" put in (gMaestraSAT: Folio -> FolioSAT, Observaciones1 -> ObservacionesSAT1; gComprobanteSATENC: Sello -> SATSelloSAT).
IF NOT EXISTS (SELECT 1 FROM FieldsImport WHERE Producto = 'AuditaNet')
BEGIN
    INSERT INTO FieldsImport (NUM_DOC, Producto, BookOrigen, BookDestino, BookDestinoInterno) VALUES (1, 'AuditaNet', 'gMaestra', 'gMaestraSAT', 'gMaestraSAT'),
        (2, 'AuditaNet', 'gComprobanteENC', 'gComprobanteSATENC', 'gComprobanteSATENC'), (3, 'AuditaNet', 'gComprobanteDET', 'gComprobanteSATENC', 'gComprobanteSATDET'),
        (4, 'AuditaNet', 'ImpuestosTraslados', 'Aud_ImpuestosTraslados', 'Aud_ImpuestosTraslados'), (5, 'AuditaNet', 'ImpuestosRetenciones', 'Aud_ImpuestosRetenciones', 'Aud_ImpuestosRetenciones');
    INSERT INTO FieldsImportDET (NUM_DOC, CampoOrigen, CampoDestino)
    SELECT F.NUM_DOC, REPLACE(C.COLUMN_NAME, 'SAT', ''), C.COLUMN_NAME FROM FieldsImport F INNER JOIN INFORMATION_SCHEMA.COLUMNS C ON C.TABLE_NAME = F.BookDestinoInterno
    WHERE F.Producto = 'AuditaNet' AND C.COLUMN_NAME NOT IN ('IDDET', 'CONT_DET') AND (F.NUM_DOC > 1 OR C.COLUMN_NAME = 'NUM_DOC'
        OR (C.COLUMN_NAME LIKE '%SAT%' AND C.COLUMN_NAME NOT IN ('SucursalSAT', 'DeduccionImporteSATSAT', 'numOrdenSAT') AND C.COLUMN_NAME NOT LIKE 'Observaciones%SAT'));
END
GO
-- The project's company (book Compania, CoreFoundation CLS_CompaniaBAL): its RFC tells issued CFDI from received ones.
EXEC dbo.usp_RegistraBook 'Compania', 'Compania';
GO
IF OBJECT_ID('Compania') IS NULL
CREATE TABLE Compania (NUM_DOC INT NOT NULL PRIMARY KEY, Rfc NVARCHAR(20) NULL, RazonSocial NVARCHAR(500) NULL);
GO
-- The SAT mass download (SATWSProcess): the requests (SATWSSolicitud, CLS_SolicitudInfo), their verifications (SATWSVerificacion),
-- the packages downloaded (SATWSDescarga) and the days each request covers (SAT_CFDI_Diario, CLS_SatCfdiDiarioInfo).
EXEC dbo.usp_RegistraBook 'SATWSSolicitud', 'SATWSSolicitud';
EXEC dbo.usp_RegistraBook 'SATWSVerificacion', 'SATWSVerificacion';
EXEC dbo.usp_RegistraBook 'SATWSDescarga', 'SATWSDescarga';
EXEC dbo.usp_RegistraBook 'SAT_CFDI_Diario', 'SAT_CFDI_Diario';
GO
IF OBJECT_ID('SATWSSolicitud') IS NULL
CREATE TABLE SATWSSolicitud (NUM_DOC INT NOT NULL PRIMARY KEY, FechaSolicitud DATETIME NULL, FechaInicial DATETIME NULL, FechaFinal DATETIME NULL,
    RFCSolicitante NVARCHAR(20) NULL, RFCEmisor NVARCHAR(20) NULL, RFCReceptor NVARCHAR(20) NULL, TipoSolicitud NVARCHAR(20) NULL, IdSolicitud NVARCHAR(50) NULL,
    CodEstatus NVARCHAR(10) NULL, Mensaje NVARCHAR(500) NULL, EstatusAuditaNET INT NULL, DescEstatusAuditaNET NVARCHAR(50) NULL, NumVerificaciones INT NULL,
    ImportClients BIT NULL, ImportSuppliers BIT NULL, ImportEmployes BIT NULL, ImportProducts BIT NULL, ImportSuplierProduct BIT NULL, ImportEmployesProduct BIT NULL,
    Overwrite BIT NULL, KeepFiles BIT NULL, VerReporte BIT NULL, Prioridad INT NULL);
GO
IF OBJECT_ID('SATWSVerificacion') IS NULL
CREATE TABLE SATWSVerificacion (NUM_DOC INT NOT NULL PRIMARY KEY, IdSolicitud NVARCHAR(50) NULL, RFCSolicitante NVARCHAR(20) NULL, EstadoSolicitud NVARCHAR(10) NULL,
    CodigoEstadoSolicitud NVARCHAR(10) NULL, CodEstatus NVARCHAR(10) NULL, Mensaje NVARCHAR(500) NULL, NumeroCFDIs INT NULL, IdsPaquete NVARCHAR(MAX) NULL, EstatusAuditaNET INT NULL);
GO
IF OBJECT_ID('SATWSDescarga') IS NULL
CREATE TABLE SATWSDescarga (NUM_DOC INT NOT NULL PRIMARY KEY, IdSolicitud NVARCHAR(50) NULL, IdPaquete NVARCHAR(100) NULL, RFCSolicitante NVARCHAR(20) NULL,
    CodEstatus NVARCHAR(10) NULL, Mensaje NVARCHAR(500) NULL, NombreZip NVARCHAR(260) NULL, RutaZip NVARCHAR(1000) NULL);
GO
IF OBJECT_ID('SAT_CFDI_Diario') IS NULL
CREATE TABLE SAT_CFDI_Diario (NUM_DOC INT NOT NULL PRIMARY KEY, Fecha DATETIME NULL, TipoComprobante INT NULL, Cantidad INT NULL, MasQuinientos BIT NULL,
    Estatus INT NULL, IdSolicitud INT NULL, Actualizado BIT NULL);
GO
-- The company's FIEL that signs the requests to the SAT (book Aud_FielTemporal, CLS_FielTemporal_DAL).
EXEC dbo.usp_RegistraBook 'Aud_FielTemporal', 'Aud_FielTemporal';
GO
IF OBJECT_ID('Aud_FielTemporal') IS NULL
CREATE TABLE Aud_FielTemporal (NUM_DOC INT NOT NULL PRIMARY KEY, RutaCertificado NVARCHAR(4000) NULL, RutaKey NVARCHAR(4000) NULL, RFC NVARCHAR(250) NULL,
    ClavePrivada NVARCHAR(250) NULL, ValidoDe DATETIME NULL, ValidoHasta DATETIME NULL, Notificar BIT NULL DEFAULT 0, FHA_ALTA DATETIME NULL DEFAULT GETDATE());
