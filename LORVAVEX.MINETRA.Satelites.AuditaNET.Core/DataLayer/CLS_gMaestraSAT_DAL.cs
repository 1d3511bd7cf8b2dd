/*
 * Extends the base master-record data layer with a full-record update and with annual, monthly,
 * payment, cancelled and date-range report queries. Update turns one record into a list of field,
 * value and type entries, and passes it to Functions.UpdateinBook only after a header table name
 * is found for BookName. The stored-procedure reports fill a Hashtable of parameters and run on
 * CONFIG.SystemConnectionString. GetRangofechas instead fills markers in a query text from
 * Resources and runs it on this instance's ConnectionString. The stored-procedure reports read the
 * current user's initials from gUsuario.
 */
#region Librerias
using System;
using VeldeTix.EntityObjects;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using LORVAVEX.PROCNASA.DataAccess;
using static LORVAVEX.PROCNASA.GLOBAL;
#endregion

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    public partial class CLS_gMaestraSAT_DAL : CLS_gMaestraDAL
    {
        #region Public Methods

        #region Update

        /// <summary>
        /// Returns the result of UpdateinBook, or 0 when gMaestraInfo is null or no header table
        /// name is found. FieldName supplies the column names used for each entry.
        /// </summary>
        public override int Update(CLS_gMaestraInfo gMaestraInfo, CLS_gMaestraInfo.FieldNames FieldName)
        {
            if (gMaestraInfo != null)
            {
                List<CLS_FieldValues> listCamposUpdate = new List<CLS_FieldValues>();
                // Dates and numbers go through ToString, so their text follows the current
                // culture's format. The FieldType on each entry marks how that text is to be
                // written.
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.FechaTimbrado, gMaestraInfo.FechaTimbrado.ToString(), ModEnums.FieldType.DateTime));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Folio, gMaestraInfo.Folio, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Iva, gMaestraInfo.Iva.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Origen, gMaestraInfo.Origen, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.IdPDF, gMaestraInfo.IdPDF.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.RazonSocialEmisor, gMaestraInfo.RazonSocialEmisor, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.RazonSocialReceptor, gMaestraInfo.RazonSocialReceptor, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.RFCEmisor, gMaestraInfo.RFCEmisor, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.RFCReceptor, gMaestraInfo.RFCReceptor, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Serie, gMaestraInfo.Serie, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Subtotal, gMaestraInfo.Subtotal.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Total, gMaestraInfo.Total.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.XML, gMaestraInfo.XML, ModEnums.FieldType.Char));
                // ID is typed Text here, unlike the other numeric fields. It is also passed on its
                // own, cast to int, as the record key in the UpdateinBook call.
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.ID, gMaestraInfo.ID.ToString(), ModEnums.FieldType.Text));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.TipoComprobante, gMaestraInfo.TipoComprobante, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.AgrupacionId, gMaestraInfo.AgrupacionId.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Año, gMaestraInfo.Año.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Mes, gMaestraInfo.Mes, ModEnums.FieldType.Char));
                // Booleans are stored as the numbers 1 and 0. For example, a cancelled record
                // sends "1".
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Cancelado, gMaestraInfo.Cancelado ? "1" : "0", ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Moneda, gMaestraInfo.Moneda, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.TipoDeCambio, gMaestraInfo.TipoDeCambio.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Informacion, gMaestraInfo.Informacion, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.IsValid, gMaestraInfo.IsValid ? "1" : "0", ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.ClaveNomina, gMaestraInfo.ClaveNomina, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.TipoNomina, gMaestraInfo.TipoNomina, ModEnums.FieldType.Char));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.PeriodicidadPago, gMaestraInfo.PeriodicidadPago, ModEnums.FieldType.Char));
                
                // A date whose year is 1900 or earlier, such as an unset DateTime whose year is 1,
                // is left out of the list. The update then carries no value for that column.
                if (gMaestraInfo.FechaPago.Year > 1900) listCamposUpdate.Add(new CLS_FieldValues(FieldName.FechaPago, gMaestraInfo.FechaPago.ToString(), ModEnums.FieldType.DateTime));
                if (gMaestraInfo.FechaFacturacion.Year > 1900) listCamposUpdate.Add(new CLS_FieldValues(FieldName.FechaFacturacion, gMaestraInfo.FechaFacturacion.ToString(), ModEnums.FieldType.DateTime));

                listCamposUpdate.Add(new CLS_FieldValues(FieldName.CanceladoContabilizado, gMaestraInfo.CanceladoContabilizado?"1":"0", ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.Descuento, gMaestraInfo.Descuento.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.ISHPorcentaje, gMaestraInfo.ISHPorcentaje.ToString(), ModEnums.FieldType.Number));
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.ISHImporte, gMaestraInfo.ISHImporte.ToString(), ModEnums.FieldType.Number));
                // A null LugarExpedicion is sent as an empty string rather than null.
                listCamposUpdate.Add(new CLS_FieldValues(FieldName.LugarExpedicion, gMaestraInfo.LugarExpedicion == null ? string.Empty : gMaestraInfo.LugarExpedicion.ToString(), ModEnums.FieldType.Char));

                // The lookup shares this instance's connection. Its result is kept in
                // HeaderTableName, and a blank or whitespace name skips the write.
                CLS_MAESTRA dalMaestra = new CLS_MAESTRA { ConnectionString = this.ConnectionString };
                HeaderTableName = dalMaestra.GetHeaderTableName(BookName);
                if (!string.IsNullOrWhiteSpace(HeaderTableName))
                    return (Functions.UpdateinBook(this.BookName, listCamposUpdate, null, (int)gMaestraInfo.ID, this.ConnectionString));
            }
            return 0;
        }

        #endregion

        #region Resumen Anual
        public DataTable GetResumenAnual(Int32 Anio, string Origen)
        {
            Hashtable lstPRs = new Hashtable();
            if (string.IsNullOrEmpty(Origen))
                Origen = "'Clientes','Proveedores','Recibos de Nómina'";
            lstPRs.Add("@Anio", Anio);
            lstPRs.Add("@Origen", Origen);
            lstPRs.Add("@Iniciales", gUsuario.Iniciales);
            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ResumenAnual", lstPRs, CONFIG.SystemConnectionString, 900);
        }
        #endregion

        #region Resumen Anual Pagos
        /// <summary>
        /// Works like GetResumenAnual with one more parameter. FechaPago is passed as the raw
        /// string it was given.
        /// </summary>
        public DataTable GetResumenAnualPagos(Int32 Anio, string Origen, string FechaPago)
        {
            Hashtable lstPRs = new Hashtable();
            if (string.IsNullOrEmpty(Origen))
                Origen = "'Clientes','Proveedores','Recibos de Nómina'";
            lstPRs.Add("@Anio", Anio);
            lstPRs.Add("@Origen", Origen);
            lstPRs.Add("@Iniciales", gUsuario.Iniciales);
            lstPRs.Add("@FechaPago", FechaPago);
            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ResumenAnualPagos", lstPRs, CONFIG.SystemConnectionString, 900);
        }
        #endregion

        #region Resumen Anual Pagos
        /// <summary>
        /// Unlike GetResumenAnualPagos, Origen gets no default here. A null or empty value is
        /// passed to the procedure unchanged.
        /// </summary>
        public DataTable GetResumenAnualPagos2(Int32 Anio, string Origen, string FechaPago)
        {
            Hashtable lstPRs = new Hashtable();
            lstPRs.Add("@Anio", Anio);
            lstPRs.Add("@Origen", Origen);
            lstPRs.Add("@Iniciales", gUsuario.Iniciales);
            lstPRs.Add("@FechaPago", FechaPago);
            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ResumenAnualPagos2", lstPRs, CONFIG.SystemConnectionString, 900);
        }
        #endregion

        #region Resumen Mensuak
        public DataTable GetResumenMensual(Int32 Anio, Int32 Mes, bool MostrarCancelados, string Origen)
        {
            Hashtable lstPRs = new Hashtable();
            if (string.IsNullOrEmpty(Origen))
                Origen = "'Clientes','Proveedores','Recibos de Nómina'";
            lstPRs.Add("@Anio", Anio);
            lstPRs.Add("@Mes", Mes);
            lstPRs.Add("@Cancelados", MostrarCancelados ? 1 : 0);
            lstPRs.Add("@Origen", Origen);
            lstPRs.Add("@Iniciales", gUsuario.Iniciales);
            return SqlHelper.GetTableFromStoredProcedure("usp_RPT_AuditaNet_ResumenMensual", lstPRs, CONFIG.SystemConnectionString, 999);
        }
        #endregion

        #region Get Rango Fechas
        /// <summary>
        /// The query text comes from Resources and its markers are replaced with plain text, so no
        /// command parameters are involved.
        /// </summary>
        public override DataTable GetRangofechas(string FechaInicial, string FechaFinal, bool MostrarCancelados, string Origen)
        {
            // The default list is written with doubled quotes, and a given Origen has each single
            // quote doubled to match. For example, 'Clientes' becomes ''Clientes''. Doubled quotes
            // are how SQL writes a quote inside a string literal.
            if (string.IsNullOrEmpty(Origen)){ Origen = "''Clientes'',''Proveedores'',''Recibos de Nómina''"; } else { Origen = Origen.Replace("'", "''"); }
            // A null date becomes an empty string, and every single quote is removed from both
            // dates.
            FechaInicial = (FechaInicial ?? string.Empty).Replace("'", string.Empty);
            FechaFinal = (FechaFinal ?? string.Empty).Replace("'", string.Empty);
            string Mostrar = "";
            if (MostrarCancelados) { Mostrar = "1"; } else { Mostrar = "0"; }
            string query = Resources.usp_RPT_AUDITANET_RANGOFECHA;
            // Each Replace is case-sensitive and changes every occurrence of its marker. Order
            // matters: text inserted by an earlier step that contains a later marker would be
            // replaced as well.
            query = query.Replace("Fini", FechaInicial);
            query = query.Replace("Ffin", FechaFinal);
            query = query.Replace("cancel", Mostrar);
            query = query.Replace("tiporig", Origen);
            // Unlike the stored-procedure reports, this runs on the instance's ConnectionString,
            // with a timeout value of 1800.
            return SqlHelper.ExecuteDatatable(query.ToString(), this.ConnectionString, 1800); //la sentencia a ejecutar
        }
        #endregion

        #region Resumen Mensual Cancelados
        /// <summary>
        /// The procedure name is built from NombreReporte; for example, "Cancelados" gives
        /// "USP_RPT_Cancelados". Origen has no default here. No timeout value is passed, so the
        /// helper's own setting applies.
        /// </summary>
        public DataTable GetResumenMensualCancelados(Int32 Anio, Int32 Mes, string Origen, string NombreReporte)
        {
            Hashtable lstPRs = new Hashtable();
            lstPRs.Add("@Anio", Anio);
            lstPRs.Add("@Mes", Mes);
            lstPRs.Add("@Origen", Origen);
            lstPRs.Add("@Iniciales", gUsuario.Iniciales);
            return SqlHelper.GetTableFromStoredProcedure(string.Format("USP_RPT_{0}", NombreReporte),lstPRs, CONFIG.SystemConnectionString);
        }
        #endregion

        #endregion
    }
}
