/*
 * Reads, saves and lists electronic-signature records in the Aud_FielTemporal book, and validates
 * a .key/.cer/password set into a certificate object. GetFIEL and GetData run SQL text through
 * SqlHelper against the global system connection string. Insert and Update build a field list,
 * check that the book has a header table using the instance ConnectionString, and only then write
 * through the eBOOK library. ProcessCertificatePrivateFile calls the cryptography component and
 * turns its numeric State into either a filled result or an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LORVAVEX.PROCNASA.DataAccess;
using LORVAVEX.PROCNASA.BusinessLayer;
using DATALIB = LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using COMMONDATA = LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using STRUCT = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using System.Data;
using System.Data.SqlClient;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    /// <summary>
    /// Each public method stands alone; the only state kept between calls is ConnectionString and
    /// the TableName last looked up by Insert or Update.
    /// </summary>
    public class CLS_FielTemporal_DAL
    {
        #region FiledsTemporal Book defintion
        /// <summary>
        /// REPLICAR LOS VALORES DE LA BD
        /// </summary>
        public const string BookName = "Aud_FielTemporal";

        #endregion
        /// <summary>
        /// Used by Insert and Update (and the table-name lookup they do); GetFIEL and GetData read
        /// the global SystemConnectionString instead, so setting this property does not redirect
        /// them.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Overwritten on every Insert or Update call; it is only tested for emptiness to decide
        /// whether the write goes ahead.
        /// </summary>
        private string TableName = String.Empty;

        #region Boost
        /// <summary>
        /// Copies the global connection string only when it is non-empty; otherwise
        /// ConnectionString stays null until a caller sets it.
        /// </summary>
        public CLS_FielTemporal_DAL()
        {
            if (String.IsNullOrEmpty(PROCNASA.GLOBAL.CONFIG.SystemConnectionString) == false)
            {
                this.ConnectionString = PROCNASA.GLOBAL.CONFIG.SystemConnectionString;
            }
        }

        #endregion
        #region select
        public STRUCT.CLS_FielTemporalInfo GetFIEL()
        {
            // Placeholder {1} takes the book name and {0} takes Num_Doc, so this selects the
            // single row with the highest positive Num_Doc, that is, the newest stored record.
            string query = string.Format("select top 1 * from {1} where {0} > 0 order by {0} desc;", "Num_Doc", BookName);

            DataTable dataTable = SqlHelper.ExecuteDatatable(query, PROCNASA.GLOBAL.CONFIG.SystemConnectionString);

            // Both a null table and an empty table end in a null return rather than an exception.
            if (dataTable != null)
                if (dataTable.Rows.Count > 0)
                    return this.GetFIELInfo(dataTable.Rows[0]);

            return null;

        }

        /// <summary>
        /// Maps one row to the entity. Any of the read columns missing from the row makes the
        /// indexer throw.
        /// </summary>
        private STRUCT.CLS_FielTemporalInfo GetFIELInfo(DataRow row)
        {
            // A null row throws ArgumentNullException, whose single argument is the parameter
            // name, so this Spanish text ends up as ParamName.
            if (row != null)
            {
                STRUCT.CLS_FielTemporalInfo FielInfo = new STRUCT.CLS_FielTemporalInfo();

                // Num_Doc, the record number in the book, becomes Id, which Update later passes as
                // the key of the row to change.
                FielInfo.Id = Convert.ToInt32(row["Num_Doc"]);
                FielInfo.RutaCertificado = row["RutaCertificado"].ToString();
                FielInfo.RutaKey = row["RutaKey"].ToString();
                FielInfo.ClavePrivada = row["ClavePrivada"].ToString();
                FielInfo.RFC = row["RFC"].ToString();
                // A database NULL turns into an empty string through ToString, so a missing date
                // leaves ValidoDe at its default instead of failing in Convert.ToDateTime.
                if (!string.IsNullOrEmpty(row["ValidoDe"].ToString()))
                    FielInfo.ValidoDe = Convert.ToDateTime(row["ValidoDe"].ToString());
                if (!string.IsNullOrEmpty(row["ValidoHasta"].ToString()))
                    FielInfo.ValidoHasta = Convert.ToDateTime(row["ValidoHasta"].ToString());


                return FielInfo;
            }
            else
                throw new ArgumentNullException("El Valor del registro especificado está vacio.");

        }
        #endregion
        #region insert
        public int Insert(STRUCT.CLS_FielTemporalInfo FielInfo)
        {

            try
            {
                if (FielInfo != null)
                {
                    // The order and types here match Update. ClavePrivada is declared as Text
                    // rather than String, and both validity dates are sent as their ToString form,
                    // to be typed as DateTime by the library.
                    List<COMMONDATA.CLS_FieldValues> rowValues = new List<COMMONDATA.CLS_FieldValues>();
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("RutaCertificado", FielInfo.RutaCertificado, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.String));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("RutaKey", FielInfo.RutaKey, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.String));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("RFC", FielInfo.RFC, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.String));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("ClavePrivada", FielInfo.ClavePrivada, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Text));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("ValidoDe", FielInfo.ValidoDe.ToString(), CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.DateTime));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("ValidoHasta", FielInfo.ValidoHasta.ToString(), CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.DateTime));


                    // Looks up the physical header table for the book name with this instance's
                    // connection string. An empty answer means the book is not configured, and the
                    // method falls through to return 0.
                    CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA eBookSystemFunctions = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                    eBookSystemFunctions.ConnectionString = ConnectionString;
                    TableName = eBookSystemFunctions.GetHeaderTableName(BookName);

                    if (!String.IsNullOrEmpty(TableName))
                        return DATALIB.Functions.InsertinBook(BookName, rowValues, null, ConnectionString);

                }
            }
            catch (Exception ex)
            {
                // Rethrowing as a new plain Exception keeps only the message, so callers lose the
                // original exception type and stack trace.
                throw new Exception(ex.Message);
            }

            // Reached when FielInfo is null or the header table name is empty; 0 is the signal
            // that nothing was written.
            return 0;
        }
        #endregion
        #region update
        /// <summary>
        /// Same flow as Insert, except that the write goes to the existing record whose number is
        /// FielInfo.Id.
        /// </summary>
        public int Update(STRUCT.CLS_FielTemporalInfo FielInfo)
        {
            try
            {
                if (FielInfo != null)
                {
                    List<COMMONDATA.CLS_FieldValues> rowValues = new List<COMMONDATA.CLS_FieldValues>();
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("RutaCertificado", FielInfo.RutaCertificado, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.String));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("RutaKey", FielInfo.RutaKey, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.String));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("RFC", FielInfo.RFC, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.String));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("ClavePrivada", FielInfo.ClavePrivada, CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.Text));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("ValidoDe", FielInfo.ValidoDe.ToString(), CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.DateTime));
                    rowValues.Add(new COMMONDATA.CLS_FieldValues("ValidoHasta", FielInfo.ValidoHasta.ToString(), CoreFoundation.eBOOK.DataLayer.ModEnums.FieldType.DateTime));


                    CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA eBookSystemFunctions = new CoreFoundation.eBOOK.DataLayer.CLS_MAESTRA();
                    eBookSystemFunctions.ConnectionString = ConnectionString;
                    TableName = eBookSystemFunctions.GetHeaderTableName(BookName);

                    if (!String.IsNullOrEmpty(TableName))
                        return DATALIB.Functions.UpdateinBook(BookName, rowValues, null, FielInfo.Id, ConnectionString);

                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return 0;
        }
        #endregion
        #region getdata
        public DataTable GetData()
        {
            try
            {
                // Returns the listing columns for every row with a positive Num_Doc, newest first.
                // An empty result comes back as an empty table and is not turned into an
                // exception.
                string query = string.Format("select FHA_ALTA, RFC,VALIDODE,VALIDOHASTA,NOTIFICAR from {1} where {0} > 0 order by {0} desc;", "Num_Doc", BookName);

                DataTable dataTable = SqlHelper.ExecuteDatatable(query, PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
                return dataTable;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        #endregion
        #region GetCertificateData
        /// <summary>
        /// Procesa archivo .Key y .Cer para extraer y cifrar archivo llave privada
        /// </summary>
        /// <param name="CertificadoInfo">CertificadoInfo</param>
        /// <returns>CertificadoInfo</returns>
        public Guardata.Core.EntityObjects.CLS_CertificadoInfo ProcessCertificatePrivateFile(Guardata.Core.EntityObjects.CLS_CertificadoInfo CertificadoInfo)
        {
            try
            {
                // The three inputs are checked only for blank text after trimming; the component
                // is then asked to extract and encrypt the private key against today's date as the
                // control date.
                Cryptography.Components.FirebirdCryptography cryptography = new Cryptography.Components.FirebirdCryptography();
                Cryptography.Entities.CertificateInfo certificateInfo = new Cryptography.Entities.CertificateInfo();
                Guardata.Core.EntityObjects.CLS_CertificadoInfo keyPemPasswordInfo = new Guardata.Core.EntityObjects.CLS_CertificadoInfo();
                string keyFile, pemFile, password;
                // DateTime.Today has no time part, so the control date is midnight of the current
                // local day.
                DateTime? controlDate = DateTime.Today;
                keyFile = CertificadoInfo.KeyFile;
                pemFile = CertificadoInfo.CetificateFile;
                password = CertificadoInfo.Password;
                if (CertificadoInfo.KeyFile.Trim() == string.Empty)
                {
                    throw new Exception("Debe especificar archivo de llave publica (.key)");
                }

                if (CertificadoInfo.CetificateFile.Trim() == string.Empty)
                {
                    throw new Exception("Debe especificar archivo de certificado (.cer)");
                }

                if (CertificadoInfo.Password.Trim() == string.Empty)
                {
                    throw new Exception("Debe especificar contraseña del archivo");
                }
                certificateInfo = cryptography.ExtractAndEncryptPrivateKeyEx(keyFile, password, pemFile, controlDate);

                if (certificateInfo != null)
                {
                    // State 0 is the success case and is the only one that copies the component's
                    // output into the result.
                    if (certificateInfo.State == 0)
                    {
                        keyPemPasswordInfo.SerialNumber = certificateInfo.SerialNumber;
                        keyPemPasswordInfo.ValidFrom = certificateInfo.ValidFrom;
                        keyPemPasswordInfo.ValidTo = certificateInfo.ValidTo;
                        keyPemPasswordInfo.Data = certificateInfo.Data;
                        keyPemPasswordInfo.Active = certificateInfo.Active;
                        keyPemPasswordInfo.ResultKeyFile = certificateInfo.ResultKeyFile;
                        keyPemPasswordInfo.PfxFile = certificateInfo.PfxFile;
                        // The PFX password is the same password the caller supplied for the .key
                        // file.
                        keyPemPasswordInfo.PfxPassword = password;
                        keyPemPasswordInfo.KeyFile = CertificadoInfo.KeyFile;
                        keyPemPasswordInfo.CetificateFile = CertificadoInfo.CetificateFile;
                        keyPemPasswordInfo.Password = CertificadoInfo.Password;
                        // Both original files are read again from disk by their trimmed paths, so
                        // the result carries their raw bytes as well as the paths.
                        keyPemPasswordInfo.CetificateFileBytes = CLS_FileAccess.GetFileAsByteArray(CertificadoInfo.CetificateFile.Trim());
                        keyPemPasswordInfo.KeyFileBytes = CLS_FileAccess.GetFileAsByteArray(CertificadoInfo.KeyFile.Trim());
                        keyPemPasswordInfo.PrivateKeyLength = certificateInfo.PrivateKeyLength;
                    }
                }

                // States 1 through 8 each throw with their own message; any other non-zero state
                // returns the new result object with none of its fields filled in.
                switch (certificateInfo.State)
                {
                    case 1:
                        throw new Exception("Contraseña incorrecta");

                    case 2:
                        throw new Exception("Problema al generar archivo codigo TXT");

                    case 3:
                        throw new Exception("Problema al acceder archivo codigo TXT");

                    case 4:
                        throw new Exception("Llave Publica y Privada no corresponden.");

                    case 5:
                        throw new Exception("Problema al generar archivo codigo CONFIG");

                    case 6:
                        throw new Exception("Problemas al generar el archivo PEM del certificado.");

                    case 7:
                        throw new Exception("Problemas al generar el archivo PFX del certificado.");

                    case 8:
                        throw new Exception("Problemas al leer el archivo PFX del certificado.");

                }

                return keyPemPasswordInfo;


            }
            catch (Exception ex)
            {
                // Every failure, including the validation messages above, is rethrown as a plain
                // Exception that carries only the message text.
                throw new Exception(ex.Message);
            }



        }
        #endregion

    }
}
