/*
 * Builds the empty, typed DataTable shapes that importing code fills: one for a CFDI header, one
 * for its line items (conceptos), one each for transferred and withheld taxes, and one for
 * payment-complement totals. Each public static method creates a new table on every call, adds a
 * fixed list of columns in a fixed order, and returns it with no rows, keys, constraints or
 * relations. The tables share a block of bookkeeping columns (CVE_ENC, CVE_BLOQ, NUM_DOC, dates,
 * user, CONT_ENC), so rows in different tables can be matched by value in caller code. Nothing
 * here links the tables, and no method keeps state between calls.
 */
using System;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    /// <summary>
    /// Estructura para aquellos xml de importacion que no tienen schema definido
    /// </summary>
    public partial class CLS_SchemaTables
    {
        #region Encabezado CFDI

        /// <summary>
        /// Returns a new 57-column header table on each call, so callers can change it freely
        /// without affecting other imports. Columns are added one by one in declaration order. That
        /// order is the order of ItemArray and of index-based access such as row[0], so inserting a
        /// column in the middle shifts every later index.
        /// </summary>
        public static DataTable gComprobanteENC()
        {
            // Any exception from building the table, such as a DuplicateNameException if a column
            // name is added twice, is rethrown as a plain Exception. Its message is
            // "CLS_SchemaTables.gComprobanteENC: " followed by the original message. Only the
            // message text is carried over, so a caller sees neither the original exception type
            // nor its stack trace.
            try
            {
                // The name given here becomes DataTable.TableName. A DataSet uses it to tell its
                // tables apart, and XML written from the table uses it as the element name, so
                // changing it changes both.
                DataTable vLxGeneralENC = new DataTable("gComprobanteENC");
                // The first eleven columns (CVE_ENC through CONT_ENC) appear with the same names,
                // types and order in the header, both tax tables and the payment-totals table.
                // Key-like columns are decimal, and CONT_ENC alone is int. A value that cannot be
                // converted to a column's type throws ArgumentException when it is assigned to a
                // row, not here.
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) });
                // No DefaultValue is set on any column, and AllowDBNull stays at its default of
                // true. A new row therefore holds DBNull in FHA_ALTA and in every other column
                // until it is assigned.
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) });
                // Boolean column. Reading an unassigned value with a direct cast such as
                // (bool)row["ACTUALIZADO"] throws InvalidCastException, because the cell holds
                // DBNull rather than false.
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(Boolean) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "CantidadConLetra", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "CondicionesDePago", DataType = typeof(string) });
                // Descuento is typed as string in the header, while the line-item table holds its
                // discount as double (DescuentoConcepto). A numeric value written here is stored
                // as text, so sums and comparisons on it need an explicit conversion first.
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Descuento", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorCalle", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorCodigoPostal", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorColonia", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorEstado", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorMunicipio", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorNoExterior", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorPais", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorRazonSocial", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorRFC", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Folio", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "FormaDePago", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "NoCertificado", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorCalle", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorCodigoPostal", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorColonia", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorEstado", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorMunicipio", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorNoExterior", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorPais", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorRazonSocial", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorRFC", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "SelloCFD", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Sello", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Serie", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "UUID", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Confirmacion", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "TipoRelacion", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "CfdiRelacionadoUUID", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorResidenciafiscal", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorNumRegIdTrib", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "ReceptorUsoCFDI", DataType = typeof(string) });
                // FechaTimbrado is the only DateTime in this table outside FHA_ALTA and
                // FHA_CAMBIO. The other date-like text columns from the document stay as strings.
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "FechaTimbrado", DataType = typeof(DateTime) });
                // From here the numeric columns (IdgMaestra, Iva, Subtotal, Total, Anio) are
                // double, unlike the decimal key columns above. Arithmetic on these values follows
                // binary floating point.
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "IdgMaestra", DataType = typeof(double) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Iva", DataType = typeof(double) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Subtotal", DataType = typeof(double) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Total", DataType = typeof(double) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Periodicidad", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Meses", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Anio", DataType = typeof(double) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "EmisorFacAtrAdquirente", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "Exportacion", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "DomicilioFiscalReceptor", DataType = typeof(string) });
                vLxGeneralENC.Columns.Add(new DataColumn() { ColumnName = "RegimenFiscalReceptor", DataType = typeof(string) });

                // The table is returned empty. Callers add rows with NewRow and Rows.Add, and
                // those rows get exactly the columns listed above.
                return vLxGeneralENC;
                
            }
            catch (Exception ex)
            { throw new Exception("CLS_SchemaTables.gComprobanteENC: " + ex.Message); }
        }
        #endregion

        #region Conceptos CFDI

        /// <summary>
        /// Returns a new 34-column line-item table on each call. It shares CVE_ENC, CVE_BLOQ,
        /// NUM_DOC and CONT_ENC with the header, so a caller can tie a line to its header by those
        /// values. It has no ULTIMOUSR, NUMDOCPADRE or BLQPADRE column, and writing to one of those
        /// names on a row of this table throws ArgumentException. Failures are wrapped with the
        /// prefix "CLS_SchemaTables.gComprobanteDET: ".
        /// </summary>
        public static DataTable gComprobanteDET()
        {
            try
            {
                DataTable vLxGeneralDET = new DataTable("gComprobanteDET");
                // The leading columns differ in order from the header: idDet comes first, CVE_BLOQ
                // precedes CVE_ENC, and ACTUALIZADO precedes USUARIO. Code that copies rows
                // between tables by position rather than by name would therefore put values in the
                // wrong columns. For example, ItemArray[0] holds idDet here but CVE_ENC in the
                // header.
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "idDet", DataType = typeof(decimal) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(Boolean) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "Descripcion", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "noIdentificacion", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "unidad", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "ClaveProducto", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "ClaveProdServ", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "ClaveUnidad", DataType = typeof(string) });
                
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "TrasladoImpuesto", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "TrasladoTipoFactor", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "RetencionImpuesto", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "RetencionTipoFactor", DataType = typeof(string) });
                // Quantities and money amounts here are double, as in the header. A value such as
                // "2.5" assigned as a string is converted when it is stored, and text that cannot
                // be parsed as a number throws ArgumentException at that point.
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "Cantidad", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "Importe", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "valorUnitario", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "DescuentoConcepto", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "TrasladoBase", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "TrasladoTasaoCuota", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "TrasladoImporte", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "IvaTraslado", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "IEPSTraslado", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "RetencionBase", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "RetencionTasaoCuota", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "RetencionImporte", DataType = typeof(double) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "ObjetoImp", DataType = typeof(string) });
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "ClaveGuidDet", DataType = typeof(string) });
                // NumeroPedimento is the last column, so it has the highest index (33) in
                // ItemArray.
                vLxGeneralDET.Columns.Add(new DataColumn() { ColumnName = "NumeroPedimento", DataType = typeof(string) });
                
                return vLxGeneralDET;

            }
            catch (Exception ex)
            { throw new Exception("CLS_SchemaTables.gComprobanteDET: " + ex.Message); }
        }
        #endregion
        #region Impuestos Traslados
        /// <summary>
        /// Returns a new 17-column table for transferred taxes. It opens with the same eleven
        /// bookkeeping columns as the header, then tax code, factor type, IdComprobante, rate,
        /// amount and base. Failures are wrapped with the prefix
        /// "CLS_SchemaTables.ImpuestosTraslados: ".
        /// </summary>
        public static DataTable ImpuestosTraslados()
        {
            try
            {
                DataTable vLxImpuestosTraslados = new DataTable("ImpuestosTraslados");
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(Boolean) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "impuesto", DataType = typeof(string) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "tipoFactor", DataType = typeof(string) });
                // IdComprobante is double here and in the withholding table, while the shared key
                // columns above it are decimal. Joining on it with a decimal key from elsewhere
                // needs an explicit conversion.
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "IdComprobante", DataType = typeof(double) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "tasa", DataType = typeof(double) });
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "importe", DataType = typeof(double) });
                // Base is the last column of this table and has no counterpart in the withholding
                // table.
                vLxImpuestosTraslados.Columns.Add(new DataColumn() { ColumnName = "Base", DataType = typeof(double) });
                return vLxImpuestosTraslados;

            }
            catch (Exception ex)
            { throw new Exception("CLS_SchemaTables.ImpuestosTraslados: " + ex.Message); }
        }
        #endregion
        #region Impuestos Retenciones
        /// <summary>
        /// Returns a new 14-column table for withheld taxes. It has the same bookkeeping block and
        /// the impuesto, IdComprobante and importe columns as the transfer table, but no
        /// tipoFactor, tasa or Base. Failures are wrapped with the prefix
        /// "CLS_SchemaTables.ImpuestosRetenciones: ".
        /// </summary>
        public static DataTable ImpuestosRetenciones()
        {
            try
            {
                DataTable vLxImpuestosRetenciones = new DataTable("ImpuestosRetenciones");
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(Boolean) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "impuesto", DataType = typeof(string) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "IdComprobante", DataType = typeof(double) });
                vLxImpuestosRetenciones.Columns.Add(new DataColumn() { ColumnName = "importe", DataType = typeof(double) });
                return vLxImpuestosRetenciones;

            }
            catch (Exception ex)
            { throw new Exception("CLS_SchemaTables.ImpuestosRetenciones: " + ex.Message); }
        }
        #endregion
        #region Complementos Pagos - totales
        /// <summary>
        /// Returns a new 23-column table for payment-complement totals. The table is named
        /// "ComplementosPagosTotales", and failures are wrapped with the prefix
        /// "CLS_SchemaTables.ComplementosPagosTotales: ". Both match the table name rather than the
        /// method name, which is the text to search for in logs.
        /// </summary>
        public static DataTable ComplementosPagosPagoTotales()
        {
            try
            {
                DataTable vLxComplementosPagosTotales = new DataTable("ComplementosPagosTotales");
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "CVE_ENC", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "CVE_BLOQ", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "NUM_DOC", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "FHA_ALTA", DataType = typeof(DateTime) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "FHA_CAMBIO", DataType = typeof(DateTime) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "USUARIO", DataType = typeof(string) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "ULTIMOUSR", DataType = typeof(string) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "ACTUALIZADO", DataType = typeof(Boolean) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "NUMDOCPADRE", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "BLQPADRE", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "CONT_ENC", DataType = typeof(int) });
                // Every amount column in this table is decimal, unlike the double amounts in the
                // header and line-item tables. Sums here are therefore exact in base ten: 0.1m +
                // 0.2m gives 0.3, while 0.1 + 0.2 as double gives 0.30000000000000004. Mixing
                // values from the double tables into these columns brings along any rounding they
                // already carry.
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalRetencionesIVA", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalRetencionesISR", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalRetencionesIEPS", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalTrasladosBaseIVA16", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalTrasladosImpuestoIVA16", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalTrasladosBaseIVA8", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalTrasladosImpuestoIVA8", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalTrasladosBaseIVA0", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalTrasladosImpuestoIVA0", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "TotalTrasladosBaseIVAExento", DataType = typeof(decimal) });
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "MontoTotalPagos", DataType = typeof(decimal) });
                // OperacionId is decimal like the key columns. It is the last column, at index 22.
                vLxComplementosPagosTotales.Columns.Add(new DataColumn() { ColumnName = "OperacionId", DataType = typeof(decimal) });
                
                
                // The table is returned with no rows and no primary key, so duplicate rows are
                // accepted when callers add them.
                return vLxComplementosPagosTotales;

            }
            catch (Exception ex)
            { throw new Exception("CLS_SchemaTables.ComplementosPagosTotales: " + ex.Message); }
        }
        #endregion
    }
}
