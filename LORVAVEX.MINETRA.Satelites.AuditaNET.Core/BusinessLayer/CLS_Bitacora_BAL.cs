/*
 * Writes log entries of SAT imports and user events to the BitacoraSAT book. Save copies an
 * entry's fields into column values and stores them through CLS_BookSql, while pushBitacoraSAT
 * fills an entry for the logged-in user at the current time and saves it.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer
{
    /// <summary>The log of imports and user events on the SAT CFDI (book BitacoraSAT).</summary>
    public class CLS_Bitacora_BAL
    {
        public const string BookName = "BitacoraSAT";
        static readonly CLS_BitacoraSATFieldNames F = new CLS_BitacoraSATFieldNames();
        /// <summary>
        /// Null or empty is passed on as null.
        /// </summary>
        public string ConnectionString { get; set; }

        public int Save(CLS_BitacoraInfo info)
        {
            // Dates left at DateTime.MinValue are passed as null instead of that value.
            var v = new Dictionary<string, object>
            {
                { F.IdgMaestra, info.IdgMaestra }, { F.SolicitudId, info.SolicitudId }, { F.Evento, info.Evento }, { F.FileName, info.FileName },
                { F.FullFileName, info.FullFileName }, { F.Message, info.Message }, { F.Origen, info.Origen }, { F.Usuario, info.Usuario }, { F.XML, info.XML },
                { F.FechaDeEvento, info.FechaDeEvento == DateTime.MinValue ? (object)null : info.FechaDeEvento },
                { F.FechaImportacion, info.FechaImportacion == DateTime.MinValue ? (object)null : info.FechaImportacion }
            };
            // The returned Id is written back to info, so saving the same object again passes that
            // Id.
            return info.Id = CLS_BookSql.Save(BookName, info.Id, v, string.IsNullOrEmpty(ConnectionString) ? null : ConnectionString);
        }

        /// <summary>Logs an event of the logged-in user now.</summary>
        public static int pushBitacoraSAT(string Evento, string FileName, string FullFileName, int IdgMaestra, string Message, string Origen, string XML)
        {
            // Both dates are set to the same current time; SolicitudId keeps its default because
            // it is not set here.
            return new CLS_Bitacora_BAL().Save(new CLS_BitacoraInfo
            {
                Evento = Evento, FileName = FileName, FullFileName = FullFileName, IdgMaestra = IdgMaestra, Message = Message, Origen = Origen, XML = XML,
                Usuario = PROCNASA.GLOBAL.gUsuario.Login, FechaDeEvento = DateTime.Now, FechaImportacion = DateTime.Now
            });
        }
    }
}
