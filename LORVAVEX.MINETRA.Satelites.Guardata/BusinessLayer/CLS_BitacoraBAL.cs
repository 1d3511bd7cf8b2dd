/*
 * Appends one row to the gBitacora book for each logged event. The row is built from the caller's
 * arguments plus the current time and the logged user's login, and is then passed to the shared
 * book insert.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>The event log (book Bitacora) of imports and changes made to receipts.</summary>
    public class CLS_BitacoraBAL
    {
        public const string m_BookName = "gBitacora";

        /// <summary>Writes one event of the logged user; returns the new entry's id, 0 when the book is not installed.</summary>
        public static int PushBitacora(string Evento, string FileName, string FullFileName, int IdgMaestra, string Message, string Origen, string XML)
        {
            var f = new CLS_BitacoraInfo.FieldNames();
            // Every value is passed as text tagged with its field type. IdgMaestra becomes its
            // decimal string, and the event time is DateTime.Now in the current culture's default
            // format.
            var fields = new List<CLS_FieldValues>
            {
                new CLS_FieldValues(f.Evento, Evento, ModEnums.FieldType.Char),
                new CLS_FieldValues(f.FechaDeEvento, DateTime.Now.ToString(), ModEnums.FieldType.DateTime),
                new CLS_FieldValues(f.FileName, FileName, ModEnums.FieldType.Char),
                new CLS_FieldValues(f.FullFileName, FullFileName, ModEnums.FieldType.Char),
                new CLS_FieldValues(f.IdgMaestra, IdgMaestra.ToString(), ModEnums.FieldType.Number),
                new CLS_FieldValues(f.Message, Message, ModEnums.FieldType.Char),
                new CLS_FieldValues(f.Origen, Origen, ModEnums.FieldType.Char),
                new CLS_FieldValues(f.Usuario, LORVAVEX.PROCNASA.GLOBAL.gUsuario?.Login, ModEnums.FieldType.Char),
                new CLS_FieldValues(f.XML, XML, ModEnums.FieldType.Char),
            };
            return Functions.InsertinBook(m_BookName, fields, null, LORVAVEX.PROCNASA.GLOBAL.CONFIG?.SystemConnectionString);
        }
    }
}
