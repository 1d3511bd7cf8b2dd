/*
 * Keeps the SAT web-service download requests, verifications, packages and daily CFDI counts, each
 * in its own book. Rows are read and written through CLS_BookSql, with {0} in the SQL standing for
 * the book's table. Verification and package saves first look up an existing row by request or
 * package id, so repeated saves update one row. CLS_SatCfdiDiario_BAL expands a date range into
 * one entry per day; CLS_AnalisisMetadatos and ActualizarPorSolicitud fill those entries and
 * upsert them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.SATWSProcess;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess;
using Estatus = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.SATWSProcess.CLS_SolicitudInfo.Estatus;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATWSProcess
{
    /// <summary>Download requests sent to the SAT, kept in the book SATWSSolicitud.</summary>
    public class CLS_Solicitud_BAL
    {
        public const string BookName = "SATWSSolicitud";

        public int Save(CLS_SolicitudInfo info)
        {
            // The status is stored both as its number and as its enum name, so the name column
            // always matches the number saved with it.
            info.DescEstatusAuditaNET = Enum.GetName(typeof(Estatus), info.EstatusAuditaNET);
            // The id returned by the save is also written back to info.Id, so the next Save of the
            // same object updates that row.
            return info.Id = CLS_BookSql.Save(BookName, info.Id, CLS_BookSql.ToFields(info, "ProjectId"));
        }

        public CLS_SolicitudInfo GetEntityObject(int Id) { return GetEntityObject(Id, null); }

        public CLS_SolicitudInfo GetEntityObject(int Id, string ConnectionString)
        {
            var dt = CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE NUM_DOC = @ID", ConnectionString, "ID", Id);
            // Only the first matching row is mapped; no match returns null.
            return dt.Rows.Count > 0 ? CLS_BookSql.FromRow<CLS_SolicitudInfo>(dt.Rows[0]) : null;
        }

        public List<CLS_SolicitudInfo> GetEntityObjectByEstatus(int[] Estatus)
        {
            // The numbers are joined into an IN list in NUM_DOC order; for [1, 2] the condition is
            // "EstatusAuditaNET IN (1,2)".
            var dt = CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE NUM_DOC > 0 AND EstatusAuditaNET IN (" +
                string.Join(",", Estatus.Select(e => Convert.ToInt32(e))) + ") ORDER BY NUM_DOC", null);
            return CLS_BookSql.FromTable<CLS_SolicitudInfo>(dt);
        }

        /// <summary>NUM_DOC of an earlier request with the same RFCs, dates and type, or 0.</summary>
        public int SolicitudExist(CLS_SolicitudInfo info)
        {
            // Null RFCs are compared as "" on both sides, so a request without issuer matches a
            // stored null or empty issuer. Rows whose status is 4, 5, 6 or 22 are never returned
            // as matches.
            var dt = CLS_BookSql.Select(BookName, "SELECT TOP 1 NUM_DOC FROM {0} WHERE NUM_DOC > 0 AND RFCSolicitante = @S AND ISNULL(RFCEmisor, '') = @E " +
                "AND ISNULL(RFCReceptor, '') = @R AND FechaInicial = @FI AND FechaFinal = @FF AND TipoSolicitud = @T AND EstatusAuditaNET NOT IN (4, 5, 6, 22)", null,
                "S", info.RFCSolicitante, "E", info.RFCEmisor ?? "", "R", info.RFCReceptor ?? "", "FI", info.FechaInicial, "FF", info.FechaFinal, "T", info.TipoSolicitud);
            return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0][0]) : 0;
        }

        /// <summary>Takes the request out of the monitor's priority queue.</summary>
        public void RemovePriority(int Id)
        {
            CLS_BookSql.Execute(BookName, "UPDATE {0} SET Prioridad = 0 WHERE NUM_DOC = @ID", null, "ID", Id);
        }

        /// <summary>The status as the central server names it: a request still in process is "Aceptada".</summary>
        public static string GetEstatusEquivalent(Estatus estatus)
        {
            // Every in-progress state maps to "Aceptada", including Terminada and the download and
            // import stages. Any other state returns its own enum name.
            switch (estatus)
            {
                case Estatus.Nueva: case Estatus.Aceptada: case Estatus.EnProceso: case Estatus.Terminada:
                case Estatus.Descargando: case Estatus.Descargada: case Estatus.Descargado: case Estatus.Extrayendo:
                case Estatus.Importando: case Estatus.Recuperando: case Estatus.EsperaDescarga: case Estatus.EsperaRecuperacion:
                    return "Aceptada";
                default:
                    return Enum.GetName(typeof(Estatus), estatus);
            }
        }
    }

    /// <summary>Verifications of requests, kept in the book SATWSVerificacion; packages are stored joined by "|".</summary>
    public class CLS_Verificacion_BAL
    {
        public const string BookName = "SATWSVerificacion";

        public int Save(CLS_VerificacionInfo info)
        {
            // Null Paquetes gives an empty string; packages A and B give "A|B".
            info.IdsPaquete = string.Join("|", (info.Paquetes ?? new List<CLS_PaqueteInfo>()).Select(p => p.IdPaquete));
            // Single quotes in the id are doubled so it stays inside the SQL literal. If a row for
            // the request already exists, its Id is reused, so each request keeps one verification
            // row.
            var old = GetEntityObjectByFilter(string.Format("{0}='{1}'", SATWSVerificacionBookFields.IdSolicitud, (info.IdSolicitud ?? "").Replace("'", "''")));
            return info.Id = CLS_BookSql.Save(BookName, old != null ? old.Id : info.Id, CLS_BookSql.ToFields(info));
        }

        /// <summary>Last verification that matches a SQL filter written by the caller, or null.</summary>
        public CLS_VerificacionInfo GetEntityObjectByFilter(string Filter)
        {
            // The filter is pasted into the WHERE clause as given, so callers must quote their own
            // values. The highest NUM_DOC wins, giving the latest match.
            var dt = CLS_BookSql.Select(BookName, "SELECT TOP 1 * FROM {0} WHERE NUM_DOC > 0 AND " + Filter + " ORDER BY NUM_DOC DESC", null);
            if (dt.Rows.Count == 0) return null;
            var info = CLS_BookSql.FromRow<CLS_VerificacionInfo>(dt.Rows[0]);
            // The packages rebuilt from the joined ids carry only IdPaquete; no other package
            // field survives the round trip.
            info.Paquetes = (info.IdsPaquete ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(p => new CLS_PaqueteInfo { IdPaquete = p }).ToList();
            return info;
        }
    }

    /// <summary>Downloaded packages, kept in the book SATWSDescarga.</summary>
    public class CLS_Descarga_BAL
    {
        public const string BookName = "SATWSDescarga";

        public int Save(CLS_DescargaInfo info)
        {
            // Same upsert rule as the verifications, but keyed by IdPaquete. The first matching
            // row's Id is reused.
            var old = GetEntityObjectByFilter(string.Format("IdPaquete='{0}'", (info.IdPaquete ?? "").Replace("'", "''")));
            return info.Id = CLS_BookSql.Save(BookName, old.Count > 0 ? old[0].Id : info.Id, CLS_BookSql.ToFields(info));
        }

        public List<CLS_DescargaInfo> GetEntityObjectByFilter(string Filter)
        {
            // Returns all matches in NUM_DOC order; the filter is inserted as given, as above.
            return CLS_BookSql.FromTable<CLS_DescargaInfo>(CLS_BookSql.Select(BookName, "SELECT * FROM {0} WHERE NUM_DOC > 0 AND " + Filter + " ORDER BY NUM_DOC", null));
        }
    }

    /// <summary>Daily CFDI counts (book SAT_CFDI_Diario) and the days a request covers.</summary>
    public class CLS_SatCfdiDiario_BAL
    {
        readonly CLS_SatCfdiDiario_DAL m_DAL = new CLS_SatCfdiDiario_DAL();

        public List<CLS_SatCfdiDiarioInfo> GetEntityObjectByRank(DateTime InitialDate, DateTime FinalDate) { return m_DAL.GetEntityObjectByRank(InitialDate, FinalDate); }
        public List<CLS_SatCfdiDiarioInfo> GetEntityObjectByRankStatus(DateTime InitialDate, DateTime FinalDate, int Tipo) { return m_DAL.GetEntityObjectByRankStatus(InitialDate, FinalDate, Tipo); }
        public List<CLS_SatCfdiDiarioInfo> GetEntityObjectByRankMultiEmpresa(DateTime InitialDate, DateTime FinalDate, string ConeccionSucursales) { return m_DAL.GetEntityObjectByRankMultiEmpresa(InitialDate, FinalDate, ConeccionSucursales); }

        /// <summary>One entry per calendar day from InitialDate to FinalDate, both included.</summary>
        public static List<CLS_SatCfdiDiarioInfo> GetDaysFromRank(DateTime InitialDate, DateTime FinalDate)
        {
            var days = new List<CLS_SatCfdiDiarioInfo>();
            // Times are ignored, so equal dates give one entry. A final date before the initial
            // one gives an empty list.
            for (var d = InitialDate.Date; d <= FinalDate.Date; d = d.AddDays(1)) days.Add(new CLS_SatCfdiDiarioInfo { Fecha = d });
            return days;
        }

        /// <summary>Marks every day of the request, for its type, as requested by it.</summary>
        public void ActualizarPorSolicitud(CLS_SolicitudInfo Solicitud)
        {
            // An empty RFCEmisor means the request was for received CFDI; this matches
            // CLS_AnalisisMetadatos, which fills RFCEmisor only for issued ones.
            var tipo = string.IsNullOrEmpty(Solicitud.RFCEmisor) ? CLS_SatCfdiDiarioInfo.Tipo.Recibidos : CLS_SatCfdiDiarioInfo.Tipo.Emitidos;
            foreach (var day in GetDaysFromRank(Solicitud.FechaInicial, Solicitud.FechaFinal))
            {
                day.TipoComprobante = tipo;
                day.Estatus = CLS_SatCfdiDiarioInfo.TEstatus.Solicitado;
                day.IdSolicitud = Solicitud.Id;
                // The existing day row for this date and type is looked up first. It is updated if
                // found, otherwise a new one is inserted, so re-requesting a range relinks its
                // days to the newest request.
                day.Id = m_DAL.GetIdCFDIDiario(day);
                if (day.Id > 0) m_DAL.UpdateBySolicitud(day); else m_DAL.InsertBySolicitud(day);
            }
        }
    }
}
