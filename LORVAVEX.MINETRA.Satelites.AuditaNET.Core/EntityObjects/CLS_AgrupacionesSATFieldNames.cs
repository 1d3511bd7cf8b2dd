/*
 * Maps the grouping field names of the base FieldNames type onto the columns of the SAT table.
 * Each overridden property returns a constant from the nested DataBaseFieldName class, so any code
 * that reads names through the base type gets these columns instead. Every column except the key
 * carries a SAT suffix.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
	// Comentarios XML para CLS_AgrupacionesSATFieldNames
	public class CLS_AgrupacionesSATFieldNames : LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.CLS_AgrupacionesInfo.FieldNames
	{
		#region Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)

		/// <summary>
		/// The constants hold the literal column names. The Id key is "Num_Doc" with no suffix,
		/// while every other name appends SAT to the field name; for example, Nombre becomes
		/// "NombreSAT".
		/// </summary>
		public class DataBaseFieldName
		{
			#region Prepares for New Client
			// Implement For Each New Client:
			#region Indicadores Dao
			public const string Id = "Num_Doc"; // HIDDEN
			#endregion Indicadores Dao
			public const string Nombre = "NombreSAT";
			public const string Descripcion = "DescripcionSAT";
			public const string PrintFormaName = "PrintFormaNameSAT";
			public const string ParentId = "ParentIdSAT";
			public const string Origen = "OrigenSAT";
			public const string TipoComprobante = "TipoComprobanteSAT";
			public const string IsDefault = "IsDefaultSAT";
			#endregion Prepares for New Client
		}

		/// <summary>
		/// Override para implementar a nivel aplicación en caso de requerir cambiar nombres de campo.
		/// Para Interfases de usuario, ordenamientos, etc.
		/// </summary>
		public override string Descripcion { get { return DataBaseFieldName.Descripcion; } }
		/// <summary>
		/// Each override is a plain constant lookup, so renaming a column only needs the constant
		/// in DataBaseFieldName changed.
		/// </summary>
		public override string Id { get { return DataBaseFieldName.Id; } }
		public override string IsDefault { get { return DataBaseFieldName.IsDefault; } }
		public override string Nombre { get { return DataBaseFieldName.Nombre; } }
		public override string Origen { get { return DataBaseFieldName.Origen; } }
		public override string ParentId { get { return DataBaseFieldName.ParentId; } }
		public override string PrintFormaName { get { return DataBaseFieldName.PrintFormaName; } }
		public override string TipoComprobante { get { return DataBaseFieldName.TipoComprobante; } }
		#endregion Renombres Tabla (Para nombrar campos de tabla en lenguaje natural)
	}
}
