/*
 * Holds a stored certificate record: file paths, RFC, key password, a validity window and a notify
 * flag.
 */
using System;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
	public class CLS_FielTemporalInfo
	{
		#region Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)
		/// <summary>
		/// Each constant is the column name of a property and equals the property name, except Id,
		/// which maps to "Num_Doc".
		/// </summary>
		public class FieldNames
		{
			#region Prepares for New Client
			// Implement For Each New Client:
			#region Indicadores Dao
			public const string Id = "Num_Doc";
			#endregion Indicadores Dao
			public const string RutaCertificado = "RutaCertificado";
			public const string RutaKey = "RutaKey";
			public const string RFC = "RFC";
			public const string ClavePrivada = "ClavePrivada";
			public const string ValidoDe = "ValidoDe";
			public const string ValidoHasta = "ValidoHasta";
			public const string Notificar = "Notificar";
			#endregion Prepares for New Client
		}
		#endregion Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)

		public int Id { get; set; }
		public string RutaCertificado { get; set; }
		public string RutaKey { get; set; }
		public string ClavePrivada { get; set; }
		public string RFC { get; set; }
		public DateTime ValidoDe { get; set; }
		public DateTime ValidoHasta { get; set; }
		public bool Notificar { get; set; }
	}
}
