/*
 * Builds empty, typed DataTable schemas for fuel account statements, food-voucher headers and
 * details, and client and supplier records. Each public static method creates a fresh table, adds
 * its columns in a fixed order and returns it with no rows. The methods share no state, so they
 * can be called in any order and as often as needed. Each wraps construction in the same
 * try/catch, which rethrows a new Exception whose message starts with the class and method name
 * and then carries the caught exception's message text.
 */
using System;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{

    public partial class CLS_SchemaTables
    {
        /// <summary>
        /// Returns a new table with eleven shared bookkeeping columns followed by five statement
        /// columns. Callers get an empty schema and fill the rows themselves.
        /// </summary>
        public static DataTable EstadoDeCuentaCombustible()
        {
            // The try block only covers table and column construction, so any exception reaching
            // the catch comes from building the schema, not from data.
            try
            {
                // The name passed here becomes the table's TableName, which identifies it when it
                // is placed in a DataSet or serialized.
                DataTable dt = new DataTable(@"EstadoDeCuentaCombustible");
                // The three key columns (CVE_ENC, CVE_BLOQ, NUM_DOC) are typed decimal, so any
                // integer or decimal value assigned to them is kept as a decimal.
                dt.Columns.Add(new DataColumn { ColumnName = @"CVE_ENC", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CVE_BLOQ", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NUM_DOC", DataType = typeof(decimal) });
                // The two DateTime columns, like every column here, use the DataColumn default
                // that allows DBNull, so rows can be added with these dates left empty.
                dt.Columns.Add(new DataColumn { ColumnName = @"FHA_ALTA", DataType = typeof(DateTime) });
                dt.Columns.Add(new DataColumn { ColumnName = @"FHA_CAMBIO", DataType = typeof(DateTime) });
                dt.Columns.Add(new DataColumn { ColumnName = @"USUARIO", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ULTIMOUSR", DataType = typeof(string) });
                // ACTUALIZADO is a bool column, so a row value has to be true, false or DBNull. A
                // value that cannot be converted to bool raises an exception when the row is
                // filled.
                dt.Columns.Add(new DataColumn { ColumnName = @"ACTUALIZADO", DataType = typeof(bool) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NUMDOCPADRE", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"BLQPADRE", DataType = typeof(decimal) });
                // CONT_ENC is the only Int32 column in the shared block; the other numeric
                // bookkeeping columns are decimal.
                dt.Columns.Add(new DataColumn { ColumnName = @"CONT_ENC", DataType = typeof(Int32) });

                // From here on the columns are specific to this table. UUID is kept as a plain
                // string, with no format or length constraint on the column.
                dt.Columns.Add(new DataColumn { ColumnName = @"UUID", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"TipoOperacion", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NumeroDeCuenta", DataType = typeof(string) });
                // SubTotal and Total use double rather than decimal, so amounts stored here follow
                // binary floating-point rounding, unlike the decimal key columns above.
                dt.Columns.Add(new DataColumn { ColumnName = @"SubTotal", DataType = typeof(double) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Total", DataType = typeof(double) });

                // The table is returned with its columns but no rows, constraints or primary key.
                return dt;
            }
            catch (Exception exc)
            {
                // The rethrown exception carries the prefixed message text, for example
                // "CLS_SchemaTables.EstadoDeCuentaCombustible: " followed by the caught message.
                throw new Exception(@"CLS_SchemaTables.EstadoDeCuentaCombustible: " + exc.Message);
            }
        }

        /// <summary>
        /// Returns a new voucher header table that starts with the same eleven bookkeeping columns,
        /// in the same order and with the same types, as EstadoDeCuentaCombustible.
        /// </summary>
        public static DataTable ValesDeDespensaENC()
        {
            try
            {
                DataTable dt = new DataTable(@"ValesDeDespensaENC");
                dt.Columns.Add(new DataColumn { ColumnName = @"CVE_ENC", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CVE_BLOQ", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NUM_DOC", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"FHA_ALTA", DataType = typeof(DateTime) });
                dt.Columns.Add(new DataColumn { ColumnName = @"FHA_CAMBIO", DataType = typeof(DateTime) });
                dt.Columns.Add(new DataColumn { ColumnName = @"USUARIO", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ULTIMOUSR", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ACTUALIZADO", DataType = typeof(bool) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NUMDOCPADRE", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"BLQPADRE", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CONT_ENC", DataType = typeof(Int32) });

                // These names begin in lower case (tipoOperacion, numeroDeCuenta, total), unlike
                // TipoOperacion, NumeroDeCuenta and Total in EstadoDeCuentaCombustible. Code that
                // matches columns by name should use each table's own spelling.
                dt.Columns.Add(new DataColumn { ColumnName = @"tipoOperacion", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"registroPatronal", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"numeroDeCuenta", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"UUID", DataType = typeof(string) });
                // version is typed double, so a version value is held as a number rather than as
                // the text it may have been read from.
                dt.Columns.Add(new DataColumn { ColumnName = @"version", DataType = typeof(double) });
                dt.Columns.Add(new DataColumn { ColumnName = @"total", DataType = typeof(double) });

                return dt;
            }
            catch (Exception exc)
            {
                throw new Exception(@"CLS_SchemaTables.ValesDeDespensaENC: " + exc.Message);
            }
        }

        /// <summary>
        /// Returns a new voucher detail table. Its bookkeeping block differs from the header's:
        /// idDet comes first, CVE_BLOQ precedes CVE_ENC, ACTUALIZADO precedes USUARIO, and it has
        /// no ULTIMOUSR, NUMDOCPADRE or BLQPADRE columns.
        /// </summary>
        public static DataTable ValesDeDespensaDET()
        {
            try
            {
                DataTable dt = new DataTable(@"ValesDeDespensaDET");
                // The table carries CVE_ENC, CVE_BLOQ, NUM_DOC and CONT_ENC like the header, but
                // no DataRelation or key links the two tables here. Any pairing of detail rows
                // with header rows is left to the callers.
                dt.Columns.Add(new DataColumn { ColumnName = @"idDet", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CVE_BLOQ", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CVE_ENC", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NUM_DOC", DataType = typeof(decimal) });
                dt.Columns.Add(new DataColumn { ColumnName = @"FHA_ALTA", DataType = typeof(DateTime) });
                dt.Columns.Add(new DataColumn { ColumnName = @"FHA_CAMBIO", DataType = typeof(DateTime) });
                // Column positions in this table do not match the header's, so code that reads
                // columns by ordinal index cannot reuse the header's positions.
                dt.Columns.Add(new DataColumn { ColumnName = @"ACTUALIZADO", DataType = typeof(bool) });
                dt.Columns.Add(new DataColumn { ColumnName = @"USUARIO", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CONT_ENC", DataType = typeof(Int32) });

                dt.Columns.Add(new DataColumn { ColumnName = @"identificador", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"rfc", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"curp", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"nombre", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"numSeguridadSocial", DataType = typeof(string) });
                // fecha is a DateTime column, so any date read as text must be convertible to
                // DateTime when it is assigned to a row.
                dt.Columns.Add(new DataColumn { ColumnName = @"fecha", DataType = typeof(DateTime) });
                // importe is stored as double, like the monetary columns of the other two document
                // tables.
                dt.Columns.Add(new DataColumn { ColumnName = @"importe", DataType = typeof(double) });

                return dt;
            }
            catch (Exception exc)
            {
                throw new Exception(@"CLS_SchemaTables.ValesDeDespensaDET: " + exc.Message);
            }
        }

        /// <summary>
        /// Returns a new client table of 55 columns. Most are strings, and a few identifier, flag
        /// and day-count columns are int or bool.
        /// </summary>
        public static DataTable eClient()
        {
            try
            {
                // Unlike the document tables above, this schema has none of the CVE_ENC or NUM_DOC
                // bookkeeping columns, and its first column, Clave, is a string.
                DataTable dt = new DataTable(@"eClient");
                dt.Columns.Add(new DataColumn { ColumnName = @"Clave", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"RFC", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NombreComercial", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"RazonSocial", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Calle", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NoExterior", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NoInterior", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Referencia", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Colonia", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Localidad", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Municipio", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Estado", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Pais", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Telefono", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Telefono2", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Fax", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Web", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Observaciones", DataType = typeof(string) });
                // IdPais and IdEstado are int columns that sit beside the string Pais and Estado
                // columns, so a row can hold both the numeric id and the text for each.
                dt.Columns.Add(new DataColumn { ColumnName = @"IdPais", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"IdEstado", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CodigoPostal", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ParentId", DataType = typeof(int) });
                // IsActive is the only bool column in this table.
                dt.Columns.Add(new DataColumn { ColumnName = @"IsActive", DataType = typeof(bool) });
                dt.Columns.Add(new DataColumn { ColumnName = @"RFCType", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CoreBusinessId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ExecutiveId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"MarketSegmentId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Email", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"StatusId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"RefCliente", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"DiasCredito", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"DescDepartamento", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Departamento", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"DescCtaContable", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ClaveCliente", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ClaveProveedor", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveCtaContable", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveCtaContableExtra", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveDeptoContableExtra", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"cxpFormaPago", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CtaDestSAT", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"BancoDestNalSAT", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"BancoDestExtranjeroSAT", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NumCtaPago", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"AgrupadorSAT", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Grupo", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ResidenciaFiscal", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NumRegIdTrib", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"UsoCFDI", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ValidaCtaContable", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveFlujoPagosClientes", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveFlujoPagosProv", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ValInterna", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveEjecutivo", DataType = typeof(string) });
                // RegimenFiscalReceptor is the last column, and it is also the last column of
                // eSupplier.
                dt.Columns.Add(new DataColumn { ColumnName = @"RegimenFiscalReceptor", DataType = typeof(string) });

                return dt;
            }
            catch (Exception exc)
            {
                throw new Exception(@"CLS_SchemaTables.eClient: " + exc.Message);
            }
        }

        /// <summary>
        /// Returns a new supplier table whose 33 columns all also appear in eClient with the same
        /// names and types. It omits the client-only columns such as StatusId, RefCliente,
        /// DiasCredito and the payment-flow keys.
        /// </summary>
        public static DataTable eSupplier()
        {
            try
            {
                DataTable dt = new DataTable(@"eSupplier");
                dt.Columns.Add(new DataColumn { ColumnName = @"Clave", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"RFC", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NombreComercial", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"RazonSocial", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Calle", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NoExterior", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"NoInterior", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Referencia", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Colonia", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Localidad", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Municipio", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Estado", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Pais", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Telefono", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Telefono2", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Fax", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Web", DataType = typeof(string) });
                // The supplier table has no Observaciones column at this position; it is added
                // later, after the accounting key columns. The ordinal positions of the later
                // columns therefore differ from eClient's.
                dt.Columns.Add(new DataColumn { ColumnName = @"IdPais", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"IdEstado", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CodigoPostal", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ParentId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"IsActive", DataType = typeof(bool) });
                dt.Columns.Add(new DataColumn { ColumnName = @"RFCType", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CoreBusinessId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ExecutiveId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"MarketSegmentId", DataType = typeof(int) });
                dt.Columns.Add(new DataColumn { ColumnName = @"Email", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveCtaContable", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveCtaContableExtra", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"CveDeptoContableExtra", DataType = typeof(string) });
                // Observaciones comes after CveDeptoContableExtra here, whereas in eClient it
                // comes right after Web.
                dt.Columns.Add(new DataColumn { ColumnName = @"Observaciones", DataType = typeof(string) });
                dt.Columns.Add(new DataColumn { ColumnName = @"ValInterna", DataType = typeof(string) });
                // Like every column in these schemas, this one is created with only a name and a
                // type, so it has no default value and no maximum length.
                dt.Columns.Add(new DataColumn { ColumnName = @"RegimenFiscalReceptor", DataType = typeof(string) });

                return dt;
            }
            catch (Exception exc)
            {
                throw new Exception(@"CLS_SchemaTables.eSupplier: " + exc.Message);
            }
        }
    }
}
