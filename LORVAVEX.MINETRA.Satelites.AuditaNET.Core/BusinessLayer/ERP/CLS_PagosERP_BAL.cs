/*
 * Defines the ERP payments book and its entry form, and wraps each data operation in a single
 * CLS_PagosERP_DAL created by the constructor. GetBookStructure and GetTemplateFields build the
 * form's fields and layout. Most other public methods forward to a DAL method of the same name and
 * rethrow any failure as a new Exception whose message carries a label.
 * compareERPPaymentTableWithExternalERPTable reads external connection settings from an XML file,
 * filters AuditaNET's pending payments against several tables by UUIDFactura, and bulk-inserts the
 * rest into dbPagosERPenSAT on the external server. That table is created from
 * StrutureTableExternal if missing. CallBack is stored on the DAL and must be non-null before
 * DeletePagoByOrigen runs.
 */
using System;
using System.Data;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// Holds no state of its own apart from the DAL instance, so every data call passes through
    /// that one object, and the callback set on it is shared by all calls made through this
    /// instance.
    /// </summary>
    public class CLS_PagosERP_BAL
    {
        #region Public Properties

        /// <summary>
        /// Only stored here; none of the methods shown read it, and they reach the database through
        /// the DAL or through connection strings passed in.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Obtiene o establece el objeto que controla las respuestas de un Background Worker
        /// </summary>
        public LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack CallBack 
        {
            get { return PagosERPDAL.CallBack; } 
            set { PagosERPDAL.CallBack = value; } 
        }

        /// <summary>
        /// Copied into Template.Version by GetBookStructure, so the book's template is tagged with
        /// this value.
        /// </summary>
        public const string TemplateVersion = "1.0.0.8";
        /// <summary>
        /// Used both as the book's Name and as the template's Description in GetBookStructure.
        /// </summary>
        public const string BookName = "PagosERP";
        /// <summary>
        /// Set once in the constructor and never replaced, so every method and the CallBack
        /// property work against this single instance.
        /// </summary>
        CLS_PagosERP_DAL PagosERPDAL = null;
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Creates the DAL before anything else can run, which lets the CallBack property forward
        /// to it at once.
        /// </summary>
        public CLS_PagosERP_BAL()
        {
            PagosERPDAL = new CLS_PagosERP_DAL();
        }

        /// <summary>
        /// Devuelve la estructura de un eBook para Pagos de ERP, incluye la información del Libro y de la Plantilla
        /// </summary>
        /// <param name="AssemblyName">Nombre del ensamblado en el que se encuentra la clase que implementa la interfaz para control de eBooks</param>
        /// <returns>la estructura del eBook</returns>
        /// <see cref="CLS_BookStructure"/>
        public CLS_BookStructure GetBookStructure(String AssemblyName)
        {
            // Any failure while building the info, the template or the field list is rethrown with
            // a "GetBookStructure: " prefix and only the original message, so the inner exception
            // and its stack trace are not kept.
            try 
            {
                CLS_BookInfo BookInfo = new CLS_BookInfo();

                BookInfo.Name = BookName;
                BookInfo.Description = "Book para registros de pagos de ERP";
                // The book is always described with status Cerrado. No caller input can change it.
                BookInfo.Status = CLS_BookInfo.eStatus.Cerrado;

                CLS_Template Template = new CLS_Template();
                Template.Version = TemplateVersion;
                Template.Description = BookName;
                // Builds a fresh field collection on each call, so each returned structure owns
                // its own field objects.
                Template.Fields = GetTemplateFields();

                // The third argument, "Book", is passed as a fixed string next to the assembly
                // name the caller supplied.
                return new CLS_BookStructure(AssemblyName, BookInfo, "Book", Template);
            }
            catch(Exception ex)
            {
                throw new Exception(String.Format("GetBookStructure: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Devuelve la collección de campos necesaria para una plantilla de Pagos de ERP
        /// </summary>
        /// <returns>La collección de campos para una plantilla de Pagos de ERP</returns>
        /// <see cref="CLS_Template_Field_Collection"/>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            CLS_Template_Field_Collection FieldsColl = new CLS_Template_Field_Collection();

            #region Datos del Complemento de Pago

            // Fields sit in one column at X = 5 with width 112. Y grows by about 21 per field and
            // TabIndex by 4. For example, the fifth field, NoDocumentoPago, sits at Y = 5 + 4 × 21
            // = 89 with TabIndex 4 × 4 = 16. Some steps are 23 or 24, such as 215 to 238 and 325
            // to 348.
            CLS_Template_Fields Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "Version";
            Field.Description = "Versión";
            Field.Coord_X = 5;
            Field.Coord_Y = 5;
            Field.Length = 10;
            Field.Width = 112;
            Field.TabIndex = 0;
            Field.Length = 20;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "RFCEmisor";
            Field.Description = "RFC Emisor";
            Field.Coord_X = 5;
            Field.Coord_Y = 26;
            Field.Length = 15;
            Field.Width = 112;
            Field.TabIndex = 4;
            Field.Length = 20;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "OrigenComprobante";
            Field.Description = "Origen del Comprobante";
            Field.Length = 20;
            Field.Width = 112;
            Field.Coord_X = 5;
            Field.Coord_Y = 47;
            Field.TabIndex = 8;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "TipoComprobante";
            Field.Description = "Tipo de Comprobante";
            Field.Coord_X = 5;
            Field.Coord_Y = 68;
            Field.Width = 112;
            Field.TabIndex = 12;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "NoDocumentoPago";
            Field.Description = "No. Documento de Pago";
            Field.Coord_X = 5;
            Field.Coord_Y = 89;
            Field.Width = 112;
            Field.TabIndex = 16;
            Field.Length = 50;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "SeriePago";
            Field.Description = "Serie [Pago]";
            Field.Coord_X = 5;
            Field.Coord_Y = 110;
            Field.Width = 112;
            Field.TabIndex = 20;
            Field.Length = 50;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "FolioPago";
            Field.Description = "Folio [Pago]";
            Field.Coord_X = 5;
            Field.Coord_Y = 131;
            Field.Length = 50;
            Field.Width = 112;
            Field.ActualizaChecka = true;
            Field.TabIndex = 24;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "UUIDPago";
            Field.Description = "UUID de Pago";
            Field.Coord_X = 5;
            Field.Coord_Y = 152;
            Field.Width = 112;
            Field.TabIndex = 28;
            Field.Length = 50;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "ClaveProveedor";
            Field.Description = "Clave [Proveedor]";
            Field.Coord_X = 5;
            Field.Coord_Y = 173;
            Field.Width = 112;
            Field.TabIndex = 32;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "RFCProveedor";
            Field.Description = "RFC Proveedor";
            Field.Coord_X = 5;
            Field.Coord_Y = 194;
            Field.Width = 112;
            Field.TabIndex = 36;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "RazonSocialProveedor";
            Field.Description = "Razon Social del Proveedor";
            Field.Coord_X = 5;
            Field.Coord_Y = 215;
            Field.Width = 112;
            Field.Length = 500;
            Field.TabIndex = 40;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            // The first FECHA field. The gap before it is 23 (215 to 238) rather than 21, and
            // later date fields use similar larger gaps.
            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "FECHA";
            Field.FieldName = "FechaPago";
            Field.Description = "Fecha de Pago";
            Field.Coord_X = 5;
            Field.Coord_Y = 238;
            Field.Width = 112;
            Field.TabIndex = 44;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "FormaPago";
            Field.Description = "Forma de Pago";
            Field.Coord_X = 5;
            Field.Coord_Y = 262;
            Field.Width = 112;
            Field.TabIndex = 48;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "Moneda";
            Field.Description = "Moneda";
            Field.Coord_X = 5;
            Field.Coord_Y = 283;
            Field.Width = 112;
            Field.TabIndex = 52;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            // TipoCambio and MontoPago are NUMERO fields, while TipoCambioDR and Parcialidad
            // further down are declared as TEXTO.
            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "NUMERO";
            Field.FieldName = "TipoCambio";
            Field.Description = "Tipo de Cambio";
            Field.Coord_X = 5;
            Field.Coord_Y = 304;
            Field.Width = 112;
            Field.TabIndex = 56;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "NUMERO";
            Field.FieldName = "MontoPago";
            Field.Description = "Monto de Pago";
            Field.Coord_X = 5;
            Field.Coord_Y = 325;
            Field.Width = 112;
            Field.TabIndex = 60;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "FECHA";
            Field.FieldName = "FechaRegistro";
            Field.Description = "Fecha de Registro";
            Field.Coord_X = 5;
            Field.Coord_Y = 348;
            Field.Width = 112;
            Field.TabIndex = 64;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "SerieFactura";
            Field.Description = "Serie [Factura]";
            Field.Coord_X = 5;
            Field.Coord_Y = 371;
            Field.Width = 112;
            Field.TabIndex = 68;
            Field.Length = 50;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "FolioFactura";
            Field.Description = "Folio [Factura]";
            Field.Coord_X = 5;
            Field.Length = 50;
            Field.Coord_Y = 392;
            Field.Width = 112;
            Field.TabIndex = 72;
            Field.Length = 50;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "UUIDFactura";
            Field.Description = "UUID [Factura]";
            Field.Coord_X = 5;
            Field.Length = 50;
            Field.Coord_Y = 413;
            Field.Width = 112;
            Field.TabIndex = 76;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "FECHA";
            Field.FieldName = "FechaFacturacion";
            Field.Description = "Fecha de Facturación";
            Field.Coord_X = 5;
            Field.Coord_Y = 434;
            Field.Width = 112;
            Field.TabIndex = 80;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "MonedaDR";
            Field.Description = "Moneda DR";
            Field.Coord_X = 5;
            Field.Length = 30;
            Field.Coord_Y = 455;
            Field.Width = 112;
            Field.TabIndex = 84;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "TipoCambioDR";
            Field.Description = "Tipo de Cambio DR";
            Field.Coord_X = 5;
            Field.Coord_Y = 476;
            Field.Width = 112;
            Field.TabIndex = 88;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "Parcialidad";
            Field.Description = "Parcialidad";
            Field.Coord_X = 5;
            Field.Coord_Y = 497;
            Field.Width = 112;
            Field.TabIndex = 92;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "NUMERO";
            Field.FieldName = "ImporteFactura";
            Field.Description = "Importe Factura";
            Field.Coord_X = 5;
            Field.Coord_Y = 518;
            Field.Width = 112;
            Field.TabIndex = 96;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "NUMERO";
            Field.FieldName = "ImportePagado";
            Field.Description = "Importe Pagado";
            Field.Coord_X = 5;
            Field.Coord_Y = 539;
            Field.Width = 112;
            Field.TabIndex = 100;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "NUMERO";
            Field.FieldName = "SaldoFactura";
            Field.Description = "Saldo Factura";
            Field.Coord_X = 5;
            Field.Coord_Y = 560;
            Field.Width = 112;
            Field.TabIndex = 104;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "Departamento";
            Field.Description = "Departamento";
            Field.Coord_X = 5;
            Field.Coord_Y = 581;
            Field.Width = 112;
            Field.TabIndex = 108;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "ReferenciaERP";
            Field.Description = "Referencia ERP";
            Field.Coord_X = 5;
            Field.Coord_Y = 602;
            Field.Width = 112;
            Field.TabIndex = 112;
            Field.Length = 1000;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            // SINO is the only yes/no field in the form, used to flag a record loaded with errors.
            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "SINO";
            Field.FieldName = "HasError";
            Field.Description = "El registro se subio con errores?";
            Field.Coord_X = 5;
            Field.Coord_Y = 624;
            Field.Width = 112;
            Field.TabIndex = 116;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "MetodoPago";
            Field.Description = "Metodo de Pago";
            Field.Coord_X = 5;
            Field.Coord_Y = 645;
            Field.Width = 112;
            Field.TabIndex = 120;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            // The last field is laid out differently from the column above it: it is multiline,
            // 500 wide and 2000 long, and starts at Y = 667 below the SINO field.
            Field = new CLS_Template_Fields();
            Field.SectionType = 'E';
            Field.FieldType = "TEXTO";
            Field.FieldName = "Comentarios";
            Field.Description = "Comentarios";
            Field.Coord_X = 5;
            Field.Coord_Y = 667;
            Field.MultiLine = true;
            Field.Width = 500;
            Field.Length = 2000;
            Field.TabIndex = 120;
            Field.ActualizaChecka = true;
            FieldsColl.Add(Field);

            #endregion

            // The collection holds the fields in the order they were added, which matches the Y
            // order on the form.
            return FieldsColl;
        }

        /// <summary>
        /// The Id decides the operation: 0 means a new record and goes to Insert, and any other
        /// value goes to Update. The DAL's int result is returned unchanged.
        /// </summary>
        public int Save(CLS_PagosERPInfo PagosERPInfo)
        {
            try {
                if (PagosERPInfo != null)
                {
                    if (PagosERPInfo.Id == 0)
                    {
                        return PagosERPDAL.Insert(PagosERPInfo);   
                    }
                    else
                    {
                        return PagosERPDAL.Update(PagosERPInfo);
                    }
                }
                else
                {
                    // This throw is caught by the catch below, so callers receive "Save: No recibí
                    // el parámetro correcto para guardar los datos." rather than the bare message.
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");
                }
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so DAL failures from Insert or Update lose their
                // original exception type and stack trace.
                throw new Exception(String.Format("Save: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Forwards the document key straight to the DAL and returns its int result. The key is not
        /// checked here, so null or empty values reach the DAL as given.
        /// </summary>
        public int DeletePagoByDoctoPago(String DoctoPago)
        {
            try {
                return PagosERPDAL.DeletePagoByDoctoPago(DoctoPago);
            }
            catch (Exception ex) {
                throw new Exception(String.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Reports progress through CallBack in a fixed order: BEGIN, then SHOWSPLASH with
        /// "Eliminando Pagos", then the delete, then FINISHED with "Pagos Eliminados". If CallBack
        /// is null, the first FireEvent throws and nothing is deleted. If the delete throws,
        /// FINISHED is never sent.
        /// </summary>
        public void DeletePagoByOrigen(String DoctoPago, String Origen)
        {
            try {
                //Avanza el proceso - Eliminando Pagos
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo { StepCustom = "BEGIN" });
                //Muestra Splash
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH", MssgGral = "Eliminando Pagos" });

                // Runs between the splash and finish events, so a listener that keeps the splash
                // shown until FINISHED stays up for as long as the delete takes.
                PagosERPDAL.DeletePagoByOrigen(DoctoPago, Origen);

                //Finaliza el proceso
                CallBack.FireEvent(new LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundResponseInfo 
                {   StepCustom = "FINISHED", MssgGral = "Pagos Eliminados" });
           }
            catch (Exception ex) {
                throw new Exception(String.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Loads one record by its Id through the DAL. What comes back for an unknown Id is decided
        /// there.
        /// </summary>
        public CLS_PagosERPInfo GetEntityObject(Int64 Id)
        {
            try {
                return PagosERPDAL.GetEntityObject(Id);
            }
            catch (Exception ex) {
                throw new Exception(String.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Maps an already loaded DataRow to the entity through the DAL, so the row must have the
        /// columns the DAL reads.
        /// </summary>
        public CLS_PagosERPInfo GetEntityObject(DataRow Row)
        {
            try {
                return PagosERPDAL.GetEntityObject(Row);
            }
            catch (Exception ex) {
                throw new Exception(String.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Forwards to the DAL and returns its int result, with failures relabelled "VaciarTemp: ".
        /// </summary>
        public int VaciarTemp()
        {
            try
            {
                return PagosERPDAL.VaciarTemp();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("VaciarTemp: {0}", ex.Message));
            }
        }

        /// <summary>
        /// The four string arguments go to the DAL unchanged, so date format and filter meaning are
        /// set there. The result is a DataSet, unlike the other report methods, which return a
        /// single DataTable.
        /// </summary>
        public DataSet CargarReporte(string inicio, string final, string tipo, string RFC)
        {
            try
            {
                return PagosERPDAL.CargarReporte(inicio, final, tipo, RFC);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("CargarReporte: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Passes its own connection string to the DAL, so this report can run against a database
        /// other than the default one.
        /// </summary>
        public DataTable CargarReporteEjecutivo(string inicio, string final, string Conexion, string OrigenSAT)
        {
            try
            {
                return PagosERPDAL.CargarReporteEjecutivo(inicio, final, Conexion, OrigenSAT);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReporteEjecutivo:{0}",ex.Message));
            }
        }

        /// <summary>
        /// Takes the year as a string and passes it along with the connection and origin to the DAL
        /// unchanged.
        /// </summary>
        public DataTable CargarReporteAnualResumido(string Conexion, string anio, string OrigenSAT)
        {
            try
            {
                return PagosERPDAL.CargarReporteAnualResumido(Conexion, anio, OrigenSAT);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReporteEjecutivo:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Forwards the date range as given and returns the DAL's table.
        /// </summary>
        public DataTable CargarReportePagos(string inicio, string final)
        {
            try
            {
                return PagosERPDAL.CargarReportePagos(inicio, final);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReportePagos:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Same shape as CargarReportePagos. It calls a different DAL query but uses the same
        /// message label.
        /// </summary>
        public DataTable CargarPagosSAT(string inicio, string final) {
            try {
                return PagosERPDAL.CargarPagosSAT(inicio, final);
            }
            catch (Exception ex) {
                throw new Exception(string.Format("CargarReportePagos:{0}", ex.Message));
            }
        }

        /// <summary>
        /// The Verify methods only delegate to the DAL and add a label to any failure. They return
        /// nothing, so success means only that the DAL did not throw.
        /// </summary>
        public void VerifyDefaultStored() {
            try {
                PagosERPDAL.VerifyDefaultStored();
            } catch (Exception ex) {
                throw new Exception(String.Format("VerifyDefaultStored: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Delegates the check for the comparison stored procedure to the DAL.
        /// </summary>
        public void VerifyStoredProcedureComparativa() {
            try {
                PagosERPDAL.VerifyStoredProcedureComparativa();
            } catch (Exception ex) {
                throw new Exception(String.Format("VerifyStoredProcedureComparativa: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Delegates the check for the SAT payments procedure.
        /// </summary>
        public void VerifyStoredProcedurePagosSAT() {
            try {
                PagosERPDAL.VerifyStoredProcedurePagosSAT();
            } catch (Exception ex) {
                throw new Exception(String.Format("VerifyStoredProcedureComparativa: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Delegates the check for the procedure that lists ERP payments not yet issued.
        /// </summary>
        public void VerifyStoredProcedurePagosERPNoEmitidos() {
            try {
                PagosERPDAL.VerifyStoredProcedurePagosERPNoEmitidos();
            } catch (Exception ex) {
                throw new Exception(String.Format("VerifyStoredProcedureComparativa: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Calls the DAL method named for invoices, FacturasERP, even though this wrapper's name
        /// leaves out ERP.
        /// </summary>
        public void VerifyStoredProcedureFacturasNoEmitidosComplementarios() {
            try {
                PagosERPDAL.VerifyStoredProcedureFacturasERPNoEmitidosComplementarios();
            } catch (Exception ex) {
                throw new Exception(String.Format("VerifyStoredProcedureFacturasNoEmitidosComplementarios: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Delegates the check for the annual summary procedure.
        /// </summary>
        public void VerifyStoredProcedureResumidoAnualPagos() {
            try {
                PagosERPDAL.VerifyStoredProcedureResumidoAnualPagos();
            } catch (Exception ex) {
                throw new Exception(String.Format("VerifyStoredProcedureResumidoAnualPagos: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Delegates the check for the executive report procedure.
        /// </summary>
        public void VerifyStoredProcedureERPPagosEjecutivo() {
            try {
                PagosERPDAL.VerifyStoredProcedureERPPagosEjecutivo();
            } catch (Exception ex) {
                throw new Exception(String.Format("VerifyStoredProcedureERPPagosEjecutivo: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Forwards the date range and type filter unchanged and returns the DAL's table.
        /// </summary>
        public DataTable CargarReportePagosNoTimbrados(string FechaInicio, string FechaFin, string Tipo)
        {
            try
            {
                return PagosERPDAL.CargarReportePagosNoTimbrados(FechaInicio, FechaFin, Tipo);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("CargarReportePagosNoTimbrados: {0}", ex.Message));
            }
        }

        /// <summary>
        /// A null or empty table returns 0 without calling the DAL, so the DAL is only reached with
        /// at least one row. Otherwise the DAL's count is returned.
        /// </summary>
        public Int32 ImportBulkERP(DataTable TablaTemporal, string tipo)
        {
            try
            {
                if (TablaTemporal != null && TablaTemporal.Rows.Count > 0)
                    return PagosERPDAL.ImportBulkERP(TablaTemporal, tipo);
                else
                    return 0;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("ImportBulkERP: {0}", ex.Message));
            }
        }

        public Boolean ExistsRegister(string tipo)
        {
            PagosERPDAL.ExistsRegister(tipo);
            return false;
        }

        /// <summary>
        /// Same guard as ImportBulkERP: null or zero rows return 0 and skip the DAL. Failures are
        /// labelled "ImportBulkERP: " here too.
        /// </summary>
        public Int32 ImportBulkERPOfSQL(DataTable TablaTemporal, string tipo)
        {
            try {
                if (TablaTemporal != null && TablaTemporal.Rows.Count > 0)
                    return PagosERPDAL.ImportBulkERPOfSQL(TablaTemporal, tipo);
                else
                    return 0;
            }
            catch (Exception ex) {
                throw new Exception(string.Format("ImportBulkERP: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Unlike the other wrappers, this uses a bare throw, so the DAL's original exception and
        /// stack trace reach the caller unchanged.
        /// </summary>
        public void VerifySelectProject(string ProjectId) {
            try {
                PagosERPDAL.VerifySelectProject(ProjectId);
            } catch (Exception) {
                throw;
            }
        }


        /// <summary>
        /// Collects AuditaNET pending payments that appear in none of three sources, matching by
        /// UUIDFactura: the external ERP table's stamped payments, the dbPagosERP result and the
        /// dbPagosERPenSAT result. It then bulk-inserts those rows into dbPagosERPenSAT on the
        /// external server. Progress is written to the Application event log as numbered steps. Any
        /// failure is logged as an Error and rethrown.
        /// </summary>
        public void compareERPPaymentTableWithExternalERPTable(string RFC)
        {
            try
            {
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("1: compareERPPaymentTableWithExternalERPTable", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");
                // The settings file is named without a directory, so ReadXml resolves it against
                // the process's current directory. If the file is missing, ReadXml throws and the
                // outer catch logs and rethrows.
                var serverConfigExternalFile = "ExternalServerConfigPagos.xml";
                DataSet ExternalERPds = new DataSet();
                
                ExternalERPds.ReadXml(serverConfigExternalFile);
                string conectionStringExternalServer = string.Empty;
                string tableNameExternalServer = string.Empty;
                // Replaced by the decrypted DataBaseName whenever a ServerConfig row exists.
                string database = "dato";

                // Only the first ServerConfig row is read. If there are no tables at all, both the
                // connection string and the table name stay empty for every call below.
                if (ExternalERPds.Tables.Count > 0 && ExternalERPds.Tables["ServerConfig"].Rows.Count >= 1)
                {
                   // Each value is stored encrypted in the XML and passed through
                   // CLS_Encryption.Decrypt before use, including the table name read further
                   // down.
                   string server = PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(ExternalERPds.Tables["ServerConfig"].Rows[0]["Server"].ToString());
                   string userName = PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(ExternalERPds.Tables["ServerConfig"].Rows[0]["UserName"].ToString());
                   string pass = PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(ExternalERPds.Tables["ServerConfig"].Rows[0]["Password"].ToString());
                   database = PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(ExternalERPds.Tables["ServerConfig"].Rows[0]["DataBaseName"].ToString());
                   // Builds a SQL Server style connection string from the four decrypted parts,
                   // for example "server=S;uid=U;pwd=P;database=D".
                   conectionStringExternalServer = String.Format("server={0};uid={1};pwd={2};database={3}", server, userName, pass, database);
                   tableNameExternalServer = PROCNASA.BusinessLayer.CLS_Encryption.Decrypt(ExternalERPds.Tables["ServerConfig"].Rows[0]["TableName"].ToString());
                }
                
                // These are the candidates. Every row inserted at the end comes from this table.
                DataTable dtpagosERPPendientesPorTimbrar = PagosERPDAL.getPagosERPSoloAuditaNET();
                DataTable dtpagosERPExterna = new DataTable();
                //Todos los Pagos de la tabla Externa y depuraremos los no timbrados
                try
                {
                    // This inner try only relabels failures from the external query and the
                    // filter. The outer catch then adds the same prefix again, so callers see the
                    // method name twice before the message.
                    dtpagosERPExterna = PagosERPDAL.getPagosERPPorTablaExterna(tableNameExternalServer, conectionStringExternalServer);
                    // Keeps only external rows that have a UUIDPago, meaning payments that already
                    // carry a payment UUID. Both null and empty string are excluded.
                    var rows = dtpagosERPExterna.Select("UUIDPago IS NOT NULL AND UUIDPago <> '' ");
                    // CopyToDataTable throws when given no rows, so the empty case builds a new
                    // table instead. That table has no columns, which is harmless because the loop
                    // only filters it when it has rows.
                    if (rows.Length != 0)
                    {
                        dtpagosERPExterna = rows.CopyToDataTable();
                    }
                    else
                    {
                        dtpagosERPExterna = new DataTable();
                    }
                    
                }
                catch (Exception ex)
                {

                   throw new Exception(String.Format("compareERPPaymentTableWithExternalERPTable: {0}", ex.Message)); 
                }
                
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("3: Opteniendo Complementod de pago de Tabla EXterna", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");
                
                // Creates dbPagosERPenSAT on the external server the first time, using the DDL
                // from StrutureTableExternal, so the schema query below always has a table to
                // read.
                if(!LORVAVEX.PROCNASA.DataAccess.SqlHelper.TableExists("dbPagosERPenSAT", conectionStringExternalServer)) LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteNonQuery(StrutureTableExternal().ToString(), conectionStringExternalServer);
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("4: VERIFICAR SI EXISTE UNA TABLA", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");
                // WHERE 1=0 returns no rows but the full column set. NewRow on this table then
                // yields rows shaped exactly like dbPagosERPenSAT for the bulk insert.
                DataTable dtNewPagosPorInsertar = LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteDatatable("SELECT * FROM dbPagosERPenSAT WHERE 1=0 ", conectionStringExternalServer, 0);
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("5:Obtenemos la estructura de la tabla", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");
                // The same DAL query is used twice, once against dbPagosERP and once against
                // dbPagosERPenSAT. Each result serves as an exclusion list for the loop.
                DataTable dtPagosENAuditaNetySAT = PagosERPDAL.getPagosERPSATYNoEnTablaExterna("dbPagosERP", RFC, conectionStringExternalServer);
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("6:consulta a tabla pagos", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");
                DataTable dtPagosIntables = PagosERPDAL.getPagosERPSATYNoEnTablaExterna("dbPagosERPenSAT", RFC, conectionStringExternalServer);
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("7:consulta a tabla pagosSAT", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("8:Iteramos los Pagos del ERP para encontrarlo en AuditaNet", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");
                
                // Every check below matches only on UUIDFactura. A candidate is added only if that
                // value is absent from the stamped external rows, from the dbPagosERP result and
                // from the rows already in dbPagosERPenSAT.
                foreach (DataRow item in dtpagosERPPendientesPorTimbrar.Rows)
                {
                   
                    // When the external table ended up empty and without columns, this check is
                    // skipped entirely. A Select on it would fail because it has no UUIDFactura
                    // column.
                    if (dtpagosERPExterna.Rows.Count > 0)
                    {
                        // Example: if the candidate's UUIDFactura is X and any stamped external
                        // row has UUIDFactura X, the candidate is skipped, because a payment
                        // complement already exists for that invoice.
                        DataRow[] rowsExistsPaymentComplemento = dtpagosERPExterna.Select(String.Format("UUIDFactura = '{0}'", item["UUIDFactura"].ToString()));
                        if (rowsExistsPaymentComplemento.Length != 0)
                        {
                            continue;
                        }
                        
                    }

                    // Skips invoices that the dbPagosERP query already returned.
                    var rowPagosENSAT = dtPagosENAuditaNetySAT.Select(String.Format("UUIDFactura = '{0}'", item["UUIDFactura"].ToString()));
                    if (rowPagosENSAT.Length != 0)
                    {
                        continue;
                    }

                    

                    // NewRow only creates a detached row. If the next check skips the candidate,
                    // the row is discarded and never reaches the table.
                    DataRow row = dtNewPagosPorInsertar.NewRow();

                    // Skips invoices that are already in dbPagosERPenSAT, so repeated runs do not
                    // insert the same invoice again.
                    DataRow[] rowsExist = dtPagosIntables.Select(String.Format("UUIDFactura = '{0}'", item["UUIDFactura"].ToString()));
                    if (rowsExist.Length != 0)
                    {
                        continue;
                    }
                    else
                    {

                        // Most columns are copied as strings, and a database null becomes an empty
                        // string. Some are later replaced with typed values.
                        row["Version"] = item["Version"].ToString();
                        row["RFCEmisor"] = item["RFCEmisor"].ToString();
                        row["OrigenComprobante"] = item["OrigenComprobante"].ToString();
                        row["TipoComprobante"] = item["TipoComprobante"].ToString();
                        row["IdDocumentoPago"] = item["IdDocumentoPago"].ToString();
                        row["SeriePago"] = item["SeriePago"].ToString();
                        row["FolioPago"] = item["FolioPago"].ToString();
                        row["UUIDPago"] = item["UUIDPago"].ToString();
                        row["ClaveProveedor"] = item["ClaveProveedor"].ToString();
                        row["RFCProveedor"] = item["RFCProveedor"].ToString();
                        row["RazonSocialProveedor"] = item["RazonSocialProveedor"].ToString();
                        row["FechaPago"] = item["FechaPago"].ToString();
                        row["FormaPago"] = item["FormaPago"].ToString();
                        row["Moneda"] = item["Moneda"].ToString();
                        row["TipoCambio"] = item["TipoCambio"].ToString();
                        // This conversion sits outside any inner try, so a null or non-numeric
                        // MontoPago throws, which aborts the whole method before anything is
                        // inserted.
                        row["MontoPago"] = Convert.ToDouble(item["MontoPago"]);
                        row["SerieFactura"] = item["SerieFactura"].ToString();
                        row["FolioFactura"] = item["FolioFactura"].ToString();
                        row["UUIDFactura"] = item["UUIDFactura"].ToString();
                        // Also outside any inner try: a null FechaFacturacion cannot be converted
                        // to a DateTime, so it throws and stops the whole run.
                        row["FechaFacturacion"] = Convert.ToDateTime(item["FechaFacturacion"]);
                        row["MonedaDR"] = item["MonedaDR"].ToString();
                        // A null TipoCambioDR becomes an empty string through ToString and is
                        // stored as 1. Any other value must parse as a double.
                        if (string.IsNullOrEmpty(item["TipoCambioDR"].ToString()))
                        {
                            row["TipoCambioDR"] = 1;
                        }
                        else
                        {
                           row["TipoCambioDR"] =  Convert.ToDouble(item["TipoCambioDR"]);
                        }
                        // A null or empty Parcialidad is stored as 0. Otherwise it is converted to
                        // a 64-bit integer for the int column.
                        if(string.IsNullOrEmpty(item["Parcialidad"].ToString()))
                        {
                            row["Parcialidad"] = 0;
                        }
                        else
                        {
                            row["Parcialidad"] = Convert.ToInt64(item["Parcialidad"]);
                        }
                        
                        // Every inserted row gets ImporteFactura 0, whatever the source holds.
                        row["ImporteFactura"] = 0;
                        
                        // If the ImportePagado conversion throws, the SaldoFactura assignment is
                        // skipped too. Both columns then stay as NewRow left them and the loop
                        // continues with this row.
                        try
                        {
                            if (string.IsNullOrEmpty(item["ImportePagado"].ToString()))
                            {
                                row["ImportePagado"] = 0;
                            }
                            else
                            {
                                row["ImportePagado"] = Convert.ToDouble(item["ImportePagado"]);
                            }

                            // Empty or null becomes 0. Otherwise the value is converted to a
                            // double.
                            if (string.IsNullOrEmpty(item["SaldoFactura"].ToString()))
                            {
                                row["SaldoFactura"] = 0;
                            }
                            else
                            {
                                row["SaldoFactura"] = Convert.ToDouble(item["SaldoFactura"]);
                            }
                            
                        }
                        catch (Exception)
                        {
                        }

                       
                        row["Departamento"] = item["Departamento"].ToString();
                        row["ReferenciaERP"] = item["ReferenciaERP"].ToString();
                        row["MetodoPago"] = item["MetodoPago"].ToString();
                        // Observaciones and Procesado must be columns in the pending-payments
                        // table, or indexing item here throws and aborts the run.
                        row["Observaciones"] = item["Observaciones"].ToString();
                        try
                        {
                            // A value that cannot be converted leaves Procesado as NewRow set it.
                            // The row is still added.
                            row["Procesado"] = Convert.ToInt32(item["Procesado"]);
                        }
                        catch (Exception)
                        {
                         
                        }
                        // These repeat values already copied above. FechaPago and MontoPago are
                        // then replaced with a DateTime and a double. If that conversion fails,
                        // FechaPago keeps the string copy from earlier.
                        row["SeriePago"] = item["SeriePago"].ToString();
                        row["FolioPago"] = item["FolioPago"].ToString();
                        row["UUIDPago"] = item["UUIDPago"].ToString();
                        row["RFCProveedor"] = item["RFCProveedor"].ToString();
                        row["RazonSocialProveedor"] = item["RazonSocialProveedor"].ToString();
                        try
                        {
                            row["FechaPago"] = Convert.ToDateTime(item["FechaPago"]);
                            row["MontoPago"] = Convert.ToDouble(item["MontoPago"]);
                        }
                        catch (Exception)
                        {}
                        
                       
                        row["UUIDFactura"] = item["UUIDFactura"].ToString();
                        // Only rows that passed all three exclusion checks reach the batch.
                        dtNewPagosPorInsertar.Rows.Add(row);
                    }
                }
   
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog("9:Proceso de importacion ", "AuditaNEt", System.Diagnostics.EventLogEntryType.Information, "Application");                
                // One bulk insert after the loop, so an exception anywhere in the loop leaves the
                // external table untouched by this run.
                PagosERPDAL.insertBulkExterna("dbPagosERPenSAT", dtNewPagosPorInsertar, conectionStringExternalServer);
             
    
            }
            catch (Exception ex)
            {
                // Logs the error text to the Application event log before rethrowing, so the
                // message is recorded even if the caller swallows the exception.
                LORVAVEX.PROCNASA.BusinessLayer.CLS_EventLog.WriteToEventLog(ex.Message, "AuditaNEt", System.Diagnostics.EventLogEntryType.Error, "Application");

                throw new Exception(String.Format("compareERPPaymentTableWithExternalERPTable: {0}", ex.Message));
            }

        }

        /// <summary>
        /// Returns T-SQL that creates dbPagosERPenSAT with an identity primary key Id and 32 data
        /// columns. The column names must match those assigned in
        /// compareERPPaymentTableWithExternalERPTable. Not-null columns such as FechaPago,
        /// MonedaDR, ImportePagado and Procesado must be filled before the bulk insert. The builder
        /// is returned, and the caller calls ToString.
        /// </summary>
        public System.Text.StringBuilder StrutureTableExternal()
        {
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            stb.AppendLine("CREATE TABLE dbPagosERPenSAT ( ");
            stb.AppendLine("  Id bigint not null identity(1,1) primary key, ");
            stb.AppendLine("  [Version] nvarchar(10) not null, ");
            stb.AppendLine("  RFCEmisor nvarchar(20) not null, ");
            stb.AppendLine("  OrigenComprobante nvarchar(10) not null, ");
            stb.AppendLine("  TipoComprobante nvarchar(10) not null, ");
            stb.AppendLine("  IdDocumentoPago nvarchar(50) not null, ");
            stb.AppendLine("  SeriePago nvarchar(50) null, ");
            stb.AppendLine("  FolioPago nvarchar(50) null, ");
            stb.AppendLine("  UUIDPago nvarchar(50) null, ");
            stb.AppendLine("  ClaveProveedor nvarchar(50) null, ");
            stb.AppendLine("  RFCProveedor nvarchar(50) not null, ");
            stb.AppendLine("  [RazonSocialProveedor] nvarchar(500) null, ");
            stb.AppendLine("  FechaPago datetime not null, ");
            stb.AppendLine("  FormaPago nvarchar(20) null, ");
            stb.AppendLine("  Moneda nvarchar(20) not null, ");
            stb.AppendLine("  TipoCambio float not null, ");
            stb.AppendLine("  MontoPago float not null, ");
            stb.AppendLine("  FechaRegistro datetime null, ");
            stb.AppendLine("  SerieFactura nvarchar(50) null, ");
            stb.AppendLine("  FolioFactura nvarchar(50) null, ");
            stb.AppendLine("  UUIDFactura nvarchar(50) null, ");
            stb.AppendLine("  FechaFacturacion datetime null, ");
            stb.AppendLine("  MonedaDR nvarchar(20) not null, ");
            stb.AppendLine("  TipoCambioDR float not null, ");
            stb.AppendLine("  Parcialidad int null, ");
            stb.AppendLine("  ImporteFactura float null, ");
            stb.AppendLine("  ImportePagado float not null, ");
            stb.AppendLine("  SaldoFactura float null, ");
            stb.AppendLine("  Departamento nvarchar(50) null, ");
            stb.AppendLine("  ReferenciaERP nvarchar(50) null, ");
            stb.AppendLine("  MetodoPago nvarchar(10) null, ");
            stb.AppendLine("  Observaciones nvarchar(500) null, ");
            // This is the only column without a trailing comma, which keeps the CREATE TABLE
            // statement valid.
            stb.AppendLine("  Procesado bit not null");
            stb.AppendLine(") ");
            return stb;
        }

        

        /// <summary>
        /// Builds an empty in-memory table with the same column names and order as dbPagosERPenSAT,
        /// minus Id. Columns added without a type default to string. Only TipoCambio, MontoPago,
        /// TipoCambioDR, ImporteFactura, ImportePagado and SaldoFactura are typed as double.
        /// </summary>
        public DataTable dtPruebaColumnas()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Version");
            dt.Columns.Add("RFCEmisor");
            dt.Columns.Add("OrigenComprobante");
            dt.Columns.Add("TipoComprobante");
            dt.Columns.Add("IdDocumentoPago");
            dt.Columns.Add("SeriePago");
            dt.Columns.Add("FolioPago");
            dt.Columns.Add("UUIDPago");
            dt.Columns.Add("ClaveProveedor");
            dt.Columns.Add("RFCProveedor");
            dt.Columns.Add("RazonSocialProveedor");
            dt.Columns.Add("FechaPago");
            dt.Columns.Add("FormaPago");
            dt.Columns.Add("Moneda");
            dt.Columns.Add("TipoCambio", typeof(double));
            dt.Columns.Add("MontoPago", typeof(double));
            dt.Columns.Add("FechaRegistro");
            dt.Columns.Add("SerieFactura");
            dt.Columns.Add("FolioFactura");
            dt.Columns.Add("UUIDFactura");
            dt.Columns.Add("FechaFacturacion");
            dt.Columns.Add("MonedaDR");
            dt.Columns.Add("TipoCambioDR", typeof(double));
            dt.Columns.Add("Parcialidad");
            dt.Columns.Add("ImporteFactura", typeof(double));
            dt.Columns.Add("ImportePagado", typeof(double));
            dt.Columns.Add("SaldoFactura", typeof(double));
            dt.Columns.Add("Departamento");
            dt.Columns.Add("ReferenciaERP");
            dt.Columns.Add("MetodoPago");
            dt.Columns.Add("Observaciones");
            dt.Columns.Add("Procesado");
            return dt;

        }

        #endregion Public Methods
    }
}
