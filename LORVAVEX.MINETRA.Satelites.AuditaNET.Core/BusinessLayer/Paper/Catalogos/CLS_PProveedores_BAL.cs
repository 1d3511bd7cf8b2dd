/*
 * Gives the Paper supplier catalog a business-layer entry point: each data operation is forwarded
 * to one CLS_PProveedores_DAL instance owned by the object, and most of them catch any failure and
 * throw a new Exception that carries only the original message. Save chooses between update and
 * insert from the entity Id, while Insertar works on a raw DataRow. GetBookStructure combines book
 * metadata, the two constants and the layout from GetFieldCollectionStructure into the structure
 * an eBook import needs, and it touches neither the DAL nor the connection string.
 */
using System;
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Paper.Catalogos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper.Catalogos
{
    public class CLS_PProveedores_BAL
    {
        #region AREA PRIVADA
        #region ATRIBUTOS DAC_DAO
        /// <summary>
        /// Created with the object and never replaced, so every call on this instance goes through
        /// the same DAL object and uses whatever connection string was last assigned to it.
        /// </summary>
        private CLS_PProveedores_DAL m_PProveedoreDAL = new CLS_PProveedores_DAL();
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Holds no value of its own: get and set read and write the DAL's property directly, so a
        /// change after construction affects every later call on this instance.
        /// </summary>
        public string ConnectionString
        {
            get { return m_PProveedoreDAL.ConnectionString; }
            set { m_PProveedoreDAL.ConnectionString = value; }
        }
        #endregion
        #endregion

        #region AREA PUBLICA
        /*Realiza la operacion de pasar los datos a la entidad*/
        public CLS_PProveedores_Info GetEntityObject(DataRow row)
        {
            // The catch throws a new Exception with the same message, so callers get the text but
            // not the original exception type or an inner exception; the other wrappers below
            // follow the same pattern.
            try
            {
                return m_PProveedoreDAL.GetEntityObject(row);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// A null row returns 0 without calling the DAL. Unlike the other methods there is no
        /// try/catch, so a DAL exception reaches the caller unchanged.
        /// </summary>
        public int Insertar(DataRow Dr)
        {
            if (Dr != null)
                return m_PProveedoreDAL.Insert(Dr);
            return 0;
        }

        /// <summary>
        /// Routes by Id: Id 7 goes to Update, while Id 0 or any negative Id goes to Insert, so a
        /// new entity has to arrive with an Id not above 0. A null entity skips both calls and
        /// falls through to return 0. Otherwise the result is whatever the chosen DAL call returns.
        /// </summary>
        public int Save(CLS_PProveedores_Info PProveedoresInfo)
        {
            try
            {
                if (PProveedoresInfo != null)
                {
                    if (PProveedoresInfo.Id > 0)
                        return m_PProveedoreDAL.Update(PProveedoresInfo);

                    else
                        return m_PProveedoreDAL.Insert(PProveedoresInfo);
                }

            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return 0;

        }

        /// <summary>
        /// Overload of the DataRow version above: this one loads the record by numeric id through
        /// the DAL instead of converting a row the caller already holds.
        /// </summary>
        public CLS_PProveedores_Info GetEntityObject(int id)
        {
            try
            {
                return m_PProveedoreDAL.GetEntityObject(id);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /*Realiza la búsqueda del proveedor, por medio del RFC*/
        public int ValidarProveedor(string RFC, String NombreProveedor, string NumeroProveedor)
        {
            try
            {
                // All three values go to the DAL unchanged; no trimming or null check happens in
                // this layer, so any handling of empty or null arguments is left to the DAL.
                return m_PProveedoreDAL.ValidarProveedor(RFC, NombreProveedor, NumeroProveedor);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /*Limpia el libro*/
        public void TruncateBook()
        {
            try
            {
                // Wrapped like the other calls, so a failure while clearing surfaces as a new
                // Exception with the same message.
                m_PProveedoreDAL.TruncateBook();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }


        public DataTable ListaProveedores(string NumeroProveedor)
        {
            try
            {
                return m_PProveedoreDAL.ListaProveedores(NumeroProveedor);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public DataTable AyudaProveedores()
        {
            try
            {
                return m_PProveedoreDAL.AyudaProveedores();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// GetProveedores and GetProveedoresE are separate DAL queries; this layer adds only the
        /// exception rewrap, so any difference between the tables they return is defined in the
        /// DAL.
        /// </summary>
        public DataTable GetProveedores()
        {
            try
            {
                return m_PProveedoreDAL.GetProveedores();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public DataTable GetProveedoresE()
        {
            try
            {
                return m_PProveedoreDAL.GetProveedoresE();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds a fresh collection of 13 text fields on every call, so a caller may modify the
        /// result without affecting later calls. The order of the Add calls is the field order, and
        /// TabIndex runs 0 to 12 in that same order. Every field sits at X 5, with Y = 20 + 20 ×
        /// TabIndex, giving 20 for Vendor up to 260 for TipoRFC. Inserting a field in the middle
        /// means shifting the Y and TabIndex of every field after it.
        /// </summary>
        public CoreFoundation.eBOOK.BusinessLayer.CLS_Template_Field_Collection GetFieldCollectionStructure()
        {

            CoreFoundation.eBOOK.BusinessLayer.CLS_Template_Field_Collection columnas = new CoreFoundation.eBOOK.BusinessLayer.CLS_Template_Field_Collection();
            CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 20;
            campos.Description = "Vendor";
            campos.Documentation = "";
            campos.FieldName = "Vendor";
            campos.FieldType = "TEXTO";
            // Length varies by field (50 for most, 15 for PostalCode, 20 for both tax numbers, 100
            // for Telephone1 and Email, 1 for TipoRFC), while Width 112 and SectionType 'E' are
            // the same for all.
            campos.Length = 50;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 0;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 40;
            campos.Description = "Country";
            campos.Documentation = "";
            campos.FieldName = "Country";
            campos.FieldType = "TEXTO";
            campos.Length = 50;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 1;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 60;
            campos.Description = "Name";
            campos.Documentation = "";
            campos.FieldName = "Name";
            campos.FieldType = "TEXTO";
            campos.Length = 50;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 2;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 80;
            campos.Description = "Name2";
            campos.Documentation = "";
            campos.FieldName = "Name2";
            campos.FieldType = "TEXTO";
            campos.Length = 50;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 3;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 100;
            campos.Description = "City";
            campos.Documentation = "";
            campos.FieldName = "City";
            campos.FieldType = "TEXTO";
            campos.Length = 50;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 4;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 120;
            campos.Description = "PostalCode";
            campos.Documentation = "";
            campos.FieldName = "PostalCode";
            campos.FieldType = "TEXTO";
            campos.Length = 15;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 5;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 140;
            campos.Description = "Street";
            campos.Documentation = "";
            campos.FieldName = "Street";
            campos.FieldType = "TEXTO";
            campos.Length = 50;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 6;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 160;
            campos.Description = "TaxNumber1";
            campos.Documentation = "";
            campos.FieldName = "TaxNumber1";
            campos.FieldType = "TEXTO";
            campos.Length = 20;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 7;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 180;
            campos.Description = "TaxNumber2";
            campos.Documentation = "";
            campos.FieldName = "TaxNumber2";
            campos.FieldType = "TEXTO";
            campos.Length = 20;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 8;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 200;
            campos.Description = "Telephone1";
            campos.Documentation = "";
            campos.FieldName = "Telephone1";
            campos.FieldType = "TEXTO";
            campos.Length = 100;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 9;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 220;
            campos.Description = "VATRegNo";
            campos.Documentation = "";
            campos.FieldName = "VATRegNo";
            campos.FieldType = "TEXTO";
            campos.Length = 50;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 10;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 240;
            campos.Description = "Email";
            campos.Documentation = "";
            campos.FieldName = "Email";
            campos.FieldType = "TEXTO";
            campos.Length = 100;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 11;
            columnas.Add(campos);
            campos = new CoreFoundation.eBook.BusinessLayer.CLS_Template_Fields();// --------------------------SEPARADOR
            campos.Coord_X = 5;
            campos.Coord_Y = 260;
            campos.Description = "TipoRFC";
            campos.Documentation = "";
            campos.FieldName = "TipoRFC";
            campos.FieldType = "TEXTO";
            campos.Length = 1;
            campos.Width = 112;
            campos.SectionType = 'E';
            campos.TabIndex = 12;
            columnas.Add(campos);
            return columnas;
        }
        /// <summary>
        /// Used for the book name, its header table name and the template description in
        /// GetBookStructure, so renaming it changes all three together. Because it is const, its
        /// value is compiled into any other assembly that reads it, and such an assembly has to be
        /// rebuilt to see a change.
        /// </summary>
        public const string BookName = "PProveedor";
        /// <summary>
        /// Copied into the template's Version; being const, it is likewise compiled into any
        /// referencing assembly.
        /// </summary>
        public const string TemplateVersion = "4.2.1.8";

        /// <summary>
        /// AssemblyName is passed unchanged to the CLS_BookStructure constructor. Both folio
        /// counters start at 1 and the status at Normal. LastUser is read from
        /// PROCNASA.GLOBAL.gUsuario.Login when the method runs, and the template gets a new field
        /// collection on each call.
        /// </summary>
        public CoreFoundation.eBook.BusinessLayer.CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            // This text goes to the CLS_BookStructure constructor, while bookInfo.Description
            // below receives a separate string.
            string bookDescription = "Book para Importacion de Proveedore Paper Auditanet.";
            //Datos del Libro
            CoreFoundation.eBook.EntityObjects.CLS_BookInfo bookInfo = new CoreFoundation.eBook.EntityObjects.CLS_BookInfo();
            bookInfo.ActualFolio = 1;
            bookInfo.InitialFolio = 1;
            bookInfo.LastUser = PROCNASA.GLOBAL.gUsuario.Login;
            bookInfo.Name = CLS_PProveedores_BAL.BookName;
            bookInfo.Description = "Tabla para Importacion de Proveedores Paper.";
            bookInfo.HeaderTableName = CLS_PProveedores_BAL.BookName;
            bookInfo.Status = CoreFoundation.eBook.EntityObjects.CLS_BookInfo.eStatus.Normal;
            //Paso 2: Define la plantilla del eBOOK
            CoreFoundation.eBook.BusinessLayer.CLS_Template TemplateInfo = new CoreFoundation.eBook.BusinessLayer.CLS_Template();
            TemplateInfo.Description = CLS_PProveedores_BAL.BookName;
            TemplateInfo.Version = CLS_PProveedores_BAL.TemplateVersion;
            TemplateInfo.Fields = GetFieldCollectionStructure();
            //Retorna la estructura
            return new CoreFoundation.eBook.BusinessLayer.CLS_BookStructure(AssemblyName, bookInfo, bookDescription, TemplateInfo);
        }
    }
    #endregion
}
