using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
	// Comentarios XML para CLS_UUIDRelacionadoCFDI_Info
	class CLS_UUIDRelacionadoCFDI_Info : LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_UUIDRelacionadoCFDI_Info.FieldNames
	{
		#region Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)

		/// <summary>
		/// Column names for related-UUID records. Id maps to NUM_DOC, like the other record types
		/// here.
		/// </summary>
		public class DataBaseFieldNames
		{
			#region Prepares for New Client
			// Implement For Each New Client:
			#region Atributos del CFDI

			// Indicadores Dao
			public const string Id = "NUM_DOC";
			public const string IdTipo = "IdTipo";
			public const string TipoRelacion = "TipoRelacion";
			public const string UUIDMaestra = "UUIDMaestra";
			public const string IdOperacion = "IdOperacion";
			public const string UUIDRelacionado = "UUIDRelacionado";
			#endregion Atributos del CFDI
			#endregion Prepares for New Client
		}

		/// <summary>
		/// Override para implementar a nivel aplicación en caso de requerir cambiar nombres de campo.
		/// Para Interfases de usuario, ordenamientos, etc.
		/// </summary>
		public override string Id { get { return DataBaseFieldNames.Id; } }
		/// <summary>
		/// Each override returns the constant of the same name, which keeps callers that go through
		/// the base type pointed at these columns.
		/// </summary>
		public override string IdTipo { get { return DataBaseFieldNames.IdTipo; } }
		public override string TipoRelacion { get { return DataBaseFieldNames.TipoRelacion; } }
		public override string UUIDMaestra { get { return DataBaseFieldNames.UUIDMaestra; } }
		public override string IdOperacion { get { return DataBaseFieldNames.IdOperacion; } }
		public override string UUIDRelacionado { get { return DataBaseFieldNames.UUIDRelacionado; } }
		#endregion Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)
	}
}
