/*
 * Maps the log field names of the base FieldNames type onto the columns of the SAT log table. Each
 * override returns a constant from the nested DataBaseFieldName class, so callers that look up
 * names through the base type read and write these columns. Apart from the key, each column is the
 * property name plus a SAT suffix.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
	/// <summary>
	/// Comentarios XML para CLS_BitacoraSATFieldNames
	/// </summary>	
	public class CLS_BitacoraSATFieldNames : LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_BitacoraInfo.FieldNames
	{
		#region Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)
		/// <summary>
		/// Id maps to "Num_Doc" with no suffix. Usuario maps to "gUsuarioSAT", so its column is not
		/// simply the property name plus SAT as the others are.
		/// </summary>
		public class DataBaseFieldName
		{
			#region Prepares for New Client
			// Implement For Each New Client:
			#region Indicadores Dao
			public const string Id = "Num_Doc"; // HIDDEN
			#endregion Indicadores Dao
			public const string FechaImportacion = "FechaImportacionSAT";
			public const string FileName = "FileNameSAT";
			public const string FullFileName = "FullFileNameSAT";
			public const string XML = "XMLSAT";
			public const string Message = "MessageSAT";
			public const string IdgMaestra = "IdgMaestraSAT";
			public const string Origen = "OrigenSAT";
			public const string Usuario = "gUsuarioSAT";
			public const string Evento = "EventoSAT";
			public const string FechaDeEvento = "FechaDeEventoSAT";
			public const string SolicitudId = "SolicitudIdSAT";
			#endregion Prepares for New Client
		}

		/// <summary>
		/// Override para implementar a nivel aplicación en caso de requerir cambiar nombres de campo.
		/// Para Interfases de usuario, ordenamientos, etc.
		/// </summary>
		public override string Evento { get { return DataBaseFieldName.Evento; } }
		/// <summary>
		/// The overrides only return constants. A column rename goes into DataBaseFieldName, and
		/// every override picks it up with no other change.
		/// </summary>
		public override string FechaDeEvento { get { return DataBaseFieldName.FechaDeEvento; } }
		public override string FechaImportacion { get { return DataBaseFieldName.FechaImportacion; } }
		public override string FileName { get { return DataBaseFieldName.FileName; } }
		public override string FullFileName { get { return DataBaseFieldName.FullFileName; } }
		public override string Id { get { return DataBaseFieldName.Id; } }
		public override string IdgMaestra { get { return DataBaseFieldName.IdgMaestra; } }
		public override string Message { get { return DataBaseFieldName.Message; } }
		public override string Origen { get { return DataBaseFieldName.Origen; } }
		public override string Usuario { get { return DataBaseFieldName.Usuario; } }
		public override string XML { get { return DataBaseFieldName.XML; } }
		/// <summary>
		/// SolicitudId is overridden like the rest and maps to "SolicitudIdSAT".
		/// </summary>
		public override string SolicitudId { get { return DataBaseFieldName.SolicitudId; } }
		#endregion Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)
	}
}
