/*
 * Turns the payroll complement of a CFDI into SQL text for the receipt table, one INSERT per item,
 * each tied through ComprobanteIdSAT to the batch variable @IdComprobante. BuildNomina11String and
 * BuildNomina12String read the perceptions, deductions, overtime and disabilities of the two
 * payroll entity models into uniform six-field rows. BuildRecibos then formats those rows into one
 * string of statements. The returned text needs @IdComprobante to be declared and set in the batch
 * that runs it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using VeldeTix.EntityObjects;
using N11 = CFDLib.Entities;
using N12 = CFDLib.Entities.Complementos.Nomina12;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    public partial class CLS_gMaestraSAT_DAL
    {
        /// <summary>Settings read by Save2 before the fuel statement.</summary>
        CLS_GeneralConfig_Info generalConfig;

        /// <summary>The order-number addenda is saved only for MISATIX invoices; set by the caller.</summary>
        public bool IsMISATIX { get; set; }

        /// <summary>
        /// The rows of a payroll receipt (gRecibosSAT), one per perception (P), deduction (D), overtime (H)
        /// and disability (I), tied to the header @IdComprobante of the running batch.
        /// </summary>
        string BuildRecibos(string table, IEnumerable<string[]> rows)
        {
            // Row layout is [0] movement letter, [1] type, [2] key, [3] concept, [4] taxed amount,
            // [5] exempt amount. The text fields are quoted after Sql, while the amounts go in
            // unquoted and so must already be invariant numbers. ProcesadoSAT is set to 1 and each
            // statement ends with CRLF.
            return string.Concat(rows.Select(r => string.Format(
                "INSERT INTO {0} (ComprobanteIdSAT, TipoMovimientoSAT, TipoPercepcion_DeduccionSAT, ClaveSAT, ConceptoSAT, ImporteGravadoSAT, ImporteExentoSAT, ProcesadoSAT) " +
                "VALUES (@IdComprobante, '{1}', '{2}', '{3}', '{4}', {5}, {6}, 1);\r\n", table, r[0], Sql(r[1]), Sql(r[2]), Sql(r[3]), r[4], r[5])));
        }

        /// <summary>
        /// Null becomes empty and each single quote is doubled, so O'Neil becomes O''Neil inside
        /// the quoted literal.
        /// </summary>
        static string Sql(string v) { return (v ?? string.Empty).Replace("'", "''"); }
        /// <summary>
        /// The invariant culture keeps a decimal point, so 1234.50 is never written as 1234,50, and
        /// the unquoted SQL literal parses.
        /// </summary>
        static string Num(decimal v) { return v.ToString(CultureInfo.InvariantCulture); }

        string BuildNomina11String(CLS_gMaestraInfo MaestraInfo, string ComprobanteHeaderTableName, N11.NominaEntity Nomina, string gReciboSATTablename, object ComprobanteNomina)
        {
            var rows = new List<string[]>();
            // Missing lists count as empty, so a receipt without perceptions simply adds no P
            // rows.
            rows.AddRange((Nomina.PercepcionesEntity?.PersepcionEntity ?? new List<N11.PercepcionEntity>()).Select(p => new[] { "P", p.TipoPercepcion, p.Clave, p.Concepto, Num(p.ImporteGravado), Num(p.ImporteExento) }));
            rows.AddRange((Nomina.DeduccionesEntity?.DeduccionEntity ?? new List<N11.DeduccionEntity>()).Select(d => new[] { "D", d.TipoDeduccion, d.Clave, d.Concepto, Num(d.ImporteGravado), Num(d.ImporteExento) }));
            // Overtime and disability rows have no key and a fixed concept. They put the amount in
            // the taxed slot, with 0 exempt.
            rows.AddRange((Nomina.HorasExtraEntity ?? new List<N11.HoraExtraEntity>()).Select(h => new[] { "H", h.TipoHoras, "", "Horas extra", Num(h.ImportePagado), "0" }));
            rows.AddRange((Nomina.IncapacidadEntity ?? new List<N11.IncapacidadEntity>()).Select(i => new[] { "I", i.TipoIncapacidad.ToString(), "", "Incapacidad", Num(i.Descuento), "0" }));
            return BuildRecibos(gReciboSATTablename, rows);
        }

        string BuildNomina12String(CLS_gMaestraInfo MaestraInfo, string ComprobanteHeaderTableName, N12.NominaEntity Nomina, string gReciboSATTablename, object ComprobanteNomina)
        {
            var rows = new List<string[]>();
            var percepciones = Nomina.Percepciones?.Percepciones ?? new List<N12.PercepcionEntity>();
            rows.AddRange(percepciones.Select(p => new[] { "P", p.TipoPercepcion, p.Clave, p.Concepto, Num(p.ImporteGravado), Num(p.ImporteExento) }));
            // In this model a deduction has a single Importe, written as taxed with 0 exempt.
            rows.AddRange((Nomina.Deducciones?.Deducciones ?? new List<N12.DeduccionEntity>()).Select(d => new[] { "D", d.TipoDeduccion, d.Clave, d.Concepto, Num(d.Importe), "0" }));
            // Overtime sits under each perception here, so it is gathered from every perception
            // that has any.
            rows.AddRange(percepciones.Where(p => p.HorasExtra != null).SelectMany(p => p.HorasExtra).Select(h => new[] { "H", h.TipoHoras, "", "Horas extra", Num(h.ImportePagado), "0" }));
            rows.AddRange((Nomina.Incapacidades ?? new List<N12.IncapacidadEntity>()).Select(i => new[] { "I", i.TipoIncapacidad, "", "Incapacidad", Num(i.ImporteMonetario), "0" }));
            return BuildRecibos(gReciboSATTablename, rows);
        }
    }
}
