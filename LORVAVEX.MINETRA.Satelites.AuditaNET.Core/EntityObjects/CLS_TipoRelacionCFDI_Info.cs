using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
	// Comentarios XML para CLS_TipoRelacionCFDI_Info
	class CLS_TipoRelacionCFDI_Info : LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_TipoRelacionCFDI_Info.FieldNames
	{
		#region Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)

		/// <summary>
		/// The database column names behind the overridden properties. Id maps to NUM_DOC, not to a
		/// column named Id.
		/// </summary>
		public class DataBaseFieldNames
		{
			#region Prepares for New Client
			// Implement For Each New Client:
			#region Atributos del CFDI

			// Indicadores Dao
			public const string Id = "NUM_DOC"; // HIDDEN
			public const string Tipo = "Tipo"; // HIDDEN
			public const string UUIDMaestra = "UUIDMaestra"; // HIDDEN
			public const string IdOperacion = "IdOperacion";
			#endregion Atributos del CFDI
			#endregion Prepares for New Client
		}

		/// <summary>
		/// Override para implementar a nivel aplicación en caso de requerir cambiar nombres de campo.
		/// Para Interfases de usuario, ordenamientos, etc.
		/// </summary>
		public override string Id { get { return DataBaseFieldNames.Id; } }
		/// <summary>
		/// Every override returns the matching constant, so renaming a column needs only a change
		/// to the constant.
		/// </summary>
		public override string Tipo { get { return DataBaseFieldNames.Tipo; } }
		public override string UUIDMaestra { get { return DataBaseFieldNames.UUIDMaestra; } }
		public override string IdOperacion { get { return DataBaseFieldNames.IdOperacion; } }
		#endregion Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)
	}
}
