-- The books of the imported-receipts screen xANC110012 (ANAB): general settings (gGeneralConfig, CLS_GeneralConfig_Info),
-- classifications (AgrupacionesSAT), group names (gGruposNombreSAT) and group members (gGruposComprobantes_SAT),
-- the user permissions of CLS_PermissionBAL and the monthly summary that CLS_gMaestraSAT_DAL.GetResumenMensual calls.
EXEC dbo.usp_RegistraBook 'gGeneralConfig', 'gGeneralConfig';
EXEC dbo.usp_RegistraBook 'AgrupacionesSAT', 'AgrupacionesSAT';
EXEC dbo.usp_RegistraBook 'gGruposNombreSAT', 'gGruposNombreSAT';
EXEC dbo.usp_RegistraBook 'gGruposComprobantes_SAT', 'gGruposComprobantes_SAT';
GO
IF OBJECT_ID('gGeneralConfig') IS NULL
CREATE TABLE gGeneralConfig (NUM_DOC INT NOT NULL PRIMARY KEY, AutoImmportClient BIT NULL, AutoImmportSupplier BIT NULL, AutoImmportProduct BIT NULL,
    AutoImmportTrabajador BIT NULL, AutoImportSupplierProduct BIT NULL, AutoImportTrabajadorProduct BIT NULL, VisualizarInmediatamente BIT NULL,
    ForceAnalysis BIT NULL, TryMonth BIT NULL, IntervalDays INT NULL, PartDay1 INT NULL, PartDay2 INT NULL, TipoFecha NVARCHAR(50) NULL,
    DownloadZipPath NVARCHAR(255) NULL, ImportErrorPath NVARCHAR(255) NULL, FolderFacturasEmitidas NVARCHAR(255) NULL, FolderFacturasRecibidas NVARCHAR(255) NULL,
    FolderRetencionesEmitidas NVARCHAR(255) NULL, FolderRetencionesRecibidas NVARCHAR(255) NULL, TypeBackupZip INT NULL, descargaAutomatica INT NULL,
    EstadoDeCuentaCombustible BIT NULL, IDProyEspirit NVARCHAR(50) NULL, ImportarEspirit BIT NULL, ExportNameFormat NVARCHAR(255) NULL,
    FormatOutputName NVARCHAR(255) NULL, MostrarImpuestos BIT NULL, MostrarImpuestosDet BIT NULL, MostrarImpuestosSum BIT NULL, TipoMigracion INT NULL);
GO
IF OBJECT_ID('AgrupacionesSAT') IS NULL
CREATE TABLE AgrupacionesSAT (NUM_DOC INT NOT NULL PRIMARY KEY, NombreSAT NVARCHAR(255) NULL, DescripcionSAT NVARCHAR(255) NULL, PrintFormaNameSAT NVARCHAR(255) NULL,
    ParentIdSAT INT NULL, OrigenSAT NVARCHAR(100) NULL, TipoComprobanteSAT NVARCHAR(50) NULL, IsDefaultSAT BIT NULL);
GO
IF OBJECT_ID('gGruposNombreSAT') IS NULL
CREATE TABLE gGruposNombreSAT (NUM_DOC INT NOT NULL PRIMARY KEY, NombreSAT NVARCHAR(255) NULL, DescripcionSAT NVARCHAR(255) NULL);
GO
IF OBJECT_ID('gGruposComprobantes_SAT') IS NULL
CREATE TABLE gGruposComprobantes_SAT (NUM_DOC INT NOT NULL PRIMARY KEY, gMaestraIDSAT INT NULL, idGrupoSAT INT NULL);
GO
IF OBJECT_ID('UsuariosPermisos') IS NULL
CREATE TABLE dbo.UsuariosPermisos (Login NVARCHAR(50) NOT NULL, Satelite NVARCHAR(20) NOT NULL, Posicion INT NOT NULL, Permitido BIT NOT NULL,
    PRIMARY KEY (Login, Satelite, Posicion));
GO
-- Series and branches assigned to users (VeldeTix CLS_gMaestra_DAL); a restriction is on while its book is
-- registered and active (41_UserRestricciones.sql) and the user has rows in it.
IF OBJECT_ID('Aud_UserSerie') IS NULL
CREATE TABLE Aud_UserSerie (NUM_DOC INT NOT NULL PRIMARY KEY, Serie NVARCHAR(50) NULL, AsignadoAUsuario NVARCHAR(50) NULL);
GO
IF OBJECT_ID('Aud_UserSucursal') IS NULL
CREATE TABLE Aud_UserSucursal (NUM_DOC INT NOT NULL PRIMARY KEY, Sucursal INT NULL, AsignadoAUsuario NVARCHAR(50) NULL);
GO
-- One row per classification of the month: @Origen is the screen's quoted list, e.g. 'Clientes','Proveedores'.
CREATE OR ALTER PROCEDURE dbo.usp_RPT_AuditaNet_ResumenMensual @Anio INT, @Mes INT, @Cancelados INT, @Origen NVARCHAR(MAX), @Iniciales NVARCHAR(20) = NULL
AS
BEGIN
    SET NOCOUNT ON;
    SELECT S.AgrupacionIdSAT AS AgrupacionId, MAX(A.NombreSAT) AS Agrupacion, S.OrigenSAT AS Origen, S.TipoComprobanteSAT AS TipoComprobante,
        COUNT(*) AS Cantidad, SUM(S.SubtotalSAT) AS Subtotal, SUM(S.IvaSAT) AS Iva, SUM(S.TotalSAT) AS Total
    FROM gMaestraSAT S LEFT JOIN AgrupacionesSAT A ON A.NUM_DOC = S.AgrupacionIdSAT
    WHERE S.NUM_DOC > 0 AND S.AnioSAT = @Anio AND MONTH(S.FechaFacturacionSAT) = @Mes AND (@Cancelados = 1 OR ISNULL(S.CanceladoSAT, 0) = 0)
        AND CHARINDEX('''' + S.OrigenSAT + '''', @Origen) > 0
    GROUP BY S.AgrupacionIdSAT, S.OrigenSAT, S.TipoComprobanteSAT
    ORDER BY S.OrigenSAT, S.TipoComprobanteSAT
END
GO
-- The QR code of each printed CFDI (book eFact_QRCode, Guardata CLS_QRCodeBAL; the procedure RPT_USP_GetQRCode of the print formats reads it).
EXEC dbo.usp_RegistraBook 'eFact_QRCode', 'eFact_QRCode';
GO
IF OBJECT_ID('eFact_QRCode') IS NULL
CREATE TABLE eFact_QRCode (NUM_DOC INT IDENTITY(1,1) NOT NULL PRIMARY KEY, Aplicacion INT NULL, IdDocumento INT NULL, Cadena NVARCHAR(MAX) NULL, QRCode VARBINARY(MAX) NULL);
