-- The CFDI of the company's own systems (book gMaestra, Core CLS_gMaestraEspecialInfo.FieldNames); the taxes of each
-- CFDI are in the books of 30_ImportacionSAT.sql.
EXEC dbo.usp_RegistraBook 'gMaestra', 'gMaestra';
GO
IF OBJECT_ID('gMaestra') IS NULL
CREATE TABLE gMaestra (
    [NUM_DOC] INT NOT NULL PRIMARY KEY, [AgrupacionId] INT NULL, [Cancelado] BIT NULL, [ClaveNomina] NVARCHAR(255) NULL, [Anio] INT NULL,
    [CanceladoContabilizado] BIT NULL, [FechaFacturacion] DATETIME NULL, [FechaGeneracionPoliza] DATETIME NULL, [FechaPago] DATETIME NULL,
    [FechaTimbrado] DATETIME NULL, [Folio] NVARCHAR(255) NULL, [IdPDF] INT NULL, [Informacion] NVARCHAR(MAX) NULL, [IsValid] BIT NULL,
    [Iva] FLOAT NULL, [Mes] NVARCHAR(255) NULL, [Moneda] NVARCHAR(255) NULL, [Origen] NVARCHAR(255) NULL, [PeriodicidadPago] NVARCHAR(255) NULL,
    [PolizaGenerada] BIT NULL, [RazonSocialEmisor] NVARCHAR(255) NULL, [RazonSocialReceptor] NVARCHAR(255) NULL, [RFCEmisor] NVARCHAR(255) NULL,
    [RFCReceptor] NVARCHAR(255) NULL, [Subtotal] FLOAT NULL, [Serie] NVARCHAR(255) NULL, [TipoComprobante] NVARCHAR(255) NULL, [TipoCambio] FLOAT NULL,
    [TipoNomina] NVARCHAR(255) NULL, [Total] FLOAT NULL, [UUID] NVARCHAR(255) NULL, [Xml] NVARCHAR(MAX) NULL, [AcuseCancelado] NVARCHAR(MAX) NULL,
    [Descuento] FLOAT NULL, [ISHPorcentaje] FLOAT NULL, [ISHImporte] FLOAT NULL, [Sucursal] INT NULL, [Version] NVARCHAR(255) NULL,
    [FormaDePago] NVARCHAR(255) NULL, [MetodoDePago] NVARCHAR(255) NULL, [MontoPago] DECIMAL(18,6) NULL, [FechaCancelacion] DATETIME NULL,
    [FechaCambioEstatus] DATETIME NULL, [LugarExpedicion] NVARCHAR(255) NULL, [EstatusSAT] NVARCHAR(255) NULL, [FechaIniSAT] NVARCHAR(255) NULL,
    [FechaActualizacionSAT] NVARCHAR(255) NULL, [DeduccionImporteSAT] FLOAT NULL, [Observaciones1] NVARCHAR(MAX) NULL, [Observaciones2] NVARCHAR(MAX) NULL,
    [Observaciones3] NVARCHAR(MAX) NULL, [Observaciones4] NVARCHAR(MAX) NULL, [Observaciones5] NVARCHAR(MAX) NULL
);
