/*
 * Splits comma-joined related-document UUIDs in the gComprobanteSATENC book into separate rows of
 * the related-UUID book, for documents stamped within a date range. The class reuses its base
 * class's data access and overrides only the book name and the field-name set.
 * ProcUUIDRelacionados resolves three physical table names, builds a single T-SQL script around
 * them, and sends it to the server in one call. For each source row, the script finds or creates a
 * relation-type record and then inserts any missing related-UUID rows. It finishes by cutting the
 * source field down to its first UUID.
 */
using System;
using System.Text;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Inherits everything from the base related-document data layer and points it at the
    /// gCFDIRelacionadoSAT book.
    /// </summary>
    public class CLS_gCFDIRelacionadoSATDAL : CLS_gCFDIRelacionadoDAL
    {
        #region FieldName Configuration
        /// <summary>
        /// Created once for each instance and returned by FieldName, so every call sees the same
        /// field-name object.
        /// </summary>
        private Core.EntityObjects.CLS_gCFDIRelacionadoFieldsName fieldNames = new Core.EntityObjects.CLS_gCFDIRelacionadoFieldsName();

        /// <summary>
        /// REPLICAR LOS VALORES DE LA BD
        /// </summary>
        public override string BookName
        {
            // Inherited members use this value in place of the base book name.
            get { return "gCFDIRelacionadoSAT"; }
        }

        /// <summary>
        /// Almacena todos los nombres de campo del Book
        /// </summary>
        public override Guardata.Core.EntityObjects.CLS_gCFDIRelacionadoInfo.FieldNames FieldName
        {
            get { return fieldNames; }
        }
        #endregion
        /// <summary>
        /// Returns the value reported by ExecuteNonQuery for the whole script. Any exception,
        /// whether from the name lookups or from execution, is swallowed and reported as 0, so 0
        /// does not tell a failure apart from a run with nothing to do.
        /// </summary>
        public int ProcUUIDRelacionados(DateTime FhaIni, DateTime FhaFin) {
            try{
                CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA eBookSystemFunctions = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                eBookSystemFunctions.ConnectionString = ConnectionString;
                // These resolve book names to physical header table names. The names are pasted
                // straight into the script text, so an empty result produces invalid SQL, which
                // fails in the catch and returns 0.
                string sourceBookName = eBookSystemFunctions.GetHeaderTableName("gComprobanteSATENC");
                string UUIDRelacionadoCFDISATName = eBookSystemFunctions.GetHeaderTableName("UUIDRelacionadoCFDISAT");
                string TipoRelacionCFDISATName = eBookSystemFunctions.GetHeaderTableName("TipoRelacionCFDISAT");
                StringBuilder query = new StringBuilder();

                // The body is wrapped in N'...' and run through sp_executesql, so every single
                // quote inside it is written doubled (''). Any new literal added to the script
                // must follow the same rule, or the outer string ends early.
                query.AppendLine("DECLARE @SQL NVARCHAR(MAX)");
                query.AppendLine("SET @SQL = N'");
                query.AppendLine("SET NOCOUNT ON;");
                query.AppendLine("DECLARE @IDTIPO INTEGER");
                query.AppendLine("DECLARE @TIPORELACIONSAT NVARCHAR(4)");
                query.AppendLine("DECLARE @UUIDSAT NVARCHAR(70)");
                query.AppendLine("DECLARE @IDMAESTRASAT INTEGER");
                query.AppendLine("DECLARE @CFDIRELACIONADOUUIDSAT NVARCHAR(MAX)");
                query.AppendLine("DECLARE @NUMDOCTIPOREL INTEGER");
                query.AppendLine("DECLARE @CVE_BLOQ_TREL INTEGER");    
                query.AppendLine("DECLARE @NUM_DOC_TREL INTEGER");
                query.AppendLine("DECLARE @CVE_BLOQ_UUIDREL INTEGER");    
                query.AppendLine("DECLARE @NUM_DOC_UUIDREL INTEGER");

                query.AppendLine("--" + sourceBookName + " (gComprobanteSATENC).");
                query.AppendLine("--OBTENEMOS LOS REGISTROS QUE TENGAN MÁS DE UN UUID RELACIONADO.");                
                query.AppendLine("DECLARE c_UUIDREL CURSOR FOR ");
                // A length of at least 36 means the field holds at least one full UUID. The
                // DATEADD/DATEDIFF pair drops the time of day, so both ends of the range are
                // inclusive whole days. The dates are written as eight-digit year-month-day with
                // the invariant culture, so the server's language settings cannot change how they
                // are read.
                query.AppendLine("SELECT 0 AS IdTipo, TipoRelacionSAT, UUIDSAT, IdgMaestraSAT, CfdiRelacionadoUUIDSAT FROM " + sourceBookName + " WHERE LEN(CfdiRelacionadoUUIDSAT) >= 36 AND DATEADD(dd, 0, DATEDIFF(dd, 0, FechaTimbradoSAT)) >= ''" + FhaIni.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "'' AND DATEADD(dd, 0, DATEDIFF(dd, 0, FechaTimbradoSAT)) <= ''" + FhaFin.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture) + "'' AND NUM_DOC > 0; -- order by NUM_DOC desc;");
                
                query.AppendLine("OPEN c_UUIDREL ");
                query.AppendLine("FETCH NEXT FROM c_UUIDREL  ");
                query.AppendLine("INTO @IDTIPO, @TIPORELACIONSAT, @UUIDSAT, @IDMAESTRASAT, @CFDIRELACIONADOUUIDSAT");
                query.AppendLine("WHILE @@FETCH_STATUS = 0 ");
                query.AppendLine("BEGIN  ");
                // Both values are reset on every row, so a failed lookup cannot reuse the record
                // number found for the previous document.
                query.AppendLine("\tSET @NUMDOCTIPOREL = 0;");
                query.AppendLine("\tSET @IDTIPO = 0;");
                query.AppendLine("\t--" + TipoRelacionCFDISATName +" (TipoRelacionCFDISAT).");
                query.AppendLine("    --REVISAMOS SI EL UUID EXISTE EN EL BOOK DE TIPORELACION (TipoRelacionCFDISAT).");
                query.AppendLine("\t--PRINT ''==================================''");
                // A relation-type record is matched on the document UUID, its master id and its
                // relation type. If none matches, @NUMDOCTIPOREL stays 0 and the ELSE branch
                // creates one.
                query.AppendLine("\tSELECT TOP 1 @NUMDOCTIPOREL = NUM_DOC FROM " + TipoRelacionCFDISATName + " WHERE UUIDMaestra = @UUIDSAT and IdOperacion = @IDMAESTRASAT and Tipo = @TIPORELACIONSAT;");
                query.AppendLine("\tIF(@NUMDOCTIPOREL > 0) BEGIN");
                query.AppendLine("\t\t--SI EXISTE TOMAMOS EL NUM_DOC.");
                query.AppendLine("\t\tSET @IDTIPO = @NUMDOCTIPOREL;");
                query.AppendLine("\tEND ELSE BEGIN");
                query.AppendLine("\t\t--SI NO EXISTE LO INSERTAMOS Y OBTENEMOS EL NUM_DOC.");
                query.AppendLine("\t\tSET @CVE_BLOQ_TREL = 0;");
                query.AppendLine("\t\tSET @NUM_DOC_TREL = 0;");
                query.AppendLine("\t\t--OBTENEMOS EL CVE_BLOQ Y EL FOL_ACT DEL BOOK [TipoRelacionCFDISAT].");
                // The new record takes its number from the current folio (FOL_ACT) of the active
                // block whose description contains the book name. The update after the insert then
                // moves the folio on by one, so the next insert gets the following number.
                query.AppendLine("\t\tSELECT @CVE_BLOQ_TREL = CVE_BLOQ, @NUM_DOC_TREL = FOL_ACT FROM dbconf_bloq WHERE des_bloq like ''%TipoRelacionCFDISAT%'' AND ESTATUS = ''A'';");
                query.AppendLine("\t\t--INSERTAMOS EL REGISTRO DENTRO EL BOOK [TipoRelacionCFDISAT].");
                query.AppendLine("\t\tINSERT INTO " + TipoRelacionCFDISATName + "(CVE_BLOQ, NUM_DOC, FHA_ALTA, FHA_CAMBIO, USUARIO, ULTIMOUSR, ACTUALIZADO, NUMDOCPADRE, BLQPADRE, CONT_ENC, Tipo, UUIDMaestra, IdOperacion)");
                query.AppendLine("\t\tVALUES (@CVE_BLOQ_TREL, @NUM_DOC_TREL, GETDATE(), NULL, ''LORVAVEX'', NULL, NULL, 0, 0, 1, @TIPORELACIONSAT, @UUIDSAT, @IDMAESTRASAT)");
                query.AppendLine("\t\t--OBTENEMOS EL NUM_DOC DEL BOOK [TipoRelacionCFDISAT].");
                // The new record number becomes @IDTIPO, which links each related-UUID row below
                // to this relation type.
                query.AppendLine("\t\tSET @IDTIPO = @NUM_DOC_TREL;");
                query.AppendLine("\t\t--ACTUALIZAMOS EL FOL_ACT DEL BOOK [TipoRelacionCFDISAT].");
                query.AppendLine("\t\tUPDATE dbCONF_BLOQ SET FOL_ACT = (@NUM_DOC_TREL + 1) WHERE DES_BLOQ like ''%TipoRelacionCFDISAT%'' AND ESTATUS = ''A'';");
                query.AppendLine("\tEND");
                query.AppendLine("\t--============================================================");
                query.AppendLine("\t--===================INICIA CURSOR INTERNO====================");
                query.AppendLine("\t--============================================================");
                query.AppendLine("\t--UNA VEZ OBTENIDO EL NUM_DOC DEL BOOK, EMPEZAMOS EL PROCESO DE TRASLADO DE UUID RELACIONADOS AL BOOK.");
                query.AppendLine("\t--GUARDAMOS EN UNA VARIABLE DE TIPO TABLA LOS UUID RELACIONADOS QUE ENCONTREMOS EN EL CAMPO [CfdiRelacionadoUUIDSAT] DEL BOOK DE COMPROBANTES.");
                query.AppendLine("\tDECLARE @FLAGUUID BIT;");
                query.AppendLine("\tDECLARE @FUUIDREL NVARCHAR(70);");
                query.AppendLine("\t--CREAMOS UNA VARIABLE DE TIPO TABLA [@TBLTMP_UUIDREL] PARA ALMACENAR LOS UUID RELACIONADOS POR SEPARADOS Y RECORRERLOS.");
                // T-SQL variables are scoped to the whole batch, so this table is not recreated on
                // each pass of the loop. The DELETE at the end of the pass is what keeps the UUIDs
                // of one document from reaching the next.
                query.AppendLine("\tDECLARE @TBLTMP_UUIDREL TABLE(UUIDREL NVARCHAR(70));");
                query.AppendLine("\tINSERT INTO @TBLTMP_UUIDREL");
                // STRING_SPLIT needs SQL Server 2016 or later at a matching compatibility level.
                // For example, "A,B,C" becomes three rows, and a trailing comma adds an
                // empty-string row.
                query.AppendLine("\tSELECT value FROM STRING_SPLIT(@CFDIRELACIONADOUUIDSAT, '','');");
                query.AppendLine("\tSET @FLAGUUID = 0;");
                query.AppendLine("\tSET @FUUIDREL = '''';");
                query.AppendLine("\t--SELECT * FROM @TBLTMP_UUIDREL");
                query.AppendLine("\tDECLARE @CFDIUUIDREL NVARCHAR(70)");
                query.AppendLine("\tDECLARE c_CFDIUUIDREL CURSOR FOR ");
                query.AppendLine("\tSELECT UUIDREL FROM @TBLTMP_UUIDREL;");
                query.AppendLine("\tOPEN c_CFDIUUIDREL");
                query.AppendLine("\tFETCH NEXT FROM c_CFDIUUIDREL INTO @CFDIUUIDREL");
                query.AppendLine("\tWHILE @@FETCH_STATUS = 0 ");
                query.AppendLine("\tBEGIN");
                // The flag records the first UUID read. For "A,B,C", @FUUIDREL ends up as A and
                // the flag stays at 1 for B and C. STRING_SPLIT does not promise its output order,
                // so which value counts as first rests on the order the server returns.
                query.AppendLine("\t\tIF(@FLAGUUID = 0) BEGIN");
                query.AppendLine("\t\t\tSET @FUUIDREL = @CFDIUUIDREL");
                query.AppendLine("\t\t\tSET @FLAGUUID = 1;");
                query.AppendLine("\t\tEND");
                query.AppendLine("\t\t--" + UUIDRelacionadoCFDISATName + " (UUIDRelacionadoCFDISAT)");
                query.AppendLine("\t\t--REVISAMOS SI YA EXISTE EN EL BOOK");
                // The existence check makes reruns over the same range idempotent: a related UUID
                // already stored for this document and master id is not inserted again.
                query.AppendLine("\t\tIF NOT(EXISTS(SELECT * FROM " + UUIDRelacionadoCFDISATName + " WHERE IdOperacion = @IDMAESTRASAT AND UUIDMaestra = @UUIDSAT AND UUIDRelacionado = @CFDIUUIDREL AND NUM_DOC > 0)) BEGIN");
                query.AppendLine("\t\t\t--SI NO EXISTE, PREPARAMOS LA INSERCIÓN.");
                query.AppendLine("\t\t\tSET @CVE_BLOQ_UUIDREL = 0;");
                query.AppendLine("\t\t\tSET @NUM_DOC_UUIDREL = 0;");
                query.AppendLine("\t\t\t--OBTENEMOS EL CVE_BLOQ Y FOL_ACT DEL BOOK [UUIDRelacionadoCFDISAT].");
                // Uses the same folio scheme as the relation-type insert, but with the block of
                // the related-UUID book, so each inserted row uses up one folio.
                query.AppendLine("\t\t\tSELECT @CVE_BLOQ_UUIDREL = CVE_BLOQ, @NUM_DOC_UUIDREL = FOL_ACT FROM dbconf_bloq WHERE des_bloq like ''%UUIDRelacionadoCFDISAT%'' AND ESTATUS = ''A'';");
                query.AppendLine("\t\t\t--INSERTAMOS DENTRO EL BOOK [UUIDRelacionadoCFDISAT].");
                query.AppendLine("\t\t\tINSERT INTO " + UUIDRelacionadoCFDISATName + "(CVE_BLOQ, NUM_DOC, FHA_ALTA, FHA_CAMBIO, USUARIO, ULTIMOUSR, ACTUALIZADO, NUMDOCPADRE, BLQPADRE, CONT_ENC, IdTipo, TipoRelacion, UUIDMaestra, IdOperacion, UUIDRelacionado)");
                query.AppendLine("\t\t\tVALUES(@CVE_BLOQ_UUIDREL, @NUM_DOC_UUIDREL, GETDATE(), NULL, ''LORVAVEX'', NULL, NULL, 0, 0, 1, @IDTIPO, @TIPORELACIONSAT, @UUIDSAT, @IDMAESTRASAT, @CFDIUUIDREL);");
                query.AppendLine("\t\t\t--ACTUALIZAMOS EL FOL_aCT DEL BOOK [UUIDRelacionadoCFDISAT].");
                query.AppendLine("\t\t\tUPDATE dbCONF_BLOQ SET FOL_ACT = (@NUM_DOC_UUIDREL + 1) WHERE DES_BLOQ like ''%UUIDRelacionadoCFDISAT%'' AND ESTATUS = ''A'';");
                query.AppendLine("\t\tEND");
                query.AppendLine("\t\tFETCH NEXT FROM c_CFDIUUIDREL INTO @CFDIUUIDREL");
                query.AppendLine("\tEND");
                // The inner cursor must be closed and deallocated before the outer loop comes
                // round again, since declaring a cursor with the same name while it still exists
                // is an error.
                query.AppendLine("\tCLOSE c_CFDIUUIDREL;");
                query.AppendLine("\tDEALLOCATE c_CFDIUUIDREL;");
                query.AppendLine("\tDELETE @TBLTMP_UUIDREL;");
                query.AppendLine("\t--============================================================");
                query.AppendLine("\t--==================FINALIZA CURSOR INTERNO===================");
                query.AppendLine("\t--============================================================");
                query.AppendLine("\t--PRINT ''UUIDSAT: '' + @UUIDSAT;");
                query.AppendLine("\t--PRINT ''UUIDRELACIONADO: '' + @CFDIRELACIONADOUUIDSAT;");
                query.AppendLine("\t--PRINT ''PRIMER_UUIDRELACIONADO: '' + @FUUIDREL;");
                query.AppendLine("\t--PRINT ''============================================================================''");
                query.AppendLine("\t--ACTUALIZAMOS EL CAMPO [CfdiRelacionadoUUIDSAT] DEL BOOK DE COMPROBANTES, REMOVEMOS LOS UUID RELACIONADOS CONCATENADOS Y DEJAMOS SOLO EL PRIMERO.");
                // Runs only when at least one UUID was read. The source row then keeps only the
                // first UUID, and because its length may drop below 36, it can stop matching the
                // outer cursor filter on a later run.
                query.AppendLine("\tIF(@FUUIDREL <> '''') BEGIN");
                // The update matches on UUID, relation type and master id rather than on the
                // cursor's current row, so every row sharing those three values is rewritten.
                query.AppendLine("\t\tUPDATE " + sourceBookName + " SET CfdiRelacionadoUUIDSAT = @FUUIDREL WHERE UUIDSAT = @UUIDSAT AND TipoRelacionSAT = @TIPORELACIONSAT AND IdgMaestraSAT = @IDMAESTRASAT;");
                query.AppendLine("\tEND");
                query.AppendLine("    FETCH NEXT FROM c_UUIDREL INTO @IDTIPO, @TIPORELACIONSAT, @UUIDSAT, @IDMAESTRASAT, @CFDIRELACIONADOUUIDSAT");
                query.AppendLine("END");
                query.AppendLine("CLOSE c_UUIDREL; ");
                query.AppendLine("DEALLOCATE c_UUIDREL;'");
                query.AppendLine("EXEC sp_executesql @SQL;");
                // Runs the whole script in one call on the instance's ConnectionString. With SET
                // NOCOUNT ON active inside the dynamic batch, the returned number does not have to
                // match the rows inserted or updated.
                return PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(query.ToString(), ConnectionString);
            }catch (Exception) { return 0; }
        }
    }
}
