/*
 * Holds one import log entry: the record and request it refers to, two event timestamps, the file
 * names, message, origin, user and the XML, with FieldNames giving the column of each property.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects
{
    /// <summary>An import log entry (book Bitacora).</summary>
    public class CLS_BitacoraInfo
    {
        public int Id { get; set; }
        /// <summary>
        /// IdgMaestra and SolicitudId are plain integers, so an entry with neither set holds 0 in
        /// both.
        /// </summary>
        public int IdgMaestra { get; set; }
        public int SolicitudId { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime, so an entry whose dates are not set holds
        /// DateTime.MinValue.
        /// </summary>
        public DateTime FechaDeEvento { get; set; }
        public DateTime FechaImportacion { get; set; }
        public string Evento { get; set; }
        public string FileName { get; set; }
        public string FullFileName { get; set; }
        public string Message { get; set; }
        public string Origen { get; set; }
        public string Usuario { get; set; }
        public string XML { get; set; }
        /// <summary>
        /// Each property maps to a column of the same name except Id, which maps to NUM_DOC; all
        /// names are virtual so a subclass can remap them.
        /// </summary>
        public class FieldNames
        {
            public virtual string Id { get { return "NUM_DOC"; } }
            public virtual string IdgMaestra { get { return "IdgMaestra"; } }
            public virtual string SolicitudId { get { return "SolicitudId"; } }
            public virtual string FechaDeEvento { get { return "FechaDeEvento"; } }
            public virtual string FechaImportacion { get { return "FechaImportacion"; } }
            public virtual string Evento { get { return "Evento"; } }
            public virtual string FileName { get { return "FileName"; } }
            public virtual string FullFileName { get { return "FullFileName"; } }
            public virtual string Message { get { return "Message"; } }
            public virtual string Origen { get { return "Origen"; } }
            public virtual string Usuario { get { return "Usuario"; } }
            public virtual string XML { get { return "XML"; } }
        }
    }
}
