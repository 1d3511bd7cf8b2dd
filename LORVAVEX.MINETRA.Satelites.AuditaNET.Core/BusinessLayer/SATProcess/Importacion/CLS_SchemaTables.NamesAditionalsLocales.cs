/*
 * Builds empty, typed System.Data.DataTable shells and names them with string constants, so rows
 * can be filled and the tables found again by name. Each static factory takes no input, shares no
 * state, and returns a new table on every call, owned by the caller. Every TableName set here
 * except "UUIDExistentes" equals a constant in Name or NameAditionals, so a caller can create a
 * table and later find it in a DataSet through that constant. Columns are added in a fixed order;
 * five tables also key on their first column, which makes it unique and non-null. Any error during
 * construction is rethrown as a plain Exception whose message starts with a method label.
 */
using System;
using System.Data;
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_SchemaTables
    {
        /// <summary>
        /// String constants used as table names. Each value repeats its identifier, so a lookup
        /// such as dataSet.Tables[Name.ImpuestosLocales] matches the TableName a factory set from
        /// its own literal, without retyping that literal.
        /// </summary>
        public class Name
        {
            public const string gMaestra = "gMaestra";
            public const string gComprobanteENC = "gComprobanteENC";
            public const string gComprobanteDET = "gComprobanteDET";
            public const string ImpuestosTraslados = "ImpuestosTraslados";
            public const string ImpuestosRetenciones = "ImpuestosRetenciones";
            public const string ComplementosPagosPago = "ComplementosPagosPago";
            public const string ComplementosPagosTotales = "ComplementosPagosTotales";
            public const string ComplementosPagosDoctoRelacionado = "ComplementosPagosDoctoRelacionado";
            public const string ComplementosPagosImpuestos = "ComplementosPagosImpuestos";
            public const string ComplementosPagosTraslado = "ComplementosPagosTraslado";
            public const string ComplementosPagosRetencion = "ComplementosPagosRetencion";
            public const string gBitacora = "gBitacora";
            public const string gRecibos = "gRecibos";
            public const string ComercioExterior = "ComercioExterior";
            public const string ComercioExteriorMercancia = "ComercioExteriorMercancia";
            public const string MercanciaDescripcionEspecifica = "MercanciaDescripcionEspecifica";
            public const string ImpuestoProducto = "ImpuestoProducto";
            public const string AddendaNumOrden = "AddendaNumOrden";
            public const string ValesDeDespensaENC = "ValesDeDespensaENC";
            public const string ValesDeDespensaDET = "ValesDeDespensaDET";
            public const string EstadoDeCuentaCombustible = "EstadoDeCuentaCombustible";
            public const string ACuentaTerceros = "ACuentaTerceros";
            public const string TipoRelacionCFDI = "TipoRelacionCFDI";
            public const string UUIDRelacionadoCFDI = "UUIDRelacionadoCFDI";
            /// <summary>
            /// This is the TableName that FailImport sets. The method and table names differ, so
            /// find the table by this constant, not by the method name.
            /// </summary>
            public const string FailImportXml = "FailImportXml";
            /// <summary>
            /// ResumenImport names its table with this value, "ResumeImport", not with the method's
            /// own spelling.
            /// </summary>
            public const string ResumeImport = "ResumeImport";
            /// <summary>
            /// This value and the next two are the TableNames built by ImpuestoLocales,
            /// ImpuestoTrasladosLocales and ImpuestoRetencionesLocales. The table names are plural
            /// ("Impuestos") where the method names are singular.
            /// </summary>
            public const string ImpuestosLocales = "ImpuestosLocales";
            public const string ImpuestosTrasladosLocales = "ImpuestosTrasladosLocales";
            public const string ImpuestosRetencionesLocales = "ImpuestosRetencionesLocales";
        }

        /// <summary>
        /// Name constants for the additional tables. Every value repeats its identifier except
        /// eProductEmployee, whose value is a different word.
        /// </summary>
        public class NameAditionals
        {
            public const string eClient = "eClient";
            public const string eSupplier = "eSupplier";
            public const string eEmployee = "eEmployee";
            public const string eProduct = "eProduct";
            public const string eProductSupplier = "eProductSupplier";
            /// <summary>
            /// The value is "eProductTrabajador", which is the TableName eProductEmployee() sets.
            /// Tables["eProductEmployee"] therefore returns null from a DataTableCollection, and
            /// Tables[NameAditionals.eProductEmployee] finds the table.
            /// </summary>
            public const string eProductEmployee = "eProductTrabajador";
            /// <summary>
            /// Matches the TableName that AditionalBooksMaster() sets, so this constant finds that
            /// table in a DataSet.
            /// </summary>
            public const string AditionalBooksMaster = "AditionalBooksMaster";
        }

        #region Aditionals

        /// <summary>
        /// Returns a new, empty 46-column product table named by NameAditionals.eProductEmployee's
        /// value. It has no primary key, so duplicate or missing Clave values are accepted. Any
        /// cell not set stays DBNull, so readers must test for DBNull before casting a value.
        /// </summary>
        public static DataTable eProductEmployee()
        {
            try
            {
                DataTable tTable = new DataTable("eProductTrabajador");
                // One variable is reused, but each column gets a fresh DataColumn before Add. A
                // DataColumn can belong to only one table, and adding the same instance again
                // throws ArgumentException.
                DataColumn tColumn;
                tColumn = new DataColumn();
                // Names must be unique within the table. Adding a second column with a name
                // already present throws DuplicateNameException, and the catch below rewraps it.
                tColumn.ColumnName = "Clave";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Descripcion";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "DescripcionLarga";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // IdCategoria holds int. Setting a row value that can't be converted to int, such
                // as "abc", throws when the value is assigned.
                tColumn.ColumnName = "IdCategoria";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ValorUnitario";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Impuesto is a decimal column. It is distinct from the text column Impuestos
                // further down and from the int columns Impuestos_multid and impuesto_multid, so
                // use each name exactly.
                tColumn.ColumnName = "Impuesto";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "IdMoneda";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CodigoProducto";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Medida";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CveCtaContable";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Empaque";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Agrupacion1";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Agrupacion2";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CanEmp";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CanUM";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CantidadMinima";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CantidadMaxima";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "PrecioDeVenta2";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "PrecioDeVenta3";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "PrecioDeVenta4";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Peso";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Impuestos is text, unlike the decimal Impuesto column above, so it is not summed
                // or compared numerically.
                tColumn.ColumnName = "Impuestos";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Impuestos_multid is separate from the impuesto_multid column added last. Both
                // hold int, but the names differ by the plural "s".
                tColumn.ColumnName = "Impuestos_multid";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Exis_TeorC";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Exis_TeorU";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Ult_Prec";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // fha_ent and fhaSal hold DateTime. An unset cell reads as DBNull, not
                // DateTime.MinValue, so (DateTime)row["fha_ent"] throws InvalidCastException until
                // a date is stored.
                tColumn.ColumnName = "fha_ent";
                tColumn.DataType = typeof(System.DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Ult_Prsa";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "fhaSal";
                tColumn.DataType = typeof(System.DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "factor_con";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Cve_Ingred";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "RazonSocialProveedor";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "RFCProveedor";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "PrecioMinimo";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "PrecioMaximo";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "IEPS";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "AfectaExistencia";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "AgrupadorSAT";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ClaveProdServ";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ClaveUnidad";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Descuento is stored as text, so sorting or comparing is by string. A DataView
                // sorted on it puts "10" before "9".
                tColumn.ColumnName = "Descuento";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // ValidaCtaContable, CostoFijo and CuentaCompaq hold int, not bool, so callers
                // store numbers in them.
                tColumn.ColumnName = "ValidaCtaContable";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CostoFijo";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CuentaCompaq";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Esrecurrente holds bool. An unset cell is DBNull rather than false, so
                // (bool)row["Esrecurrente"] throws until a value is set.
                tColumn.ColumnName = "Esrecurrente";
                tColumn.DataType = typeof(bool);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "impuesto_multid";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                // The table has its schema but no rows. The caller owns it and can add it to one
                // DataSet.
                return tTable;
            }
            catch (System.Exception objError)
            {
                // The new Exception keeps only the original message after the method label. It has
                // no InnerException, so callers see System.Exception rather than the original
                // type, such as DuplicateNameException.
                throw new System.Exception("CLS_SchemaTables.eProductEmployee: " + objError.Message);
            }
        }

        /// <summary>
        /// Returns a two-column table: NUM_DOC as decimal and UUID as text. It has no primary key,
        /// so the same UUID can appear on several rows, and no Name constant holds its TableName.
        /// </summary>
        public static DataTable UUIDExistentes()
        {
            try
            {
                DataTable tTable = new DataTable("UUIDExistentes");
                DataColumn tColumn;
                tColumn = new DataColumn();
                // NUM_DOC is decimal here but long in FailImport and in the local-tax tables.
                // Values copied between these tables go through the target column's type
                // conversion.
                tColumn.ColumnName = "NUM_DOC";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "UUID";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                // The empty table is returned.
                return tTable;
            }
            catch (System.Exception objError)
            {
                // Same wrapping as the other factories: method label plus the original message,
                // with no inner exception.
                throw new System.Exception("CLS_SchemaTables.UUIDExistentes: " + objError.Message);
            }
        }

        /// <summary>
        /// Returns a five-column table keyed on Book. Each row pairs a Book with a TableTemp name,
        /// two text fields (Fields and FieldsKey) and an Overwrite flag.
        /// </summary>
        public static DataTable AditionalBooksMaster()
        {
            try
            {
                DataTable tTable = new DataTable("AditionalBooksMaster");
                DataColumn tColumn;
                tColumn = new DataColumn();
                tColumn.ColumnName = "Book";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "TableTemp";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Fields and FieldsKey are plain strings. Nothing here splits or checks their
                // content, so any format is left to the code that reads them.
                tColumn.ColumnName = "Fields";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FieldsKey";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Overwrite holds bool. An unset cell is DBNull, not false, so reading
                // (bool)row["Overwrite"] on such a row throws InvalidCastException.
                tColumn.ColumnName = "Overwrite";
                tColumn.DataType = typeof(bool);
                tTable.Columns.Add(tColumn);
                // Making Book the key sets it to Unique with AllowDBNull false. A second row with
                // Book "X" throws ConstraintException on Rows.Add, a row with no Book throws
                // NoNullAllowedException, and Rows.Find("X") returns the row for that key.
                tTable.PrimaryKey = new DataColumn[] { tTable.Columns[0] };
                return tTable;
            }
            catch (System.Exception objError)
            {
                // A failure in any step above, including the key assignment, is reported under
                // this label.
                throw new System.Exception("CLS_SchemaTables.AditionalBooksMaster: " + objError.Message);
            }
        }

        #endregion

        #region FailImport

        /// <summary>
        /// Returns a table named FailImportXml. It has eleven common columns (CVE_ENC through
        /// CONT_ENC), then UUID, Path, Content, DateImport and ErrorMessage, and it is keyed on
        /// CVE_ENC.
        /// </summary>
        public static DataTable FailImport()
        {
            try
            {
                DataTable tTable = new DataTable("FailImportXml");
                DataColumn tColumn;
                tColumn = new DataColumn();
                // CVE_ENC is column 0 and becomes the primary key below. The eleven columns from
                // CVE_ENC to CONT_ENC appear with the same names, types and order in the three
                // local-tax tables, so positions 0 to 10 line up across all four.
                tColumn.ColumnName = "CVE_ENC";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CVE_BLOQ";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUM_DOC";
                // NUM_DOC is long here, unlike the decimal NUM_DOC in UUIDExistentes.
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_ALTA";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_CAMBIO";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "USUARIO";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ULTIMOUSR";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // ACTUALIZADO holds bool. Like every column here, it stays DBNull until set.
                tColumn.ColumnName = "ACTUALIZADO";
                tColumn.DataType = typeof(bool);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUMDOCPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "BLQPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CONT_ENC";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "UUID";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Path";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // Content and ErrorMessage are unbounded strings, since MaxLength is left at its
                // default.
                tColumn.ColumnName = "Content";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // DateImport is text, while FHA_ALTA and FHA_CAMBIO hold DateTime. Its value is
                // kept exactly as given, with no date parsing, and sorting on it is by string.
                tColumn.ColumnName = "DateImport";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ErrorMessage";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                // With CVE_ENC as the key, each failure row needs a distinct, non-null CVE_ENC
                // before Rows.Add. If two rows both carry 7, the second throws
                // ConstraintException.
                tTable.PrimaryKey = new DataColumn[] { tTable.Columns[0] };
                return tTable;
            }
            catch (System.Exception objError)
            {
                throw new System.Exception("CLS_SchemaTables.AditionalBooksMaster: " + objError.Message);
            }
        }

        #endregion

        #region ResumeImport

        /// <summary>
        /// Returns a four-column summary table named ResumeImport, with UUID, Resultado, FileName
        /// and IdMaestra all as text. It has no primary key, so several rows can share a UUID or a
        /// FileName.
        /// </summary>
        public static DataTable ResumenImport()
        {
            try
            {
                DataTable tTable = new DataTable("ResumeImport");
                DataColumn tColumn;
                tColumn = new DataColumn();
                tColumn.ColumnName = "UUID";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Resultado";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FileName";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // IdMaestra is a string here, whereas the local-tax tables hold IdgMaestra as
                // long. Matching rows across them needs a conversion.
                tColumn.ColumnName = "IdMaestra";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                // The empty table is returned without a key.
                return tTable;
            }
            catch (System.Exception objError)
            {
                throw new System.Exception("CLS_SchemaTables.AditionalBooksMaster: " + objError.Message);
            }
        }

        #endregion

        #region ImpuestosLocales

        /// <summary>
        /// Returns the header table named ImpuestosLocales. It has the eleven common columns plus
        /// Version, IdgMaestra, TotaldeRetenciones and TotaldeTraslados (positions 11 to 14), and
        /// it is keyed on CVE_ENC.
        /// </summary>
        public static DataTable ImpuestoLocales()
        {
            try
            {
                DataTable tTable = new DataTable("ImpuestosLocales");
                DataColumn tColumn;
                tColumn = new DataColumn();
                tColumn.ColumnName = "CVE_ENC";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CVE_BLOQ";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUM_DOC";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_ALTA";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_CAMBIO";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "USUARIO";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ULTIMOUSR";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ACTUALIZADO";
                tColumn.DataType = typeof(bool);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUMDOCPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "BLQPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CONT_ENC";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Version";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // IdgMaestra is long, the same name and type as in both local-tax detail tables.
                // No DataRelation is created, so rows link only through values that callers set to
                // match.
                tColumn.ColumnName = "IdgMaestra";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // The two totals are stored decimals. There is no Expression column, so they are
                // not computed from the detail rows and must be filled in directly.
                tColumn.ColumnName = "TotaldeRetenciones";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "TotaldeTraslados";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                // CVE_ENC becomes unique and non-null, so each header row needs its own value.
                tTable.PrimaryKey = new DataColumn[] { tTable.Columns[0] };
                return tTable;
            }
            catch (System.Exception objError)
            {
                // Wraps any build error with this method's label.
                throw new System.Exception("CLS_SchemaTables.ImpuestoLocales: " + objError.Message);
            }
        }

        #endregion

        #region ImpuestosTrasladosLocales

        /// <summary>
        /// Returns the local transferred-tax table named ImpuestosTrasladosLocales. It has the
        /// eleven common columns, then ImpLocTrasladado, TextAlias, IdgMaestra, IdImpuestoLocal,
        /// TasadeTraslado and Importe (positions 11 to 16), keyed on CVE_ENC.
        /// </summary>
        public static DataTable ImpuestoTrasladosLocales()
        {
            try
            {
                DataTable tTable = new DataTable("ImpuestosTrasladosLocales");
                DataColumn tColumn;
                tColumn = new DataColumn();
                tColumn.ColumnName = "CVE_ENC";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CVE_BLOQ";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUM_DOC";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_ALTA";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_CAMBIO";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "USUARIO";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ULTIMOUSR";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ACTUALIZADO";
                tColumn.DataType = typeof(bool);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUMDOCPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "BLQPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CONT_ENC";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // ImpLocTrasladado is at position 11, the same position as ImpLocRetenido in the
                // retention table. Code that reads by position can serve both tables, but code
                // that reads by name cannot.
                tColumn.ColumnName = "ImpLocTrasladado";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "TextAlias";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "IdgMaestra";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // IdImpuestoLocal holds long. No foreign-key constraint is attached, so any value
                // is accepted, including one with no matching row elsewhere.
                tColumn.ColumnName = "IdImpuestoLocal";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // TasadeTraslado and Importe are both stored decimals. The table does not derive
                // Importe from the rate, so callers set each one.
                tColumn.ColumnName = "TasadeTraslado";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Importe";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                // The key is CVE_ENC, not IdgMaestra. Several rows can share an IdgMaestra, but
                // each needs its own CVE_ENC, or Rows.Add throws ConstraintException.
                tTable.PrimaryKey = new DataColumn[] { tTable.Columns[0] };
                return tTable;
            }
            catch (System.Exception objError)
            {
                // Wraps any build error with this method's label.
                throw new System.Exception("CLS_SchemaTables.ImpuestoTrasladosLocales: " + objError.Message);
            }
        }

        #endregion

        #region ImpuestosRetencionesLocales

        /// <summary>
        /// Returns the local withheld-tax table named ImpuestosRetencionesLocales, with the same
        /// layout as ImpuestoTrasladosLocales. Only positions 11 and 15 differ in name:
        /// ImpLocRetenido and TasadeRetencion.
        /// </summary>
        public static DataTable ImpuestoRetencionesLocales()
        {
            try
            {
                DataTable tTable = new DataTable("ImpuestosRetencionesLocales");
                DataColumn tColumn;
                tColumn = new DataColumn();
                tColumn.ColumnName = "CVE_ENC";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CVE_BLOQ";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUM_DOC";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_ALTA";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "FHA_CAMBIO";
                tColumn.DataType = typeof(DateTime);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "USUARIO";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ULTIMOUSR";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "ACTUALIZADO";
                tColumn.DataType = typeof(bool);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "NUMDOCPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "BLQPADRE";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "CONT_ENC";
                tColumn.DataType = typeof(int);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // ImpLocRetenido is text at position 11, matching ImpLocTrasladado's position in
                // the transferred-tax table.
                tColumn.ColumnName = "ImpLocRetenido";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "TextAlias";
                tColumn.DataType = typeof(string);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "IdgMaestra";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // IdImpuestoLocal holds long, with no constraint, as in the transferred-tax table.
                tColumn.ColumnName = "IdImpuestoLocal";
                tColumn.DataType = typeof(long);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                // TasadeRetencion replaces TasadeTraslado at position 15, so code that reads by
                // name must switch between the two names.
                tColumn.ColumnName = "TasadeRetencion";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                tColumn = new DataColumn();
                tColumn.ColumnName = "Importe";
                tColumn.DataType = typeof(decimal);
                tTable.Columns.Add(tColumn);
                // Keyed on CVE_ENC like the other local-tax tables. A duplicate or missing CVE_ENC
                // makes Rows.Add throw.
                tTable.PrimaryKey = new DataColumn[] { tTable.Columns[0] };
                return tTable;
            }
            catch (System.Exception objError)
            {
                // Wraps any build error with this method's label and the original message only.
                throw new System.Exception("CLS_SchemaTables.ImpuestoRetencionesLocales: " + objError.Message);
            }
        }

        #endregion
    }
}
