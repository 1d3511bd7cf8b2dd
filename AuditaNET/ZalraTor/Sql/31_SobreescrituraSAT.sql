-- The books that an import with overwrite clears of the CFDI it brings again (CLS_gMaestraSAT_DAL.ExecDeleteUUIDs).
-- gRecibosSAT and ComercioExteriorMercanciaSAT carry the columns that the payroll and foreign trade report procedures (Core CLS_Reports_BAL) read.
EXEC dbo.usp_RegistraBook 'ACuentaTercerosSAT', 'ACuentaTercerosSAT';
EXEC dbo.usp_RegistraBook 'ComplementosPagosPagoSAT', 'ComplementosPagosPagoSAT';
EXEC dbo.usp_RegistraBook 'ComplementosPagosDoctoRelacionadoSAT', 'ComplementosPagosDoctoRelacionadoSAT';
EXEC dbo.usp_RegistraBook 'ComplementosPagosImpuestosSAT', 'ComplementosPagosImpuestosSAT';
EXEC dbo.usp_RegistraBook 'ComplementosPagosTrasladoSAT', 'ComplementosPagosTrasladoSAT';
EXEC dbo.usp_RegistraBook 'ComplementosPagosRetencionSAT', 'ComplementosPagosRetencionSAT';
EXEC dbo.usp_RegistraBook 'ComplementosPagosTotalesSAT', 'ComplementosPagosTotalesSAT';
EXEC dbo.usp_RegistraBook 'gRecibosSAT', 'gRecibosSAT';
EXEC dbo.usp_RegistraBook 'ComercioExteriorSAT', 'ComercioExteriorSAT';
EXEC dbo.usp_RegistraBook 'ComercioExteriorMercanciaSAT', 'ComercioExteriorMercanciaSAT';
EXEC dbo.usp_RegistraBook 'MercanciaDescripcionEspecificaSAT', 'MercanciaDescripcionEspecificaSAT';
EXEC dbo.usp_RegistraBook 'Aud_ImpuestoProducto', 'Aud_ImpuestoProducto';
EXEC dbo.usp_RegistraBook 'AddendaNumOrdenSAT', 'AddendaNumOrdenSAT';
EXEC dbo.usp_RegistraBook 'ValesDeDespensaSAT', 'ValesDeDespensaSAT', 'ValesDeDespensaSATDET';
EXEC dbo.usp_RegistraBook 'TipoRelacionCFDISAT', 'TipoRelacionCFDISAT';
EXEC dbo.usp_RegistraBook 'UUIDRelacionadoCFDISAT', 'UUIDRelacionadoCFDISAT';
GO
IF OBJECT_ID('ACuentaTercerosSAT') IS NULL CREATE TABLE ACuentaTercerosSAT (NUM_DOC INT NOT NULL PRIMARY KEY, gMaestraSATID INT NULL);
IF OBJECT_ID('ComplementosPagosPagoSAT') IS NULL
CREATE TABLE ComplementosPagosPagoSAT (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, USUARIO NVARCHAR(50) NULL, CONT_ENC INT NULL,
    OperacionIdSAT INT NULL, FechaPagoSAT DATETIME NULL, FormaDePagoPSAT NVARCHAR(50) NULL,
    MonedaPSAT NVARCHAR(50) NULL, TipoCambioPSAT FLOAT NULL, MontoSAT FLOAT NULL, NumOperacionSAT NVARCHAR(100) NULL, RFCSAT NVARCHAR(50) NULL,
    RfcEmisorCtaOrdSAT NVARCHAR(50) NULL, NomBancoOrdExtSAT NVARCHAR(300) NULL, CtaOrdenanteSAT NVARCHAR(50) NULL, RfcEmisorCtaBenSAT NVARCHAR(50) NULL,
    CtaBeneficiarioSAT NVARCHAR(50) NULL, TipoCadPagoSAT NVARCHAR(50) NULL, CertPagoSAT NVARCHAR(MAX) NULL, CadPagoSAT NVARCHAR(MAX) NULL, SelloPagoSAT NVARCHAR(MAX) NULL);
IF OBJECT_ID('ComplementosPagosDoctoRelacionadoSAT') IS NULL
CREATE TABLE ComplementosPagosDoctoRelacionadoSAT (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, USUARIO NVARCHAR(50) NULL, CONT_ENC INT NULL, OperacionIdSAT INT NULL, IdDocumentoSAT NVARCHAR(50) NULL, SerieSAT NVARCHAR(50) NULL,
    FolioSAT NVARCHAR(50) NULL, MonedaDRSAT NVARCHAR(50) NULL, TipoCambioDRSAT NVARCHAR(50) NULL, MetodoDePagoDRSAT NVARCHAR(50) NULL, NumParcialidadSAT NVARCHAR(50) NULL,
    ImpSaldoAntSAT NVARCHAR(50) NULL, ImpPagadoSAT NVARCHAR(50) NULL, ImpSaldoInsolutoSAT NVARCHAR(50) NULL);
IF OBJECT_ID('ComplementosPagosImpuestosSAT') IS NULL CREATE TABLE ComplementosPagosImpuestosSAT (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, CONT_ENC INT NULL, OperacionIdSAT INT NULL, TotalImpuestosRetenidosSAT NVARCHAR(50) NULL, TotalImpuestosTrasladadosSAT NVARCHAR(50) NULL);
IF OBJECT_ID('ComplementosPagosTrasladoSAT') IS NULL CREATE TABLE ComplementosPagosTrasladoSAT (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, CONT_ENC INT NULL, OperacionIdSAT INT NULL, ImpuestoSAT NVARCHAR(50) NULL, TipoFactorSAT NVARCHAR(50) NULL, TasaOCuotaSAT NVARCHAR(50) NULL, ImporteSAT NVARCHAR(50) NULL);
IF OBJECT_ID('ComplementosPagosRetencionSAT') IS NULL CREATE TABLE ComplementosPagosRetencionSAT (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL,
    USUARIO NVARCHAR(50) NULL, CONT_ENC INT NULL, OperacionIdSAT INT NULL, ImpuestoSAT NVARCHAR(50) NULL, ImporteSAT NVARCHAR(50) NULL);
IF OBJECT_ID('ComplementosPagosTotalesSAT') IS NULL CREATE TABLE ComplementosPagosTotalesSAT (NUM_DOC INT NOT NULL PRIMARY KEY, OperacionIdSAT INT NULL,
    TotalRetencionesIVASAT FLOAT NULL, TotalRetencionesISRSAT FLOAT NULL, TotalRetencionesIEPSSAT FLOAT NULL, TotalTrasladosBaseIVA16SAT FLOAT NULL, TotalTrasladosImpuestoIVA16SAT FLOAT NULL,
    TotalTrasladosBaseIVA8SAT FLOAT NULL, TotalTrasladosImpuestoIVA8SAT FLOAT NULL, TotalTrasladosBaseIVA0SAT FLOAT NULL, TotalTrasladosImpuestoIVA0SAT FLOAT NULL,
    TotalTrasladosBaseIVAExentoSAT FLOAT NULL, MontoTotalPagosSAT FLOAT NULL);
IF OBJECT_ID('gRecibosSAT') IS NULL
CREATE TABLE gRecibosSAT (NUM_DOC INT NOT NULL PRIMARY KEY, ComprobanteIdSAT INT NULL, TipoMovimientoSAT NVARCHAR(10) NULL, TipoPercepcion_DeduccionSAT NVARCHAR(50) NULL,
    ClaveSAT NVARCHAR(50) NULL, ConceptoSAT NVARCHAR(500) NULL, ImporteGravadoSAT FLOAT NULL, ImporteExentoSAT FLOAT NULL, ProcesadoSAT INT NULL,
    DeduccionImporteSAT FLOAT NULL, IdOperationSAT INT NULL, TipoOtroPagoSAT NVARCHAR(50) NULL, OtroPagoClaveSAT NVARCHAR(50) NULL, OtroPagoConceptoSAT NVARCHAR(500) NULL,
    OtroPagoImporteSAT FLOAT NULL);
IF OBJECT_ID('ComercioExteriorSAT') IS NULL CREATE TABLE ComercioExteriorSAT (NUM_DOC INT NOT NULL PRIMARY KEY, OperacionIdSAT INT NULL);
IF OBJECT_ID('ComercioExteriorMercanciaSAT') IS NULL
CREATE TABLE ComercioExteriorMercanciaSAT (NUM_DOC INT NOT NULL PRIMARY KEY, OperacionIdSAT INT NULL, NoIdentificacionSAT NVARCHAR(100) NULL, FraccionArancelariaSAT NVARCHAR(20) NULL,
    UnidadAduanaSAT NVARCHAR(10) NULL, CantidadAduanaSAT FLOAT NULL, ValorUnitarioAduanaSAT FLOAT NULL, ValorDolaresSAT FLOAT NULL);
IF OBJECT_ID('MercanciaDescripcionEspecificaSAT') IS NULL CREATE TABLE MercanciaDescripcionEspecificaSAT (NUM_DOC INT NOT NULL PRIMARY KEY, OperacionIdSAT INT NULL);
IF OBJECT_ID('Aud_ImpuestoProducto') IS NULL CREATE TABLE Aud_ImpuestoProducto (NUM_DOC INT NOT NULL PRIMARY KEY, IdDetalle INT NULL);
IF OBJECT_ID('AddendaNumOrdenSAT') IS NULL CREATE TABLE AddendaNumOrdenSAT (NUM_DOC INT NOT NULL PRIMARY KEY, UUIDSAT NVARCHAR(50) NULL);
IF OBJECT_ID('ValesDeDespensaSAT') IS NULL CREATE TABLE ValesDeDespensaSAT (NUM_DOC INT NOT NULL PRIMARY KEY, UUIDSAT NVARCHAR(50) NULL);
IF OBJECT_ID('ValesDeDespensaSATDET') IS NULL CREATE TABLE ValesDeDespensaSATDET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL);
IF OBJECT_ID('TipoRelacionCFDISAT') IS NULL
CREATE TABLE TipoRelacionCFDISAT ([NUM_DOC] INT NOT NULL PRIMARY KEY, [CVE_BLOQ] INT NULL, [FHA_ALTA] DATETIME NULL, [FHA_CAMBIO] DATETIME NULL,
    [USUARIO] NVARCHAR(50) NULL, [ULTIMOUSR] NVARCHAR(50) NULL, [ACTUALIZADO] BIT NULL, [NUMDOCPADRE] INT NULL, [BLQPADRE] INT NULL, [CONT_ENC] INT NULL,
    [Tipo] NVARCHAR(4) NULL, [UUIDMaestra] NVARCHAR(70) NULL, [IdOperacion] INT NULL);
IF OBJECT_ID('UUIDRelacionadoCFDISAT') IS NULL
CREATE TABLE UUIDRelacionadoCFDISAT ([NUM_DOC] INT NOT NULL PRIMARY KEY, [CVE_BLOQ] INT NULL, [FHA_ALTA] DATETIME NULL, [FHA_CAMBIO] DATETIME NULL,
    [USUARIO] NVARCHAR(50) NULL, [ULTIMOUSR] NVARCHAR(50) NULL, [ACTUALIZADO] BIT NULL, [NUMDOCPADRE] INT NULL, [BLQPADRE] INT NULL, [CONT_ENC] INT NULL,
    [IdTipo] INT NULL, [TipoRelacion] NVARCHAR(4) NULL, [UUIDMaestra] NVARCHAR(70) NULL, [IdOperacion] INT NULL, [UUIDRelacionado] NVARCHAR(70) NULL);
GO
-- The import's mapping (FieldsImport, 30_ImportacionSAT.sql) of the payment complements and the related CFDI, once their tables stand:
-- parents before children, each column C of the loaded table to the book's column that is C with "SAT" put in.
IF NOT EXISTS (SELECT 1 FROM FieldsImport WHERE Producto = 'AuditaNet' AND NUM_DOC = 6)
BEGIN
    INSERT INTO FieldsImport (NUM_DOC, Producto, BookOrigen, BookDestino, BookDestinoInterno) VALUES
        (6, 'AuditaNet', 'ComplementosPagosPago', 'ComplementosPagosPagoSAT', 'ComplementosPagosPagoSAT'),
        (7, 'AuditaNet', 'ComplementosPagosDoctoRelacionado', 'ComplementosPagosDoctoRelacionadoSAT', 'ComplementosPagosDoctoRelacionadoSAT'),
        (8, 'AuditaNet', 'TipoRelacionCFDI', 'TipoRelacionCFDISAT', 'TipoRelacionCFDISAT'), (9, 'AuditaNet', 'UUIDRelacionadoCFDI', 'UUIDRelacionadoCFDISAT', 'UUIDRelacionadoCFDISAT');
    INSERT INTO FieldsImportDET (NUM_DOC, CampoOrigen, CampoDestino)
    SELECT F.NUM_DOC, REPLACE(C.COLUMN_NAME, 'SAT', ''), C.COLUMN_NAME FROM FieldsImport F INNER JOIN INFORMATION_SCHEMA.COLUMNS C ON C.TABLE_NAME = F.BookDestinoInterno
    WHERE F.Producto = 'AuditaNet' AND F.NUM_DOC > 5;
END
GO
-- The same for the payment taxes and totals (Pagos 1.0 and 2.0), the payroll receipts and the foreign trade complement with its goods.
IF NOT EXISTS (SELECT 1 FROM FieldsImport WHERE Producto = 'AuditaNet' AND NUM_DOC = 10)
BEGIN
    INSERT INTO FieldsImport (NUM_DOC, Producto, BookOrigen, BookDestino, BookDestinoInterno) VALUES
        (10, 'AuditaNet', 'ComplementosPagosImpuestos', 'ComplementosPagosImpuestosSAT', 'ComplementosPagosImpuestosSAT'),
        (11, 'AuditaNet', 'ComplementosPagosTraslado', 'ComplementosPagosTrasladoSAT', 'ComplementosPagosTrasladoSAT'),
        (12, 'AuditaNet', 'ComplementosPagosRetencion', 'ComplementosPagosRetencionSAT', 'ComplementosPagosRetencionSAT'),
        (13, 'AuditaNet', 'ComplementosPagosTotales', 'ComplementosPagosTotalesSAT', 'ComplementosPagosTotalesSAT'), (14, 'AuditaNet', 'gRecibos', 'gRecibosSAT', 'gRecibosSAT'),
        (15, 'AuditaNet', 'ComercioExterior', 'ComercioExteriorSAT', 'ComercioExteriorSAT'), (16, 'AuditaNet', 'ComercioExteriorMercancia', 'ComercioExteriorMercanciaSAT', 'ComercioExteriorMercanciaSAT');
    INSERT INTO FieldsImportDET (NUM_DOC, CampoOrigen, CampoDestino)
    SELECT F.NUM_DOC, REPLACE(C.COLUMN_NAME, 'SAT', ''), C.COLUMN_NAME FROM FieldsImport F INNER JOIN INFORMATION_SCHEMA.COLUMNS C ON C.TABLE_NAME = F.BookDestinoInterno
    WHERE F.Producto = 'AuditaNet' AND F.NUM_DOC > 9;
END
GO
