/*
 * Builds empty DataTables that define the column layout for a foreign-trade complement header, its
 * goods lines, specific goods descriptions, per-product taxes and an order-number addenda. Each
 * factory method creates a new table named after itself and adds the same eleven leading columns
 * in the same order, CVE_ENC through CONT_ENC. It then appends its own columns and returns the
 * table with no rows. The methods share no state, so every call yields an independent table that
 * callers can fill or merge freely. A failure while building is rethrown as a plain Exception
 * whose message is prefixed with the class and method name.
 */
using System;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_SchemaTables
    {
        #region ComercioExterior
        /// <summary>
        /// Returns the 65-column header schema. The trailing numeric comments record column
        /// ordinals, so adding a column anywhere but the end shifts the ordinal of every later
        /// column, including the ones marked here.
        /// </summary>
        public static DataTable ComercioExterior() // Modificado 21/07/2022
        {
            // Only the column additions run inside the try, so any error raised by Columns.Add,
            // such as a repeated column name, reaches the catch below.
            try
            {
                // The table name matches the method name, which keeps it distinct when several of
                // these tables are placed in one DataSet, where table names must not collide.
                DataTable tabla = new DataTable("ComercioExterior");
                // These eleven columns open every table in this file in identical order and types.
                // They are the decimal key, block and document ids, two DateTime stamps, two user
                // strings, a bool flag, decimal parent document and block, and an int counter.
                // Keep them aligned across all five methods.
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) }); //0
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) }); //1
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) }); //2
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) }); //3
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) }); //4
                tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) }); //5
                tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) }); //6
                // Columns keep the DataColumn default of AllowDBNull, so this flag can hold DBNull
                // as well as true or false.
                tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(bool) }); //7
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) }); //8
                tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) }); //9
                // This is the only int column in the shared block, at ordinal 10. Every
                // table-specific column therefore starts at ordinal 11.
                tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) }); //Contador (10)
                // Version is ordinal 11. Counting on through TipoOperacion 12, ClaveDePedimento
                // 13, NumCertificadoOrigen 14 and NumeroExportadorConfiable 15 gives Incoterm 16,
                // which matches its marker.
                tabla.Columns.Add(new DataColumn() { ColumnName = "Version", DataType = typeof(string) }); //11
                tabla.Columns.Add(new DataColumn() { ColumnName = "TipoOperacion", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ClaveDePedimento", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "NumCertificadoOrigen", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "NumeroExportadorConfiable", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "Incoterm", DataType = typeof(string) });//16
                
                // The numbering continues unmarked: Observaciones is 17, and the three identity
                // columns that follow take 18 to 20.
                tabla.Columns.Add(new DataColumn() { ColumnName = "Observaciones", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorCurp", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorCurp", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorNumRegIdTrib", DataType = typeof(string) });
                // The recipient block runs from ordinal 21 (DestinatarioNumRegIdTrib) to 34
                // (DestinatarioCodigoPostal). Every column in it is text.
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioNumRegIdTrib", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioRfc", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioCurp", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioNombre", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioCalle", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioNumeroExterior", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioNumeroInterior", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioColonia", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioLocalidad", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioReferencia", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioMunicipio", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioEstado", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioPais", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "DestinatarioCodigoPostal", DataType = typeof(string) });
                // MotivoTraslado sits at ordinal 35, between the recipient and issuer address
                // blocks.
                tabla.Columns.Add(new DataColumn() { ColumnName = "MotivoTraslado", DataType = typeof(string) });
                // The issuer address uses nine fields, Calle through CodigoPostal, at ordinals 36
                // to 45. The receiver address below repeats the same nine in the same order at 46
                // to 55. Matching fields are therefore exactly 10 ordinals apart, for example
                // EmisorCalle 36 and ReceptorCalle 46.
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorCalle", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorNumeroExterior", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorNumeroInterior", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorColonia", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorLocalidad", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorReferencia", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorMunicipio", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorEstado", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorPais", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "EmisorCodigoPostal", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorCalle", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorNumeroExterior", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorNumeroInterior", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorColonia", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorLocalidad", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorReferencia", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorMunicipio", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorEstado", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorPais", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ReceptorCodigoPostal", DataType = typeof(string) });
                // The owner columns take ordinals 56 and 57 and are the last string columns in
                // this table.
                tabla.Columns.Add(new DataColumn() { ColumnName = "PropietarioNumRegIdTrib", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "PropietarioResidenciaFiscal", DataType = typeof(string) });
                // CertificadoOrigen and Subdivision (58, 59) are typed double rather than bool or
                // string, so they hold numeric values.
                tabla.Columns.Add(new DataColumn() { ColumnName = "CertificadoOrigen", DataType = typeof(double) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "Subdivision", DataType = typeof(double) });
                // TipoCambioUSD and TotalUSD (60, 61) are double, a binary floating-point type,
                // unlike the decimal key columns. No Expression is set, so TotalUSD is not derived
                // from other columns here.
                tabla.Columns.Add(new DataColumn() { ColumnName = "TipoCambioUSD", DataType = typeof(double) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "TotalUSD", DataType = typeof(double) });
                // The three Operacion columns close the table at ordinals 62, 63 and 64, giving 65
                // columns in total.
                tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(double) }); //Campo dummy - asociado a otros mantenimientos
                tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionBookId", DataType = typeof(double) }); //Campo dummy - asociado a otros mantenimientos
                tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionGenericId", DataType = typeof(double) }); //Campo dummy - asociado a otros mantenimientos

                // The table is returned with columns only: no rows, no primary key and no
                // constraints beyond the column types.
                return tabla;
            }
            catch (Exception ex)
            {
                // Only the original message is carried into the new exception, because the caught
                // exception is not passed as an inner exception. Its type and stack trace do not
                // reach the caller.
                throw new Exception("CLS_SchemaTables.ComercioExterior: " + ex.Message);
            }
        }
        #endregion

        #region ComercioExteriorMercancia
        /// <summary>
        /// Returns the goods-line schema of 18 columns: the eleven shared columns plus seven goods
        /// fields.
        /// </summary>
        public static DataTable ComercioExteriorMercancia() // Modificado 12/10/2016
        {
            // As above, the try covers only building the table.
            try
            {
                DataTable tabla = new DataTable("ComercioExteriorMercancia");
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) }); //0
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) }); //1
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) }); //2
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) }); //3
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) }); //4
                tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) }); //5
                tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) }); //6
                tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(bool) }); //7
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) }); //8
                tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) }); //9
                tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) }); //Contador (10)
                // NoIdentificacion is ordinal 11. FraccionArancelaria is 12 and UnidadAduana is
                // 13, both kept as text.
                tabla.Columns.Add(new DataColumn() { ColumnName = "NoIdentificacion", DataType = typeof(string) }); //11
                tabla.Columns.Add(new DataColumn() { ColumnName = "FraccionArancelaria", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "UnidadAduana", DataType = typeof(string) });
                // CantidadAduana (14), ValorUnitarioAduana (15) and ValorDolares (16) are all
                // double. No Expression links them, so ValorDolares is stored as given rather than
                // computed from quantity and unit value.
                tabla.Columns.Add(new DataColumn() { ColumnName = "CantidadAduana", DataType = typeof(double) });  //14
                tabla.Columns.Add(new DataColumn() { ColumnName = "ValorUnitarioAduana", DataType = typeof(double) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "ValorDolares", DataType = typeof(double) });
                // OperacionId is ordinal 17, the last of 18 columns.
                tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(double) }); //Campo dummy - asociado a otros mantenimientos
                
                // The table is returned empty, with no key set, so rows are not checked for
                // uniqueness.
                return tabla;
            }
            catch (Exception ex)
            {
                // As in the other methods, the message is prefixed with the class and method name
                // and only the text of the original exception is kept.
                throw new Exception("CLS_SchemaTables.ComercioExteriorMercancia: " + ex.Message);
            }
        }
        #endregion

        #region MercanciaDescripcionEspecifica
        /// <summary>
        /// Returns the 16-column schema for specific goods details: the eleven shared columns, four
        /// descriptive strings and OperacionId.
        /// </summary>
        public static DataTable MercanciaDescripcionEspecifica() // Modificado 12/10/2016
        {
            try
            {
                // The table is named after the method, like the others in this file.
                DataTable tabla = new DataTable("MercanciaDescripcionEspecifica");
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) }); //0
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) }); //1
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) }); //2
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) }); //3
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) }); //4
                tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) }); //5
                tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) }); //6
                tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(bool) }); //7
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) }); //8
                tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) }); //9
                tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) }); //Contador (10)
                // Marca through NumeroSerie take ordinals 11 to 14, all strings.
                tabla.Columns.Add(new DataColumn() { ColumnName = "Marca", DataType = typeof(string) }); //11
                tabla.Columns.Add(new DataColumn() { ColumnName = "Modelo", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "SubModelo", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "NumeroSerie", DataType = typeof(string) });
                // OperacionId lands at ordinal 15 here, not 17 as in the goods-line table.
                // Positional reads must use each table's own ordinals.
                tabla.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(double) }); //Campo dummy - asociado a otros mantenimientos

                // Empty table, columns only.
                return tabla;
            }
            catch (Exception ex)
            {
                // The message is prefixed with this method's name before it is rethrown.
                throw new Exception("CLS_SchemaTables.MercanciaDescripcionEspecifica: " + ex.Message);
            }
        }
        #endregion

        #region ImpuestoProducto
        /// <summary>
        /// Returns the 19-column per-product tax schema. Unlike the three tables above, it has no
        /// OperacionId column.
        /// </summary>
        public static DataTable ImpuestoProducto() // Modificado 12/10/2016
        {
            try
            {
                // Named after the method, like the other tables.
                DataTable tabla = new DataTable("ImpuestoProducto");
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) }); //0
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) }); //1
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) }); //2
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) }); //3
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) }); //4
                tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) }); //5
                tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) }); //6
                tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(bool) }); //7
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) }); //8
                tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) }); //9
                tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) }); //Contador (10)
                // IdDetalle (11) is decimal, the same type as the shared key columns, rather than
                // a string.
                tabla.Columns.Add(new DataColumn() { ColumnName = "IdDetalle", DataType = typeof(decimal) });  //11
                // Impuesto, TipoFactor and Tipo take ordinals 12 to 14, all text.
                tabla.Columns.Add(new DataColumn() { ColumnName = "Impuesto", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "TipoFactor", DataType = typeof(string) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "Tipo", DataType = typeof(string) });
                // Base (15), Importe (16) and TasaOCuota (17) are double. No Expression is set, so
                // Importe is stored as supplied and is not calculated from Base and rate here.
                tabla.Columns.Add(new DataColumn() { ColumnName = "Base", DataType = typeof(double) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "Importe", DataType = typeof(double) });
                tabla.Columns.Add(new DataColumn() { ColumnName = "TasaOCuota", DataType = typeof(double) });
                // ClaveGuidDet, at ordinal 18, is a string column, not System.Guid, so no format
                // is enforced on its values.
                tabla.Columns.Add(new DataColumn() { ColumnName = "ClaveGuidDet", DataType = typeof(string) });
                
                // Returned without rows or constraints.
                return tabla;
            }
            catch (Exception ex)
            {
                // The rethrown message names this method.
                throw new Exception("CLS_SchemaTables.ImpuestoProducto: " + ex.Message);
            }
        }
        #endregion

        #region  AddendaNumOrden
        /// <summary>
        /// Returns the smallest schema here: the eleven shared columns plus numOrden and UUID, 13
        /// in total. It has no OperacionId column.
        /// </summary>
        public static DataTable AddendaNumOrden() // Modificado 19/12/2019
        {
            try
            {
                // The table name is taken from the method, as in the other factories.
                DataTable tabla = new DataTable("AddendaNumOrden");
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) }); //0
                tabla.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) }); //1
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) }); //2
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) }); //3
                tabla.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) }); //4
                tabla.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) }); //5
                tabla.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) }); //6
                tabla.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(bool) }); //7
                tabla.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) }); //8
                tabla.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) }); //9
                tabla.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) }); //Contador (10)
                // numOrden at ordinal 11 keeps its lowercase first letter, and references by name
                // use it exactly as written.
                tabla.Columns.Add(new DataColumn() { ColumnName = "numOrden", DataType = typeof(string) });  //11
                // UUID at ordinal 12 is stored as a string rather than as System.Guid, so its text
                // is kept as supplied.
                tabla.Columns.Add(new DataColumn() { ColumnName = "UUID", DataType = typeof(string) });
                // Columns only are defined. Rows, keys and any link to another table are left to
                // the caller.
                return tabla;
            }
            catch (Exception ex)
            {
                // Only the message text survives the rethrow, prefixed with this method's name.
                throw new Exception("CLS_SchemaTables.AddendaNumOrden: " + ex.Message);
            }
        }
    }
    #endregion
}
