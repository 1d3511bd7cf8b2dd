/*
 * Holds a certificate, its encrypted private key and the key password, and turns them into a
 * PKCS#12 bundle with BouncyCastle. Both this class and its nested PFX class can write their bytes
 * to temp files, read them back and delete them. The file names come from the RFC, inside a
 * per-project folder under the system temp path. Dispose deletes those files and clears every
 * field. Set the RFC before any disk call, because it is the only part of a file name that differs
 * between owners.
 */
using static LORVAVEX.PROCNASA.GLOBAL;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
	/// <summary>
	/// Objeto para operar la FIEL
	/// </summary>
	public class CLS_FIEL_Info : IDisposable
	{
		#region Enumerados	
		/// <summary>
		/// Tipo de Archivo
		/// </summary>
		public enum eFileType
		{
			/// <summary>
			/// These values serve only as file-name suffixes: an RFC of "abc" with CER gives
			/// "abcx94.tmp". Changing a value renames the file, and files saved under the old name
			/// are no longer read.
			/// </summary>
			CER = 94,
			KEY = 95,
			PFX = 96
		}
		#endregion Enumerados

		#region Variables Privadas
		/// <summary>
		/// Backing store for RFC. The setter trims and upper-cases the value, and turns null or
		/// whitespace into empty, so " abc " reads back as "ABC".
		/// </summary>
		private string m_RFC;
		#endregion Variables Privadas

		#region Propiedades Públicas
		/// <summary>
		/// CER data
		/// </summary>
		public byte[] DataCer { get; set; }

		/// <summary>
		/// KEY data
		/// </summary>
		public byte[] DataKey { get; set; }

		/// <summary>
		/// Password de la KEY
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// RFC del certificado
		/// </summary>
		public string RFC { get { return string.IsNullOrWhiteSpace(m_RFC) == true ? string.Empty : m_RFC.Trim().ToUpper(); } set { m_RFC = string.IsNullOrWhiteSpace(value) == true ? string.Empty : value.Trim().ToUpper(); } }

		/// <summary>
		/// CER File Path
		/// </summary>
		public string CerFilePath { get; private set; }

		/// <summary>
		/// KEY File Path
		/// </summary>
		public string KeyFilePath { get; private set; }

		#endregion Propiedades Públicas

		#region Métodos Privados
		/// <summary>
		/// Protected and static so that PFX can share it. It concatenates the system temp path,
		/// which ends in a separator, the "NASATMP" prefix and CONFIG.ProjectCode, and creates the
		/// folder if it does not exist.
		/// </summary>
		protected static String GetTempPath()
		{
			string sFilePath = string.Format("{0}NASATMP{1}", System.IO.Path.GetTempPath(), CONFIG.ProjectCode);
			if (System.IO.Directory.Exists(sFilePath) == false) System.IO.Directory.CreateDirectory(sFilePath);
			return sFilePath;
		}
		private string GetCerFilePath()
		{
			// The RFC is lower-cased, so the name does not depend on the case the caller used. An
			// empty RFC yields "x94.tmp" in the shared folder.
			return System.IO.Path.Combine(GetTempPath(), string.Format("{0}x{1}.tmp", RFC.Trim().ToLower(), (int)eFileType.CER));
		}
		private string GetKeyFilePath()
		{
			return System.IO.Path.Combine(GetTempPath(), string.Format("{0}x{1}.tmp", RFC.Trim().ToLower(), (int)eFileType.KEY));
		}
		#endregion Métodos Privados

		#region Métodos Públicos
		/// <summary>
		/// Almacena los certificados en HD y asigna así las propiedades CerFilePath y KeyFilePath
		/// </summary>
		/// <returns></returns>
		public void SaveToDisk()
		{
			// Declared outside the try so the catch can tell which file, if any, was begun and
			// must be removed.
			string sCerFilePath = string.Empty;
			string sKeyFilePath = string.Empty;
			try
			{
				sCerFilePath = GetCerFilePath();
				using (FileStream fs = new FileStream(sCerFilePath, FileMode.Create, FileAccess.Write))
				{
					fs.Write(DataCer, 0, DataCer.Length);
					fs.Flush();
					fs.Close();
				}
				FileInfo fic = new FileInfo(sCerFilePath);
				// Only sets the Temporary attribute. The file stays on disk until DeleteFromDisk
				// or Dispose removes it.
				fic.Attributes = FileAttributes.Temporary;
				//
				sKeyFilePath = GetKeyFilePath();
				using (FileStream fs = new FileStream(sKeyFilePath, FileMode.Create, FileAccess.Write))
				{
					fs.Write(DataKey, 0, DataKey.Length);
					fs.Flush();
					fs.Close();
				}
				FileInfo fik = new FileInfo(sKeyFilePath);
				fik.Attributes = FileAttributes.Temporary;
				//
				CerFilePath = sCerFilePath;
				KeyFilePath = sKeyFilePath;
				//
			}
			catch (Exception ex)
			{
				// Limpiar cer
				try
				{
					// Each delete sits in its own try, so a failure cleaning one file does not
					// stop the other. Afterwards the error is rethrown with a "SaveToDisk:" prefix
					// on its message.
					if (string.IsNullOrWhiteSpace(sCerFilePath) == false)
						System.IO.File.Delete(sCerFilePath);
					sCerFilePath = string.Empty;
				}
				catch
				{ }
				// Limpiar key
				try
				{
					if (string.IsNullOrWhiteSpace(sKeyFilePath) == false)
						System.IO.File.Delete(sKeyFilePath);
					sKeyFilePath = string.Empty;
				}
				catch
				{ }
				//
				CerFilePath = string.Empty;
				KeyFilePath = string.Empty;
				//
				throw new Exception(string.Format("SaveToDisk: {0}", ex.Message));
			}
		}
		/// <summary>
		/// Lee CER, KEY del HD
		/// </summary>
		/// <returns></returns>
		public bool ReadFromDisk()
		{
			try
			{
				// Reads from the same RFC-derived names that SaveToDisk wrote. A missing file
				// throws and lands in the catch.
				string sCerFilePath = GetCerFilePath();
				#region CER
				using (FileStream fs = new FileStream(sCerFilePath, FileMode.Open, FileAccess.Read))
				{
					int intFileSize = (int)fs.Length;
					byte[] vbytData = new byte[intFileSize];
					intFileSize = fs.Read(vbytData, 0, intFileSize);
					fs.Close();
					//
					DataCer = vbytData;
				};
				#endregion CER
				#region KEY
				string sKeyFilePath = GetKeyFilePath();
				using (FileStream fs = new FileStream(sKeyFilePath, FileMode.Open, FileAccess.Read))
				{
					int intFileSize = (int)fs.Length;
					byte[] vbytData = new byte[intFileSize];
					intFileSize = fs.Read(vbytData, 0, intFileSize);
					fs.Close();
					//
					DataKey = vbytData;
				};
				#endregion KEY
				// The paths are assigned only when both reads succeed. On any failure the byte
				// arrays are cleared and false is returned instead of an exception.
				CerFilePath = sCerFilePath;
				KeyFilePath = sKeyFilePath;
				return true;
			}
			catch (Exception ex)
			{
				DataCer = null;
				DataKey = null;
				return false;
			}
		}
		/// <summary>
		/// Any error from either delete is swallowed, so this can be called when nothing was saved.
		/// The path properties are cleared either way.
		/// </summary>
		public void DeleteFromDisk()
		{
			// Limpiar cer
			try
			{
				string sCerFilePath = GetCerFilePath();
				if (string.IsNullOrWhiteSpace(sCerFilePath) == false)
					System.IO.File.Delete(sCerFilePath);
			}
			catch
			{ }
			// Limpiar key
			try
			{
				string sKeyFilePath = GetKeyFilePath();
				if (string.IsNullOrWhiteSpace(sKeyFilePath) == false)
					System.IO.File.Delete(sKeyFilePath);
			}
			catch
			{ }
			CerFilePath = string.Empty;
			KeyFilePath = string.Empty;
		}
		/// <summary>
		/// Obtiene el certificado en base a la FIEL
		/// </summary>
		/// <returns></returns>
		public PFX GetPfx()
		{
			//
			try
			{
				// Returns null when an input is missing. Every later failure, such as a wrong
				// password, also reaches the catch and yields null.
				if (DataCer == null || DataCer.Length == 0 || DataKey == null || DataKey.Length == 0 || string.IsNullOrWhiteSpace(Password))
					return null;
				byte[] vPfxKey = null;
				X509Certificate2 x509 = new X509Certificate2(DataCer);
				// DataKey is decrypted as an encrypted private key using Password. The same
				// password then protects the PKCS#12 output and is copied into the returned PFX.
				AsymmetricKeyParameter akp = PrivateKeyFactory.DecryptKey(Password.ToCharArray(), new System.IO.MemoryStream(DataKey));
				// The .NET certificate is converted to BouncyCastle's certificate type because
				// Pkcs12Store takes BouncyCastle entries.
				Org.BouncyCastle.Asn1.X509.X509CertificateStructure x509certStruct = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(x509).CertificateStructure;
				Org.BouncyCastle.X509.X509Certificate x509cert = new Org.BouncyCastle.X509.X509Certificate(x509certStruct);
				var xce = new X509CertificateEntry(x509cert);
				Pkcs12Store pfx = new Pkcs12Store();
				pfx.SetKeyEntry("", new AsymmetricKeyEntry(akp), new[] { xce });
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					pfx.Save(ms, Password.ToCharArray(), new SecureRandom());
					//
					vPfxKey = ms.ToArray();
				}
				PFX vPFX = new PFX();
				// Re-encodes the saved bundle with definite-length encoding before it is returned.
				vPFX.DataPfx = Pkcs12Utilities.ConvertToDefiniteLength(vPfxKey, Password.ToCharArray());
				vPFX.Password = Password;
				vPFX.RFC = RFC;
				return vPFX;
			}
			catch
			{
				return null;
			}
		}
		#endregion Métodos Públicos

		/// <summary>
		/// Defines a datatype for the data needed for make an PFX
		/// </summary>
		public class PFX : IDisposable
		{
			#region Private Vars
			private string m_RFC;
			#endregion Private Vars

			#region Public Properties
			public byte[] DataPfx
			{
				get;
				set;
			}
			public string Password
			{
				get;
				set;
			}
			/// <summary>
			/// RFC del certificado
			/// </summary>
			public string RFC { get { return string.IsNullOrWhiteSpace(m_RFC) == true ? string.Empty : m_RFC.Trim().ToUpper(); } set { m_RFC = string.IsNullOrWhiteSpace(value) == true ? string.Empty : value.Trim().ToUpper(); } }

			/// <summary>
			/// PFX File Path
			/// </summary>
			public string PfxFilePath { get; private set; }
			#endregion Public Properties

			#region Private Methods
			private string GetPfxFilePath()
			{
				// Uses the outer class's folder with the PFX value as suffix, so the file sits
				// beside the CER and KEY files of the same RFC.
				return System.IO.Path.Combine(CLS_FIEL_Info.GetTempPath(), string.Format("{0}x{1}.tmp", RFC.Trim().ToLower(), (int)CLS_FIEL_Info.eFileType.PFX));
			}
			#endregion Private Methods

			/// <summary>
			/// Almacena el PFX en HD y asigna así la propiedad PfxFilePath
			/// </summary>
			/// <returns></returns>
			public void SaveToDisk()
			{
				string sPfxFilePath = string.Empty;
				try
				{
					sPfxFilePath = GetPfxFilePath();
					//
					using (FileStream fs = new FileStream(sPfxFilePath, FileMode.Create, FileAccess.Write))
					{
						fs.Write(DataPfx, 0, DataPfx.Length);
						fs.Flush();
						fs.Close();
					}
					FileInfo fi = new FileInfo(sPfxFilePath);
					fi.Attributes = FileAttributes.Temporary;
					//
					PfxFilePath = sPfxFilePath;
					//
				}
				catch (Exception ex)
				{
					// Limpiar pfx
					try
					{
						if (string.IsNullOrWhiteSpace(sPfxFilePath) == false)
							System.IO.File.Delete(sPfxFilePath);
					}
					catch
					{ }
					// As in the outer SaveToDisk, a failed write deletes the partial file, clears
					// PfxFilePath and rethrows with a prefix.
					PfxFilePath = string.Empty;
					//
					throw new Exception(string.Format("SaveToDisk: {0}", ex.Message));
				}
			}
			/// <summary>
			/// Lee PFX del HD
			/// </summary>
			/// <returns></returns>
			public bool ReadFromDisk()
			{
				try
				{
					string sPfxFilePath = GetPfxFilePath();
					#region CER
					using (FileStream fs = new FileStream(sPfxFilePath, FileMode.Open, FileAccess.Read))
					{
						int intFileSize = (int)fs.Length;
						byte[] vbytData = new byte[intFileSize];
						intFileSize = fs.Read(vbytData, 0, intFileSize);
						fs.Close();
						DataPfx = vbytData;
					};
					#endregion CER
					PfxFilePath = sPfxFilePath;
					return true;
				}
				catch (Exception ex)
				{
					DataPfx = null;
					return false;
				}
			}
			public void DeleteFromDisk()
			{
				// Limpiar pfx
				try
				{
					string sPfxFilePath = GetPfxFilePath();
					if (string.IsNullOrWhiteSpace(sPfxFilePath) == false)
						System.IO.File.Delete(sPfxFilePath);
				}
				catch
				{ }
				PfxFilePath = string.Empty;
			}
			#region IDisposable Support
			private bool disposedValue = false; // Para detectar llamadas redundantes

			protected virtual void Dispose(bool disposing)
			{
				if (!disposedValue)
				{
					// The file is deleted before RFC is cleared, because the file name is built
					// from RFC and could no longer be found afterwards.
					DeleteFromDisk();
					DataPfx = null;
					PfxFilePath = string.Empty;
					RFC = string.Empty;
					Password = string.Empty;
					disposedValue = true;
				}
			}

			// Este código se agrega para implementar correctamente el patrón descartable.
			public void Dispose()
			{
				// No cambiar este código. Coloque el código de limpieza en Dispose (bool que desecha).
				Dispose(true);
				GC.SuppressFinalize(this);
			}
			#endregion Dispose
		}

		#region IDisposable Support
		private bool disposedValue = false; // Para detectar llamadas redundantes

		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				// The delete runs first for the same reason: once RFC is cleared, the names no
				// longer point at the saved files. disposedValue makes repeat calls do nothing.
				DeleteFromDisk();
				DataCer = null;
				DataKey = null;
				CerFilePath = string.Empty;
				KeyFilePath = string.Empty;
				RFC = string.Empty;
				Password = string.Empty;
				disposedValue = true;
			}
		}

		// Este código se agrega para implementar correctamente el patrón descartable.
		public void Dispose()
		{
			// No cambiar este código. Coloque el código de limpieza en Dispose (bool que desecha).
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion IDisposable Support
	}
}
