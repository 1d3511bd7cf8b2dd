/*
 * Builds empty, typed DataTable schemas for import data: one for employee records and two for
 * product records. Each method creates a new table on every call, adds its columns in a fixed
 * order and returns the table with no rows. Nothing is shared between calls, so callers can change
 * a returned table freely without affecting later calls. The two product tables have identical
 * columns and differ only in their TableName. Every method catches any failure while building and
 * rethrows it as a plain Exception whose message starts with the class and method name.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    using System;
    using System.Data;

    /// <summary>
    /// Declaracion del esquema de columnas para las tablas de importacion
    /// </summary>
    public partial class CLS_SchemaTables
    {
        #region MÉTODOS

        /// <summary>
        /// Returns a new 31-column employee table named "eEmployee". The order of the Add calls
        /// sets each column's ordinal (RFC is 0, CLAVE_CENTROC is 30), so any code that reads or
        /// fills rows by position depends on that order.
        /// </summary>
        public static DataTable eEmployee()
        {
            // The try covers the whole build, so a failure in any Add call is reported under this
            // method's name.
            try
            {
                // The table name is passed to the constructor, so it is set before any column is
                // added.
                var schema = new DataTable("eEmployee");

                // Columns are created with only a name and a type; all other DataColumn settings
                // keep their defaults, so each column accepts DBNull and has no default value.
                schema.Columns.Add(new DataColumn() { ColumnName = "RFC", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "RazonSocial", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Nombre", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "RFCEmpresa", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "RegistroPatronal", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Curp", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "NumSeguridadSocial", DataType = typeof(System.String) });
                // This is the only DateTime column in the employee table. A value assigned to it
                // later is converted to DateTime at assignment, and a value that cannot be
                // converted fails at that row, not when the schema is built.
                schema.Columns.Add(new DataColumn() { ColumnName = "FechaInicioRelLaboral", DataType = typeof(System.DateTime) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Antiguedad", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "TipoContrato", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Sindicalizado", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "TipoJornada", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "TipoRegimen", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "NumEmpleado", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Departamento", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Puesto", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "RiesgoPuesto", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PeriodicidadPago", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "MetodoDePago", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Banco", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CuentaBancaria", DataType = typeof(System.String) });
                // The two salary columns are Decimal rather than String, so a row holding
                // non-numeric text in either one fails when the value is set.
                schema.Columns.Add(new DataColumn() { ColumnName = "SalarioBaseCotApor", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "SalarioDiarioIntegrado", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "ClaveEntFed", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "AgrupadorSAT", DataType = typeof(System.String) });
                // An Int32 column placed among the string columns; a value such as "1" is
                // converted on assignment, while text that is not an integer fails.
                schema.Columns.Add(new DataColumn() { ColumnName = "EstatusMigracionEspirit", DataType = typeof(System.Int32) });
                // The five upper-case CLAVE_ columns come last, at ordinals 26 to 30.
                schema.Columns.Add(new DataColumn() { ColumnName = "CLAVE_EMPRESA", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CLAVE_SUCURSAL", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CLAVE_DEPARTAMENTO", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CLAVE_PUESTO", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CLAVE_CENTROC", DataType = typeof(System.String) });

                // The table is returned with columns only; constraints, keys and rows are left to
                // the caller.
                return schema;
            }
            catch (Exception ex)
            {
                // Only the original message text is kept in the new exception; its type and stack
                // trace are not passed on, so callers see a plain Exception.
                throw new Exception(string.Format("CLS_SchemaTables.eEmployee: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns a new 46-column product table named "eProduct". Its column list matches
        /// eProductSupplier in the same order with the same types, so a change to one list needs
        /// the same change in the other to keep them aligned.
        /// </summary>
        public static DataTable eProduct()
        {
            try
            {
                // The table name "eProduct" differs from "eProductSupplier", so both tables can be
                // added to the same DataSet without a name clash.
                var schema = new DataTable("eProduct");

                // Clave is at ordinal 0 and impuesto_multid at ordinal 45; positional access
                // depends on this order.
                schema.Columns.Add(new DataColumn() { ColumnName = "Clave", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Descripcion", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "DescripcionLarga", DataType = typeof(System.String) });
                // IdCategoria and IdMoneda are Int32, so those values must be convertible to
                // integers when rows are filled.
                schema.Columns.Add(new DataColumn() { ColumnName = "IdCategoria", DataType = typeof(System.Int32) });
                // Money and quantity columns use Decimal, which keeps exact decimal values when
                // they are stored.
                schema.Columns.Add(new DataColumn() { ColumnName = "ValorUnitario", DataType = typeof(System.Decimal) });
                // Impuesto is a Decimal column, while Impuestos further down is a String column;
                // the names differ, so both can exist in the table.
                schema.Columns.Add(new DataColumn() { ColumnName = "Impuesto", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "IdMoneda", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CodigoProducto", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Medida", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CveCtaContable", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Empaque", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Agrupacion1", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Agrupacion2", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CanEmp", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CanUM", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CantidadMinima", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CantidadMaxima", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioDeVenta2", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioDeVenta3", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioDeVenta4", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Peso", DataType = typeof(System.Decimal) });
                // Impuestos holds text, while Impuestos_multid on the next line and
                // impuesto_multid at the end are both Int32. The three names differ, so adding
                // them does not raise a duplicate-name error.
                schema.Columns.Add(new DataColumn() { ColumnName = "Impuestos", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Impuestos_multid", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Exis_TeorC", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Exis_TeorU", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Ult_Prec", DataType = typeof(System.Decimal) });
                // fha_ent and fhaSal are the only DateTime columns in this table.
                schema.Columns.Add(new DataColumn() { ColumnName = "fha_ent", DataType = typeof(System.DateTime) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Ult_Prsa", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "fhaSal", DataType = typeof(System.DateTime) });
                // factor_con is a String column, so no numeric conversion happens when it is
                // filled.
                schema.Columns.Add(new DataColumn() { ColumnName = "factor_con", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Cve_Ingred", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "RazonSocialProveedor", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "RFCProveedor", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioMinimo", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioMaximo", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "IEPS", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "AfectaExistencia", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "AgrupadorSAT", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "ClaveProdServ", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "ClaveUnidad", DataType = typeof(System.String) });
                // Descuento is a String column, unlike the Decimal price and quantity columns
                // above it.
                schema.Columns.Add(new DataColumn() { ColumnName = "Descuento", DataType = typeof(System.String) });
                // ValidaCtaContable, CostoFijo and CuentaCompaq are Int32 columns, not Boolean, so
                // they take integer values.
                schema.Columns.Add(new DataColumn() { ColumnName = "ValidaCtaContable", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CostoFijo", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CuentaCompaq", DataType = typeof(System.Int32) });
                // Esrecurrente is the only Boolean column in the product schemas; a value assigned
                // later must be convertible to a boolean.
                schema.Columns.Add(new DataColumn() { ColumnName = "Esrecurrente", DataType = typeof(System.Boolean) });
                // This last column, impuesto_multid, uses a different name from Impuestos_multid
                // at ordinal 22, so both stay in the table.
                schema.Columns.Add(new DataColumn() { ColumnName = "impuesto_multid", DataType = typeof(System.Int32) });

                // Like the other methods, this returns an empty table with column definitions
                // only.
                return schema;
            }
            catch (Exception ex)
            {
                // The prefix names this method, so a failure here can be told apart from one in
                // eProductSupplier, whose column list is the same.
                throw new Exception(string.Format("CLS_SchemaTables.eProduct: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns a new table named "eProductSupplier" with the same 46 columns, in the same order
        /// and with the same types, as eProduct. Rows laid out for one table line up with the other
        /// by both name and position.
        /// </summary>
        public static DataTable eProductSupplier()
        {
            try
            {
                // Only this name separates this table from the one built by eProduct.
                var schema = new DataTable("eProductSupplier");

                // This column list matches eProduct from Clave through impuesto_multid.
                schema.Columns.Add(new DataColumn() { ColumnName = "Clave", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Descripcion", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "DescripcionLarga", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "IdCategoria", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "ValorUnitario", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Impuesto", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "IdMoneda", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CodigoProducto", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Medida", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CveCtaContable", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Empaque", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Agrupacion1", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Agrupacion2", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CanEmp", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CanUM", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CantidadMinima", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CantidadMaxima", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioDeVenta2", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioDeVenta3", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioDeVenta4", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Peso", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Impuestos", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Impuestos_multid", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Exis_TeorC", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Exis_TeorU", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Ult_Prec", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "fha_ent", DataType = typeof(System.DateTime) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Ult_Prsa", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "fhaSal", DataType = typeof(System.DateTime) });
                schema.Columns.Add(new DataColumn() { ColumnName = "factor_con", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Cve_Ingred", DataType = typeof(System.String) });
                // RazonSocialProveedor and RFCProveedor are String columns at ordinals 31 and 32
                // here, the same positions they hold in eProduct.
                schema.Columns.Add(new DataColumn() { ColumnName = "RazonSocialProveedor", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "RFCProveedor", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioMinimo", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "PrecioMaximo", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "IEPS", DataType = typeof(System.Decimal) });
                schema.Columns.Add(new DataColumn() { ColumnName = "AfectaExistencia", DataType = typeof(System.String) });
                // AgrupadorSAT is a String column here, as it is in the employee table.
                schema.Columns.Add(new DataColumn() { ColumnName = "AgrupadorSAT", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "ClaveProdServ", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "ClaveUnidad", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "Descuento", DataType = typeof(System.String) });
                schema.Columns.Add(new DataColumn() { ColumnName = "ValidaCtaContable", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CostoFijo", DataType = typeof(System.Int32) });
                schema.Columns.Add(new DataColumn() { ColumnName = "CuentaCompaq", DataType = typeof(System.Int32) });
                // The only Boolean column here, the same as in eProduct.
                schema.Columns.Add(new DataColumn() { ColumnName = "Esrecurrente", DataType = typeof(System.Boolean) });
                schema.Columns.Add(new DataColumn() { ColumnName = "impuesto_multid", DataType = typeof(System.Int32) });

                // Each call returns a new table, so callers do not share rows or column changes.
                return schema;
            }
            catch (Exception ex)
            {
                // The message prefix names eProductSupplier; as in the other methods, only the
                // original message text is kept.
                throw new Exception(string.Format("CLS_SchemaTables.eProductSupplier: {0}", ex.Message));
            }
        }
        #endregion
    }
}
