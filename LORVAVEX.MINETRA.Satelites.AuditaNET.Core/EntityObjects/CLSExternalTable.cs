using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{

	/// <summary>
	/// Comentarios de XML para CLS_ExternalTable_Info
	/// </summary>
	[XmlType(AnonymousType = true)]
	[XmlRoot(Namespace = "", IsNullable = false)]
	[Serializable()]
	[DesignerCategory("code")]
	[DebuggerStepThrough()]
	[GeneratedCode("xsd", "4.8.3928.0")]
	public class CLS_ExternalTable_Info
	{
		#region Public Properties
		/// <remarks/>
		[XmlElement("ServerConfig", typeof(CLS_ExternalTable_InfoServerConfig), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<CLS_ExternalTable_InfoServerConfig> ServerConfig
		{
			get
			{
				return this.serverConfigField;
			}
			set
			{
				this.serverConfigField = value;
			}
		}
		/// <remarks/>
		[XmlElement("BindingFields", typeof(CLS_ExternalTable_InfoBindingFields), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<CLS_ExternalTable_InfoBindingFields> BindingFields
		{
			get
			{
				return this.bindingFieldsField;
			}
			set
			{
				this.bindingFieldsField = value;
			}
		}
		#endregion Public Properties

		#region Private Fields
		private List<CLS_ExternalTable_InfoServerConfig> serverConfigField = new List<CLS_ExternalTable_InfoServerConfig>();
		private List<CLS_ExternalTable_InfoBindingFields> bindingFieldsField = new List<CLS_ExternalTable_InfoBindingFields>();
		#endregion Private Fields

		#region De-Serialize
		private static System.Xml.Serialization.XmlSerializer sSerializer = null;
		private static System.Xml.Serialization.XmlSerializer Serializer
		{
			get
			{
				if (sSerializer == null)
				{
					sSerializer = new System.Xml.Serialization.XmlSerializer(typeof(CLS_ExternalTable_Info));
				}
				return sSerializer;
			}
		}
		public virtual string Serialize(System.Text.Encoding encoding)
		{
			System.IO.StreamReader streamReader = null;
			System.IO.MemoryStream memoryStream = null;
			try
			{
				memoryStream = new System.IO.MemoryStream();
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = encoding;
				System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(memoryStream, settings);
				Serializer.Serialize(xmlWriter, this);
				memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
				streamReader = new System.IO.StreamReader(memoryStream, encoding);
				return streamReader.ReadToEnd();
			}
			finally
			{
				if (System.Object.ReferenceEquals(streamReader, null) == false) { streamReader.Dispose(); }
				if (System.Object.ReferenceEquals(memoryStream, null) == false) { memoryStream.Dispose(); }
			}
		}
		public static bool Deserialize(string xml, ref CLS_ExternalTable_Info obj, ref System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = Deserialize(xml);
				return true;
			}
			catch (System.Exception ex)
			{
				exception = ex;
				return false;
			}
		}
		public static bool Deserialize(string xml, ref CLS_ExternalTable_Info obj)
		{
			System.Exception exception = null;
			return Deserialize(xml, ref obj, ref exception);
		}
		public static CLS_ExternalTable_Info Deserialize(string xml)
		{
			System.IO.StringReader stringReader = null;
			try
			{
				stringReader = new System.IO.StringReader(xml);
				return (CLS_ExternalTable_Info)(Serializer.Deserialize(XmlReader.Create(stringReader)));
			}
			finally
			{
				if (System.Object.ReferenceEquals(stringReader, null) == false) { stringReader.Dispose(); }
			}
		}
		#endregion De-Serialize

		/// <summary>
		/// Serializa a un String con codificación UTF8
		/// </summary>
		/// <returns></returns>
		public virtual string Serialize()
		{
			return Serialize(System.Text.Encoding.UTF8);
		}

		/// <summary>
		/// Salva a un archivo indicando la codificación
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <param name="encoding">Codificación</param>
		/// <param name="exception">Excepción en caso de error</param>
		/// <returns>True si se guardo correctamente</returns>
		public virtual bool SaveToFile(string fileName, System.Text.Encoding encoding, ref System.Exception exception)
		{
			exception = null;
			try
			{
				SaveToFile(fileName, encoding);
				return true;
			}
			catch (System.Exception ex)
			{
				exception = ex;
				return false;
			}
		}
		/// <summary>
		/// Salva a un archivo codificación UTF8
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <param name="exception">Excepción en caso de error</param>
		/// <returns>True si se guardo correctamente</returns>
		public virtual bool SaveToFile(string fileName, ref System.Exception exception)
		{
			return SaveToFile(fileName, System.Text.Encoding.UTF8, ref exception);
		}
		/// <summary>
		/// Salva a un archivo codificación UTF8
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		public virtual void SaveToFile(string fileName)
		{
			SaveToFile(fileName, System.Text.Encoding.UTF8);
		}
		/// <summary>
		/// Salva a un archivo indicando la codificación
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <param name="encoding">Codificación</param>
		public virtual void SaveToFile(string fileName, System.Text.Encoding encoding)
		{
			System.IO.StreamWriter streamWriter = null;
			try
			{
				if (ServerConfig != null)
				{
					foreach (CLS_ExternalTable_InfoServerConfig sc in ServerConfig)
					{
						if (sc != null)
						{
							sc.Server = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(sc.Server);
							sc.UserName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(sc.UserName);
							sc.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(sc.Password);
							sc.DataBaseName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(sc.DataBaseName);
							sc.TableName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Encrypt(sc.TableName);
						}
					}
				}
				try
				{
					string xml = Serialize(encoding);
					streamWriter = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.UTF8);
					streamWriter.WriteLine(xml);
					streamWriter.Close();
				}
				finally
				{
					if (ServerConfig != null)
					{
						foreach (CLS_ExternalTable_InfoServerConfig sc in ServerConfig)
						{
							if (sc != null)
							{
								sc.Server = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.Server);
								sc.UserName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.UserName);
								sc.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.Password);
								sc.DataBaseName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.DataBaseName);
								sc.TableName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.TableName);
							}
						}
					}
				}
			}
			finally
			{
				if (System.Object.ReferenceEquals(streamWriter, null) == false) { streamWriter.Dispose(); }
			}
		}
		/// <summary>
		/// Carga un objeto desde un xml
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <param name="encoding">Codificación</param>
		/// <param name="obj">Objeto</param>
		/// <param name="exception">Excepción</param>
		/// <returns>True si se guardo correctamente</returns>
		public static bool LoadFromFile(string fileName, System.Text.Encoding encoding, ref CLS_ExternalTable_Info obj, ref System.Exception exception)
		{
			exception = null;
			obj = null;
			try
			{
				obj = LoadFromFile(fileName, encoding);
				return true;
			}
			catch (System.Exception ex)
			{
				exception = ex;
				return false;
			}
		}
		/// <summary>
		/// Carga un objeto desde un xml con codificación UTF8
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <param name="obj">Objeto</param>
		/// <param name="exception">Excepción</param>
		/// <returns>True si se guardo correctamente</returns>
		public static bool LoadFromFile(string fileName, ref CLS_ExternalTable_Info obj, ref System.Exception exception)
		{
			return LoadFromFile(fileName, System.Text.Encoding.UTF8, ref obj, ref exception);
		}
		/// <summary>
		/// Carga un objeto desde un xml con codificación UTF8
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <param name="obj">Objeto</param>
		/// <returns>True si se guardo correctamente</returns>
		public static bool LoadFromFile(string fileName, ref CLS_ExternalTable_Info obj)
		{
			System.Exception exception = null;
			return LoadFromFile(fileName, ref obj, ref exception);
		}
		/// <summary>
		/// Carga un objeto desde un archivo XML con codificación UTF8
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <returns>Si no se pude cargar regresa NULL</returns>
		public static CLS_ExternalTable_Info LoadFromFile(string fileName)
		{
			return LoadFromFile(fileName, System.Text.Encoding.UTF8);
		}
		/// <summary>
		/// Carga un objeto desde un archivo XML con codificación UTF8, in caso de no existir se crea uno y se guarda     
		/// </summary> 
		/// <param name="fileName">Nombre del archivo</param> 
		/// <returns>Si no se pude cargar regresa NULL</returns> 
		public CLS_ExternalTable_Info LoadOrSaveFromFile(string fileName)
		{
			if (!System.IO.File.Exists(fileName)) SaveToFile(fileName);
			return LoadFromFile(fileName, System.Text.Encoding.UTF8);
		}
		/// <summary>
		/// Carga un objeto desde un archivo XML con indicando Codificación
		/// </summary>
		/// <param name="fileName">Nombre del archivo</param>
		/// <param name="encoding">Codificación</param>
		/// <returns>Si no se pude cargar regresa NULL</returns>
		public static CLS_ExternalTable_Info LoadFromFile(string fileName, System.Text.Encoding encoding)
		{
			System.IO.FileStream fileStream = null;
			System.IO.StreamReader dataStream = null;
			string xml = string.Empty;
			try
			{
				fileStream = new System.IO.FileStream(fileName, FileMode.Open, FileAccess.Read);
				dataStream = new System.IO.StreamReader(fileStream, encoding);
				xml = dataStream.ReadToEnd();
				dataStream.Close();
				fileStream.Close();
				CLS_ExternalTable_Info obj = Deserialize(xml);
				if (obj != null && obj.ServerConfig != null)
				{
					foreach (CLS_ExternalTable_InfoServerConfig sc in obj.serverConfigField)
					{
						if (sc != null)
						{
							sc.Server = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.Server);
							sc.UserName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.UserName);
							sc.Password = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.Password);
							sc.DataBaseName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.DataBaseName);
							sc.TableName = LORVAVEX.PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(sc.TableName);
						}
					}
				}
				return obj;

			}
			finally
			{
				if (System.Object.ReferenceEquals(fileStream, null) == false) { fileStream.Dispose(); }
				if (System.Object.ReferenceEquals(dataStream, null) == false) { dataStream.Dispose(); }
			}
		}
	}

	/// <summary>
	/// Comentarios de XML para CLS_ExternalTable_InfoBindingFields
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class CLS_ExternalTable_InfoBindingFields
	{
		#region Private Fields
		private int configIdField;
		private string configKeyField;
		private List<CLS_ExternalTable_InfoBindingFieldsField> fieldField = new List<CLS_ExternalTable_InfoBindingFieldsField>();
		#endregion Private Fields

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public int ConfigId
		{
			get
			{
				return this.configIdField;
			}
			set
			{
				this.configIdField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public string ConfigKey
		{
			get
			{
				return this.configKeyField;
			}
			set
			{
				this.configKeyField = value;
			}
		}

		/// <remarks/>
		[System.Xml.Serialization.XmlElementAttribute("Field", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
		public List<CLS_ExternalTable_InfoBindingFieldsField> Field
		{
			get
			{
				return this.fieldField;
			}
			set
			{
				this.fieldField = value;
			}
		}
	}

	/// <summary>
	/// Comentarios XML para CLS_ExtrenalTablePagosDB_Info
	/// </summary>	
	public class CLS_ExtrenalTablePagosDB_Info
	{
		public class FieldName
		{
			#region Public Constants
			public const string id = "id";
			public const string Version = "Version";
			public const string RFCEmisor = "RFCEmisor";
			public const string Origencomprobante = "Origencomprobante";
			public const string tipoComprobante = "tipoComprobante";
			public const string IdDocumentoPago = "IdDocumentoPago";
			public const string SeriePago = "SeriePago";
			public const string FolioPago = "FolioPago";
			public const string UUIDPago = "UUIDPago";
			public const string ClaveProveedor = "ClaveProveedor";
			public const string RFCProveedor = "RFCProveedor";
			public const string RazonSocialProveesdor = "RazonSocialProveesdor";
			public const string FechaPago = "FechaPago";
			public const string Moneda = "Moneda";
			public const string TipoCambio = "TipoCambio";
			public const string MontoPago = "MontoPago";
			public const string FechaRegistro = "FechaRegistro";

			public const string SerieFactura = "SerieFactura";
			public const string FolioFactura = "FolioFactura";
			public const string UUIDFacturacion = "UUIDFacturacion";
			public const string FechaFacturacion = "FechaFacturacion";
			public const string MonedaDR = "MonedaDR";
			public const string TipoCambioDR = "TipoCambioDR";
			public const string Parcialidad = "Parcialidad";
			public const string ImporteFactura = "ImporteFactura";
			public const string ImportePagado = "ImportePagado";
			public const string SaldoFactura = "SaldoFactura";

			public const string Departamento = "Departamento";
			public const string ReferenciaERP = "ReferenciaERP";
			public const string MetodoPago = "MetodoPago";
			public const string Observaciones = "Observaciones";
			public const string Procesado = "Procesado";
			#endregion Public Constants
		}
		#region Public Propeties
		public string id
		{
			get;
			set;
		}
		public string Version
		{
			get;
			set;
		}
		public string RFCEmisor
		{
			get;
			set;
		}
		public string Origencomprobante
		{
			get;
			set;
		}
		public string tipoComprobante
		{
			get;
			set;
		}
		public string IdDocumentoPago
		{
			get;
			set;
		}
		public string SeriePago
		{
			get;
			set;
		}
		public string FolioPago
		{
			get;
			set;
		}
		public string UUIDPago
		{
			get;
			set;
		}
		public string ClaveProveedor
		{
			get;
			set;
		}
		public string RFCProveedor
		{
			get;
			set;
		}
		public string RazonSocialProveesdor
		{
			get;
			set;
		}
		public string FechaPago
		{
			get;
			set;
		}
		public string Moneda
		{
			get;
			set;
		}
		public string TipoCambio
		{
			get;
			set;
		}
		public string MontoPago
		{
			get;
			set;
		}
		public string FechaRegistro
		{
			get;
			set;
		}

		public string SerieFactura
		{
			get;
			set;
		}
		public string FolioFactura
		{
			get;
			set;
		}
		public string UUIDFacturacion
		{
			get;
			set;
		}
		public string FechaFacturacion
		{
			get;
			set;
		}
		public string MonedaDR
		{
			get;
			set;
		}
		public string TipoCambioDR
		{
			get;
			set;
		}
		public string Parcialidad
		{
			get;
			set;
		}
		public string ImporteFactura
		{
			get;
			set;
		}
		public string ImportePagado
		{
			get;
			set;
		}
		public string SaldoFactura
		{
			get;
			set;
		}

		public string Departamento
		{
			get;
			set;
		}
		public string ReferenciaERP
		{
			get;
			set;
		}
		public string MetodoPago
		{
			get;
			set;
		}
		public string Observaciones
		{
			get;
			set;
		}
		public string Procesado
		{
			get;
			set;
		}
		#endregion Public Propeties
	}
}
