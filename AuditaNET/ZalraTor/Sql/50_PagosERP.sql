-- ERP payments and their reconciliation with the SAT payment complements: the payments imported from the ERP (book PagosERP),
-- the reconciliation results (book PagosConciliados, invoices in the detail), its settings (book ConfigERP, templates in the
-- detail) and the manual reconciliations (book ConciliacionManualREP); the SAT payment complements they read are in 31_SobreescrituraSAT.sql.
EXEC dbo.usp_RegistraBook 'PagosERP', 'PagosERP';
EXEC dbo.usp_RegistraBook 'PagosConciliados', 'PagosConciliados', 'PagosConciliados_DET';
EXEC dbo.usp_RegistraBook 'ConfigERP', 'ConfigERP', 'ConfigERP_DET';
EXEC dbo.usp_RegistraBook 'ConciliacionManualREP', 'ConciliacionManualREP', 'ConciliacionManualREP_DET';
GO
IF OBJECT_ID('PagosERP') IS NULL
CREATE TABLE PagosERP (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, USUARIO NVARCHAR(50) NULL, NUMDOCPADRE INT NULL,
    BLQPADRE INT NULL, CONT_ENC INT NULL, [Version] NVARCHAR(10) NULL, RFCEmisor NVARCHAR(15) NULL, OrigenComprobante NVARCHAR(20) NULL,
    TipoComprobante NVARCHAR(255) NULL, NoDocumentoPago NVARCHAR(50) NULL, SeriePago NVARCHAR(50) NULL, FolioPago NVARCHAR(50) NULL, UUIDPago NVARCHAR(50) NULL,
    ClaveProveedor NVARCHAR(255) NULL, RFCProveedor NVARCHAR(255) NULL, RazonSocialProveedor NVARCHAR(500) NULL, FechaPago DATETIME NULL, FormaPago NVARCHAR(255) NULL,
    Moneda NVARCHAR(255) NULL, TipoCambio FLOAT NULL, MontoPago FLOAT NULL, FechaRegistro DATETIME NULL, SerieFactura NVARCHAR(50) NULL, FolioFactura NVARCHAR(50) NULL,
    UUIDFactura NVARCHAR(50) NULL, FechaFacturacion DATETIME NULL, MonedaDR NVARCHAR(30) NULL, TipoCambioDR FLOAT NULL, Parcialidad NVARCHAR(255) NULL,
    ImporteFactura FLOAT NULL, ImportePagado FLOAT NULL, SaldoFactura FLOAT NULL, Departamento NVARCHAR(255) NULL, ReferenciaERP NVARCHAR(1000) NULL,
    HasError BIT NULL, MetodoPago NVARCHAR(255) NULL, Comentarios NVARCHAR(2000) NULL);
GO
IF OBJECT_ID('PagosConciliados') IS NULL
CREATE TABLE PagosConciliados (NUM_DOC INT NOT NULL PRIMARY KEY, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, USUARIO NVARCHAR(50) NULL,
    NoDocumentoPago NVARCHAR(100) NULL, RFCEmpresa NVARCHAR(30) NULL, Clave NVARCHAR(100) NULL, RFC NVARCHAR(30) NULL, RazonSocial NVARCHAR(300) NULL,
    FechaPago DATETIME NULL, FormaPago NVARCHAR(20) NULL, Moneda NVARCHAR(20) NULL, TipoComprobante NVARCHAR(100) NULL, OrigenComprobante NVARCHAR(100) NULL,
    TipoCambio FLOAT NULL, MontoPago FLOAT NULL, SeriePago NVARCHAR(100) NULL, FolioPago NVARCHAR(100) NULL, UUIDPago NVARCHAR(50) NULL,
    RFCReceptorSAT NVARCHAR(30) NULL, RFCEmisorSAT NVARCHAR(30) NULL, NombreEmisorSAT NVARCHAR(300) NULL, UUIDPagoSAT NVARCHAR(50) NULL,
    FechaPagoSAT NVARCHAR(255) NULL, FechaFacturacionSAT NVARCHAR(255) NULL, FechaTimbradoSAT NVARCHAR(255) NULL, MonedaSAT NVARCHAR(100) NULL,
    TipoCambioSAT FLOAT NULL, MontoPagoSAT FLOAT NULL, ExisteSAT BIT NULL, DatosCorrectos BIT NULL, ExisteEmpresa BIT NULL, Notificar BIT NULL,
    CorreoProveedor NVARCHAR(1000) NULL, Plantillas NVARCHAR(20) NULL, Mensajes NVARCHAR(2000) NULL, Obligatorio BIT NULL, EstatusPagoSAT BIT NULL,
    EstatusPagoERPEnSAT BIT NULL, SustitucionPago BIT NULL, CambioEstatus BIT NULL, ErroresPago NVARCHAR(2000) NULL, PagoConciliadoManual BIT NULL);
GO
IF OBJECT_ID('PagosConciliados_DET') IS NULL
CREATE TABLE PagosConciliados_DET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL, CVE_BLOQ INT NULL, FHA_ALTA DATETIME NULL, USUARIO NVARCHAR(50) NULL,
    IdPagoERP NVARCHAR(100) NULL, SerieFactura NVARCHAR(100) NULL, FolioFactura NVARCHAR(100) NULL, UUIDFactura NVARCHAR(50) NULL, MonedaDR NVARCHAR(20) NULL,
    TipoCambioDR FLOAT NULL, MetodoPago NVARCHAR(20) NULL, Parcialidad NVARCHAR(20) NULL, Departamento NVARCHAR(100) NULL, ReferenciaERP NVARCHAR(200) NULL,
    FechaRegistro DATETIME NULL, FechaFacturacion DATETIME NULL, ImporteFactura FLOAT NULL, ImportePagado FLOAT NULL, SaldoFactura FLOAT NULL,
    Comentarios NVARCHAR(1000) NULL, UUIDFacturaSAT NVARCHAR(50) NULL, MetodoPagoSAT NVARCHAR(20) NULL, MonedaDRSAT NVARCHAR(20) NULL, TipoCambioDRSAT FLOAT NULL,
    ImportePagadoSAT FLOAT NULL, ImporteFacturaSAT FLOAT NULL, DiferenciaFactura FLOAT NULL, DiferenciaPago FLOAT NULL, ExisteSAT BIT NULL, DatosCorrectos BIT NULL,
    ExisteEmpresa BIT NULL, Mensajes NVARCHAR(2000) NULL, Errores NVARCHAR(2000) NULL, Obligatorio BIT NULL, EstatusFacturaSAT BIT NULL,
    EstatusFacturaERPEnSAT BIT NULL, SustitucionFactura BIT NULL, TipoError NVARCHAR(2000) NULL, FacturaConciliadoManual BIT NULL);
GO
IF OBJECT_ID('ConfigERP') IS NULL
CREATE TABLE ConfigERP (NUM_DOC INT NOT NULL PRIMARY KEY, TxtPath NVARCHAR(4000) NULL, ErroresPath NVARCHAR(4000) NULL, ExitososPath NVARCHAR(4000) NULL,
    DiferenciaCantidades FLOAT NULL, FechaEntradaVigor DATETIME NULL, ToleranciaEntregaPendiente FLOAT NULL, FechaInicioValidacion DATETIME NULL);
GO
IF OBJECT_ID('ConfigERP_DET') IS NULL
CREATE TABLE ConfigERP_DET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL, IdPlantilla FLOAT NULL, DMinimo FLOAT NULL, DMaximo FLOAT NULL);
GO
IF OBJECT_ID('ConciliacionManualREP') IS NULL
CREATE TABLE ConciliacionManualREP (NUM_DOC INT NOT NULL PRIMARY KEY, NoDocumentoPago NVARCHAR(200) NULL, UUID NVARCHAR(200) NULL, Descripcion NVARCHAR(250) NULL,
    ErrorAnterior NVARCHAR(MAX) NULL, MensajeAnterior NVARCHAR(MAX) NULL, Accion NVARCHAR(50) NULL);
GO
IF OBJECT_ID('ConciliacionManualREP_DET') IS NULL
CREATE TABLE ConciliacionManualREP_DET (IDDET INT IDENTITY(1,1) NOT NULL PRIMARY KEY, NUM_DOC INT NOT NULL, FacturaUUID NVARCHAR(MAX) NULL, Error NVARCHAR(MAX) NULL, Mensaje NVARCHAR(MAX) NULL);
