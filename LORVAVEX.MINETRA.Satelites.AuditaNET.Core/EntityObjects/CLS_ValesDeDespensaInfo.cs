/*
 * Models a header record and its detail lines. CLS_ValesDeDespensa_Info holds the header values
 * and a Detalles list of CLS_ValesDeDespensaDET_Info rows, and each row carries an identifier, a
 * date, personal identifiers and a double amount. Both classes pair their properties with a nested
 * FieldNames class of database column names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
	/// <summary>
	/// Comentarios XML para CLS_ValesDeDespensaDET_Info
	/// </summary>	
	public class CLS_ValesDeDespensaDET_Info
	{
		/// <summary>
		/// Comentarios XML para CLS_ValesDeDespensaDET_Info
		/// </summary>	
		public class FieldNames
		{
			// Indicadores Dao
			public const string Id = "Num_Doc"; // HIDDEN
			/// <summary>
			/// Detail columns are the property name plus SAT; for example, importe maps to
			/// "importeSAT". The key maps to "Num_Doc".
			/// </summary>
			public const string identificador = "identificadorSAT";
			public const string fecha = "fechaSAT";
			public const string rfc = "rfcSAT";
			public const string curp = "curpSAT";
			public const string nombre = "nombreSAT";
			public const string numSeguridadSocial = "numSeguridadSocialSAT";
			public const string importe = "importeSAT";
		}

		public int Id { get; set; }
		public string identificador { get; set; }
		public DateTime fecha { get; set; }
		public string rfc { get; set; }
		public string curp { get; set; }
		public string nombre { get; set; }
		public string numSeguridadSocial { get; set; }
		public double importe { get; set; }
	}

	/// <summary>
	/// Comentarios XML para CLS_ValesDeDespensa_Info
	/// </summary>	
	public class CLS_ValesDeDespensa_Info
	{
		/// <summary>
		/// Comentarios XML para CLS_ValesDeDespensa_Info
		/// </summary>	
		public class FieldNames
		{
			// Indicadores Dao
			public const string Id = "NUM_DOC"; // HIDDEN
			#region Cabecera de Vales de despensas
			/// <summary>
			/// Header columns follow the same SAT suffix, while the header key maps to "NUM_DOC" in
			/// upper case.
			/// </summary>
			public const string version = "versionSAT";
			public const string tipoOperacion = "tipoOperacionSAT";
			public const string registroPatronal = "registroPatronalSAT";
			public const string numeroDeCuenta = "numeroDeCuentaSAT";
			public const string total = "totalSAT";
			public const string UUID = "UUIDSAT";
			#endregion Cabecera de Vales de despensas
		}

		public int Id { get; set; }
		public double version { get; set; }
		public string tipoOperacion { get; set; }
		public string registroPatronal { get; set; }
		public string numeroDeCuenta { get; set; }
		public double total { get; set; }
		public string UUID { get; set; }
		/// <summary>
		/// Detalles has no initializer, so it is null on a new instance. Callers must assign a list
		/// before adding detail rows.
		/// </summary>
		public List<CLS_ValesDeDespensaDET_Info> Detalles { get; set; }
	}
}
