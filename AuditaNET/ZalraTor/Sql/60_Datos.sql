-- The data that the jobs read on a new database. Each part adds only what is missing, so the script can run again; a book's
-- rows take their NUM_DOC from its folio (dbCONF_BLOQ.FOL_ACT), which is moved past them as InsertinBook does.
-- The default classification "Sin clasificar" of each origin (CLS_LoaderDataSet.GetOrigen) and voucher type (GetTipoComprobante)
-- that the import writes: the import files each CFDI under it (CLS_AgrupacionesSAT_BAL.GetAgreupacionesDefault).
INSERT INTO AgrupacionesSAT (NUM_DOC, NombreSAT, DescripcionSAT, OrigenSAT, TipoComprobanteSAT, IsDefaultSAT)
SELECT B.FOL_ACT + ROW_NUMBER() OVER (ORDER BY O.N, T.N) - 1, 'Sin clasificar', 'Sin clasificar', O.Origen, T.Tipo, 1
FROM (VALUES (1, N'Clientes'), (2, N'Proveedores'), (3, N'Recibos de Nómina')) O (N, Origen)
    CROSS JOIN (VALUES (1, N'ingreso'), (2, N'egreso'), (3, N'traslado'), (4, N'pago')) T (N, Tipo)
    CROSS JOIN dbCONF_BLOQ B
WHERE B.DES_BLOQ = 'AgrupacionesSAT' AND B.ESTATUS = 'A'
    AND NOT EXISTS (SELECT 1 FROM AgrupacionesSAT A WHERE A.OrigenSAT = O.Origen AND A.TipoComprobanteSAT = T.Tipo AND A.NombreSAT = 'Sin clasificar' AND A.IsDefaultSAT = 1);
UPDATE dbCONF_BLOQ SET FOL_ACT = (SELECT MAX(NUM_DOC) + 1 FROM AgrupacionesSAT)
WHERE DES_BLOQ = 'AgrupacionesSAT' AND ESTATUS = 'A' AND FOL_ACT <= (SELECT MAX(NUM_DOC) FROM AgrupacionesSAT);
GO
-- The general settings (CLS_GeneralConfig_Info): the import needs TipoFecha, the SAT download and its import a folder for the
-- packages (a relative path is under the program's folder); an empty column keeps the default of CLS_GeneralConfig_Info.
IF NOT EXISTS (SELECT 1 FROM gGeneralConfig WHERE NUM_DOC > 0)
BEGIN
    INSERT INTO gGeneralConfig (NUM_DOC, TipoFecha, TypeBackupZip, DownloadZipPath)
    SELECT FOL_ACT, 'Fecha de Timbrado', 0, 'Descargas' FROM dbCONF_BLOQ WHERE DES_BLOQ = 'gGeneralConfig' AND ESTATUS = 'A';
    UPDATE dbCONF_BLOQ SET FOL_ACT = FOL_ACT + 1 WHERE DES_BLOQ = 'gGeneralConfig' AND ESTATUS = 'A';
END
GO
-- The report definitions (CoreFoundation CLS_ReportBAL) and their templates (CLS_FileAttach, section dbCONF_REPORTES), in the
-- tables that CLS_Store otherwise creates on first use. The print format of the CFDI (VERPAGO, EMI, REC and ANAB "Ver Formato")
-- is GetComprobantesSAT, of the payroll receipts GetRecibosSAT; their templates are Crystal layouts, shipped as blank placeholders.
IF OBJECT_ID('EBOOK_REPORTS') IS NULL
CREATE TABLE EBOOK_REPORTS (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, Name NVARCHAR(MAX) NULL, Description NVARCHAR(MAX) NULL, ReportType INT NULL,
    SQLStatement NVARCHAR(MAX) NULL, StoredProcedure NVARCHAR(MAX) NULL, ActualizarPorChk BIT NULL);
GO
IF OBJECT_ID('EBOOK_FILE_ATTACH') IS NULL
CREATE TABLE EBOOK_FILE_ATTACH (Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY, ProgramSec NVARCHAR(MAX) NULL, IdSec INT NULL, FileName NVARCHAR(MAX) NULL,
    ContentType NVARCHAR(MAX) NULL, FileSize INT NULL, AttachDate DATETIME NULL, FileData VARBINARY(MAX) NULL);
GO
INSERT INTO EBOOK_REPORTS (Name, Description, ReportType, ActualizarPorChk)
SELECT R.Name, R.Description, 0, 1 FROM (VALUES (N'GetComprobantesSAT', N'Comprobantes SAT'), (N'GetRecibosSAT', N'Recibos de Nómina SAT')) R (Name, Description)
WHERE NOT EXISTS (SELECT 1 FROM EBOOK_REPORTS E WHERE E.Name = R.Name);
INSERT INTO EBOOK_FILE_ATTACH (ProgramSec, IdSec, FileName, FileSize, AttachDate, FileData)
SELECT 'dbCONF_REPORTES', E.Id, CONCAT(E.Name, '.rpt'), 0, GETDATE(), CAST('' AS VARBINARY(MAX)) FROM EBOOK_REPORTS E
WHERE E.Name IN ('GetComprobantesSAT', 'GetRecibosSAT') AND NOT EXISTS (SELECT 1 FROM EBOOK_FILE_ATTACH F WHERE F.ProgramSec = 'dbCONF_REPORTES' AND F.IdSec = E.Id);
