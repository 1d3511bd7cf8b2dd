-- Moves the rows of the work table @TableTemp into the header table of @Book (a catalogue of 32_Catalogos.sql or a tax book, as
-- CLS_ImportarCFDISATv2.ImportBooksAdicionales and CLS_UtilImport load them): when @Overwrite is set, the rows of each @FieldsKey key that
-- the work table holds are deleted first, so its work rows replace them all; otherwise work rows whose key already stands are skipped. The
-- rest are inserted, each with the book's next folio as NUM_DOC. Returns one row; its first
-- column holds the error text, NULL on success. Core CLS_Reports_BAL.VerifyDefaultProcedures installs this same file (its resource
-- SP_BulkInsertToTables).
CREATE OR ALTER PROCEDURE [dbo].[SP_BulkInsertToTables]
    @Iniciales NVARCHAR(20), @TableTemp NVARCHAR(200), @Book NVARCHAR(100), @Fields NVARCHAR(MAX), @FieldsKey NVARCHAR(MAX), @Overwrite NVARCHAR(10)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @Table NVARCHAR(128), @Bloq INT, @Folio INT, @On NVARCHAR(MAX) = N'', @Cols NVARCHAR(MAX) = N'',
        @List NVARCHAR(MAX), @Item NVARCHAR(128), @Pos INT, @Sql NVARCHAR(MAX) = N'';
    SELECT @Table = M.TAB_ENC, @Bloq = B.CVE_BLOQ, @Folio = B.FOL_ACT FROM dbMAESTRA M INNER JOIN dbCONF_BLOQ B ON B.CVE_BLOQ = M.CVE_BLOQ WHERE B.DES_BLOQ = @Book AND B.ESTATUS = 'A';
    IF @Table IS NULL
    BEGIN
        SELECT N'No existe el book ' + @Book AS Error;
        RETURN;
    END
    SET @List = @FieldsKey + N',';
    WHILE LEN(@List) > 0
    BEGIN
        SET @Pos = CHARINDEX(N',', @List);
        SET @Item = LTRIM(RTRIM(LEFT(@List, @Pos - 1)));
        SET @List = SUBSTRING(@List, @Pos + 1, LEN(@List));
        IF @Item <> N'' SET @On = @On + CASE WHEN @On = N'' THEN N'' ELSE N' AND ' END + N'T.' + QUOTENAME(@Item) + N' = S.' + QUOTENAME(@Item);
    END
    SET @List = @Fields + N',';
    WHILE LEN(@List) > 0
    BEGIN
        SET @Pos = CHARINDEX(N',', @List);
        SET @Item = LTRIM(RTRIM(LEFT(@List, @Pos - 1)));
        SET @List = SUBSTRING(@List, @Pos + 1, LEN(@List));
        IF @Item <> N'' SET @Cols = @Cols + CASE WHEN @Cols = N'' THEN N'' ELSE N', ' END + QUOTENAME(@Item);
    END
    IF @On = N'' SET @On = N'1 = 0';
    BEGIN TRY
        IF @Overwrite IN (N'1', N'True', N'true')
            SET @Sql = N'DELETE T FROM ' + QUOTENAME(@Table) + N' T INNER JOIN ' + QUOTENAME(@TableTemp) + N' S ON ' + @On + N'; ';
        SET @Sql = @Sql + N'INSERT INTO ' + QUOTENAME(@Table) + N' (NUM_DOC, CVE_BLOQ, FHA_ALTA, USUARIO, ' + @Cols + N') SELECT @Folio - 1 + ROW_NUMBER() OVER (ORDER BY (SELECT NULL)), @Bloq, GETDATE(), @Iniciales, '
            + @Cols + N' FROM ' + QUOTENAME(@TableTemp) + N' S WHERE NOT EXISTS (SELECT 1 FROM ' + QUOTENAME(@Table) + N' T WHERE ' + @On + N'); '
            + N'DECLARE @N INT = @@ROWCOUNT; UPDATE dbCONF_BLOQ SET FOL_ACT = FOL_ACT + @N WHERE CVE_BLOQ = @Bloq;';
        EXEC sp_executesql @Sql, N'@Iniciales NVARCHAR(20), @Bloq INT, @Folio INT', @Iniciales = @Iniciales, @Bloq = @Bloq, @Folio = @Folio;
        SELECT CAST(NULL AS NVARCHAR(4000)) AS Error;
    END TRY
    BEGIN CATCH
        SELECT ERROR_MESSAGE() AS Error;
    END CATCH
END
