/*
 * Holds the settings for importing ERP payment text files as an eBook book. It also holds the HTML
 * email templates that ask suppliers for their CFDI payment complement. GetBookStructure and
 * GetTemplateFields describe the book's form layout, and Save and the GetEntityObject methods hand
 * the configuration record to CLS_ConfigERP_DAL. FillDefaultDatabase runs first: it reads the top
 * stored record, and when there is none it creates three relative folders, inserts a default
 * record and then calls CreateERPTemplates. CreateERPTemplates reads the top record again, so that
 * record must already be stored. It then adds or refreshes six email templates by name, adds a
 * detail row for each template id not yet listed, and saves the record. Most methods catch
 * failures and rethrow a new Exception that carries only the message, usually prefixed with the
 * method name.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Data;
    using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
    using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
    using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
    using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
    using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
    using CoreFoundation.eBook.EntityObjects.DefaultBooks;
    using CoreFoundation.eBook.EntityObjects.InternalBooks;
    using CoreFoundation.eBook.BusinessLayer.DefaultBooks;
    using CoreFoundation.eBook.BusinessLayer.InternalBooks;
    using System.Text;
    using CoreFoundation.Estuder.EntityObjects;
    using CoreFoundation.Estuder.BusinessLayer;

    /// <summary>
    /// Business layer for the ERP configuration book. All reads and writes go through the single
    /// DAL instance created in the constructor, and email templates are stored through
    /// CLS_EmailTemplate.
    /// </summary>
    public class CLS_ConfigERP_BAL
    {
        #region Declarations
        /// <summary>
        /// Version string stamped on the template built by GetBookStructure.
        /// </summary>
        public const string TemplateVersion = "1.0.0.5";
        /// <summary>
        /// Used both as the book's Name and as the template's Description in GetBookStructure.
        /// </summary>
        public const string BookName = "ConfigERP";
        /// <summary>
        /// Created once per instance in the constructor and shared by every data method. It is
        /// never null after construction.
        /// </summary>
        CLS_ConfigERP_DAL ConfigERPDAL;
        #endregion

        #region Properties
        public string ConnectionString { get; set; }
        #endregion Properties

        #region Constructors
        public CLS_ConfigERP_BAL()
        {
            // Every instance gets its own DAL, so Save, GetEntityObject, GetEntityObjectTopOne and
            // FillDefaultDatabase can be called right after construction.
            ConfigERPDAL = new CLS_ConfigERP_DAL();
        }
        #endregion

        #region Methods
        #region eBook
        /// <summary>
        /// Builds the book descriptor for the given assembly: book info marked FULL plus a template
        /// made from GetTemplateFields. Any failure, including one thrown inside GetTemplateFields,
        /// is rethrown with the prefix "GetBookStructure: ".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                // The book info and the template share BookName, so renaming the constant changes
                // both at once.
                CLS_BookInfo BookInfo = new CLS_BookInfo();
                BookInfo.Name = BookName;
                BookInfo.Description = "Configuraciones Pagos ERP";
                BookInfo.Status = CLS_BookInfo.eStatus.FULL;

                CLS_Template Template = new CLS_Template();
                Template.Version = TemplateVersion;
                Template.Description = BookName;
                // The field list is built fresh on every call, so each book structure gets its own
                // collection.
                Template.Fields = GetTemplateFields();
                // The literal "Book" is passed through to CLS_BookStructure as given.
                return new CLS_BookStructure(AssemblyName, BookInfo, "Book", Template);
            }
            catch (Exception e)
            {
                // Only the message survives; the original exception type and stack trace are not
                // kept in the new exception.
                throw new Exception(string.Format("GetBookStructure: {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns the form layout as a flat collection, in this order: seven header fields ('E')
        /// for folders, tolerances and dates, then three detail fields ('D') for the template rows.
        /// Each field carries a type name, a label, a position, a width and a tab index, and most
        /// carry a length.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {

            // A new collection is built on each call, so callers may change it freely.
            CLS_Template_Field_Collection Fields = new CLS_Template_Field_Collection();
            // The same variable is reused for every field. Each block after this one starts with a
            // fresh instance, so settings such as Length don't carry from one field to the next.
            CLS_Template_Fields Field = new CLS_Template_Fields();

            #region Fields_Header
            // char.Parse on a one-character string returns that character. 'E' marks header
            // fields, per the Fields_Header region; later fields use 'D' for details.
            Field.SectionType = char.Parse("E");
            // FieldType is stored as the enum member's name, for example "TEXTO", not as its
            // number.
            Field.FieldType = CLS_Template_Fields.eTypes.TEXTO.ToString();
            Field.FieldName = "TxtPath";
            Field.Description = "Directorio de los TXT";
            // Header fields sit in one column at X = 5. Y grows in steps of 21 for the first five
            // fields (5, 26, 47, 68, 89), then moves to 105 and 130.
            Field.Coord_X = 5;
            Field.Coord_Y = 5;
            // A length of 4000 lets a full folder path fit; the three path fields share it.
            Field.Length = 4000;
            Field.Width = 250;
            // Tab indexes go up in steps of 4 (0, 4, 8, …), leaving gaps between neighbouring
            // fields.
            Field.TabIndex = 0;
            Fields.Add(Field);


            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("E");
            Field.FieldType = CLS_Template_Fields.eTypes.TEXTO.ToString();
            Field.FieldName = "ErroresPath";
            Field.Description = "Directorio para Errores";
            Field.Coord_X = 5;
            Field.Coord_Y = 26;
            Field.Length = 4000;
            Field.Width = 250;
            Field.TabIndex = 4;
            Fields.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("E");
            Field.FieldType = CLS_Template_Fields.eTypes.TEXTO.ToString();
            Field.FieldName = "ExitososPath";
            Field.Description = "Directorio Importado Exitosamente";
            Field.Length = 4000;
            Field.Width = 250;
            Field.Length = 4000;
            Field.Width = 250;
            Field.Coord_X = 5;
            Field.Coord_Y = 47;
            Field.TabIndex = 8;
            Fields.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("E");
            // NUMERO field. It maps to the DiferenciaCantidades value kept in the configuration
            // record.
            Field.FieldType = CLS_Template_Fields.eTypes.NUMERO.ToString();
            Field.FieldName = "DiferenciaCantidades";
            Field.Description = "Diferencia aceptable entre cantidades";
            Field.Length = 100;
            Field.Width = 250;
            Field.Length = 400;
            Field.Coord_X = 5;
            Field.Coord_Y = 68;
            Field.TabIndex = 12;
            Fields.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("E");
            // FECHA field for the date the payment complement takes effect. FillDefaultDatabase
            // gives it a fixed default.
            Field.FieldType = CLS_Template_Fields.eTypes.FECHA.ToString();
            Field.FieldName = "FechaEntradaVigor";
            Field.Description = "Fecha Entreda en vigor del Complemento de pago";
            Field.Length = 100;
            Field.Width = 250;
            Field.Coord_X = 5;
            Field.Coord_Y = 89;
            Field.TabIndex = 16;
            Fields.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("E");
            Field.FieldType = CLS_Template_Fields.eTypes.NUMERO.ToString();
            // Percentage field. FillDefaultDatabase sets its default to 0.
            Field.FieldName = "ToleranciaEntregaPendiente";
            Field.Description = "Porcentaje de Tolerancia de Entrega de CRP";
            Field.Length = 100;
            Field.Width = 250;
            Field.Length = 400;
            Field.Coord_X = 5;
            Field.Coord_Y = 105;
            Field.TabIndex = 12;
            Fields.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("E");
            Field.FieldType = CLS_Template_Fields.eTypes.FECHA.ToString();
            // Date from which pending complements are checked. FillDefaultDatabase gives it a
            // fixed default.
            Field.FieldName = "FechaInicioValidacion";
            Field.Description = "Fecha de Inicio de Validación Pendientes CRP";
            Field.Length = 100;
            Field.Width = 250;
            Field.Coord_X = 5;
            Field.Coord_Y = 130;
            Field.TabIndex = 16;
            Fields.Add(Field);

            //Fields Details

            Field = new CLS_Template_Fields();
            // 'D' marks detail fields. These describe the rows of the template list and set no
            // Length.
            Field.SectionType = char.Parse("D");
            Field.FieldType = CLS_Template_Fields.eTypes.NUMERO.ToString();
            // IdPlantilla matches the property CreateERPTemplates fills on each
            // CLS_ConfigPlantillaInfo row.
            Field.FieldName = "IdPlantilla";
            Field.Description = "Id Plantilla";
            Field.Coord_X = 5;
            Field.Coord_Y = 110;
            Field.Width = 112;
            Field.TabIndex = 20;
            Fields.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("D");
            Field.FieldType = CLS_Template_Fields.eTypes.NUMERO.ToString();
            Field.FieldName = "DMinimo";
            Field.Description = "Rango Minimo";
            Field.Coord_X = 5;
            Field.Coord_Y = 131;
            Field.Width = 250;
            Field.TabIndex = 24;
            Fields.Add(Field);

            Field = new CLS_Template_Fields();
            Field.SectionType = char.Parse("D");
            Field.FieldType = CLS_Template_Fields.eTypes.NUMERO.ToString();
            Field.FieldName = "DMaximo";
            Field.Description = "Rango Maximo";
            Field.Coord_X = 5;
            Field.Coord_Y = 152;
            Field.Width = 112;
            Field.TabIndex = 28;
            Fields.Add(Field);
            #endregion
            // Returns ten fields in all: seven header fields and three detail fields.
            return Fields;
        }
        #endregion
        #region Client methods
        /// <summary>
        /// Inserts when Id is 0 and updates otherwise, and returns whatever int the DAL returns.
        /// For example, an object with Id = 0 goes to Insert, and one with Id = 5 goes to Update.
        /// </summary>
        public int Save(CLS_ConfigERPInfo ConfigERPInfo)
        {
            try
            {
                // A null argument throws inside the try. The catch below then rewraps it, so the
                // caller sees "Save: No recibí el parámetro correcto para guardar los datos."
                if (ConfigERPInfo != null)
                    if (ConfigERPInfo.Id == 0)
                    { return ConfigERPDAL.Insert(ConfigERPInfo); }
                    else { return ConfigERPDAL.Update(ConfigERPInfo); }
                else
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");
            }
            catch (Exception e)
            {
                // Every failure, including a DAL error, reaches the caller as a plain Exception
                // whose message starts with "Save: ".
                throw new Exception(string.Format("Save: {0}", e.Message));
            }
        }
        /// <summary>
        /// Loads one configuration record by its Id through the DAL; failures are rethrown with the
        /// prefix "GetEntityObject: ".
        /// </summary>
        public CLS_ConfigERPInfo GetEntityObject(Int64 Id)
        {
            try
            {
                // What comes back for an Id that doesn't exist is decided by the DAL, not here.
                return ConfigERPDAL.GetEntityObject(Id);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns the first configuration record the DAL finds. FillDefaultDatabase and
        /// CreateERPTemplates treat this as the one active configuration.
        /// </summary>
        public CLS_ConfigERPInfo GetEntityObjectTopOne()
        {
            try
            {
                // FillDefaultDatabase checks this result for null to decide whether a
                // configuration exists, so that is the case it expects when the store is empty.
                return ConfigERPDAL.GetEntityObjectTopOne();
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", e.Message));
            }
        }

        /// <summary>
        /// Maps a row that is already loaded into a configuration object; the DAL decides which
        /// columns it reads.
        /// </summary>
        public CLS_ConfigERPInfo GetEntityObject(DataRow Row)
        {
            try
            {
                // No query runs here; the conversion is left entirely to the DAL.
                return ConfigERPDAL.GetEntityObject(Row);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", e.Message));
            }
        }

        /// <summary>
        /// Returns the stored configuration. When it has no template list, it seeds the email
        /// templates for it. When there is none, it creates the default folders, inserts a default
        /// record and seeds the email templates.
        /// </summary>
        public CLS_ConfigERPInfo FillDefaultDatabase()
        {
            try
            {
                CLS_ConfigERPInfo ConfigERPInfo = new CLS_ConfigERPInfo();
                ConfigERPInfo = GetEntityObjectTopOne();
                if ((ConfigERPInfo != null) && (ConfigERPInfo.Plantillas != null))
                {
                    // A stored configuration that already has its template list is returned as is,
                    // re-read from the store, and nothing below runs. A stored configuration whose
                    // Plantillas is null gets the templates seeded and is returned re-read. A
                    // missing configuration falls through to build a fresh default.
                    return GetEntityObjectTopOne();
                }
                // CreateERPTemplates loads the record on its own instead of taking this object, so
                // the record is read again afterwards to pick up the template list it saved.
                if (ConfigERPInfo != null)
                {
                    // If no company record exists, CreateERPTemplates returns without writing
                    // anything, so the record read again is the one that was already stored.
                    CreateERPTemplates();
                    return GetEntityObjectTopOne();
                }

                // This point is reached only when no configuration is stored at all.
                ConfigERPInfo = new CLS_ConfigERPInfo();
                // Path.Combine skips empty segments, so each path is relative, for example "Pagos
                // ERP\Archivos TXT" on Windows. The folders therefore resolve against the
                // process's current working directory.
                ConfigERPInfo.TxtPath = Path.Combine("", "Pagos ERP", "Archivos TXT");
                ConfigERPInfo.ExitososPath = Path.Combine("", "Pagos ERP", "Importados Exitosamente");
                ConfigERPInfo.ErroresPath = Path.Combine("", "Pagos ERP", "Importados con Errores");
                // Fixed default dates; the user can change them later through the form's FECHA
                // fields.
                ConfigERPInfo.FechaEntradaVigor = new DateTime(2018, 9, 1);
                ConfigERPInfo.FechaInicioValidacion = new DateTime(2000, 1, 1);
                // The tolerance starts at zero.
                ConfigERPInfo.ToleranciaEntregaPendiente = 0M;

                // Directory.CreateDirectory also creates missing parent folders, so "Pagos ERP"
                // comes into being with the first subfolder. The Exists checks make a second run
                // leave existing folders alone.
                if(!Directory.Exists(ConfigERPInfo.TxtPath))
                {
                    Directory.CreateDirectory(ConfigERPInfo.TxtPath);
                }
                if (!Directory.Exists(ConfigERPInfo.ExitososPath))
                {
                    Directory.CreateDirectory(ConfigERPInfo.ExitososPath);
                }
                if (!Directory.Exists(ConfigERPInfo.ErroresPath))
                {
                    Directory.CreateDirectory(ConfigERPInfo.ErroresPath);
                }
                // Id is 0 on this new object, so Save calls Insert, and the value Insert returns
                // is stored as the record's Id.
                ConfigERPInfo.Id = Save(ConfigERPInfo);
                // Must come after the insert, because CreateERPTemplates reads the top stored
                // record and would find nothing before it.
                CreateERPTemplates();
                // Returns the object built above, carrying the Id set by Save.
                return ConfigERPInfo;
            }
            catch (Exception e)
            {
                // Unlike the other wrappers, this one adds no method-name prefix; only the inner
                // message is kept.
                throw new Exception(e.Message);
            }
        }

        #region Templates
        public string GetEmailBodyERPtemplate01(string SucursalCompany)
        {
            StringBuilder BodyRet = new StringBuilder();
            // Each paragraph ends with Environment.NewLine, so the line breaks in the stored body
            // follow the platform running this code.
            BodyRet.AppendFormat("<p>A quien corresponda:</p>{0}", Environment.NewLine);
            // Only {0} and {1} are format slots; the @ tokens pass through AppendFormat unchanged.
            // A null company name is formatted as an empty string.
            BodyRet.AppendFormat("<p>Buen día, la empresa <strong><u>{0}</u></strong> emitió un pago con fecha <u><strong>@FechaPago</strong></u>"
                                + " por la cantidad de <u><strong>$ @monto(@letra) </strong></u></p> <p>Según el siguiente detalle: </p>{1}"
                                ,
                                SucursalCompany, Environment.NewLine);
            // @tabla sits on its own line, after the amount paragraph and before the request text.
            BodyRet.AppendFormat("@tabla {0}", Environment.NewLine);
            // HTML entities such as &iacute; are written out, so accented words don't depend on
            // the email's encoding. Literal braces added here would need doubling, because
            // AppendFormat would read them as format slots.
            BodyRet.AppendFormat("<p>Favor de emitir su CFDI Complemento de Pago en un plazo no mayor a 5 d&iacute;as posteriores de la recepci&oacute;n "
                                        + "de su pago de acuerdo con el detalle de la tabla anterior. <br/>{0}",
                                        Environment.NewLine);
            BodyRet.AppendFormat("El no recibir este documento incumple con las disposiciones en el Art&iacute;culo 29 del C&oacute;digo Fiscal de la Federaci&oacute;n, "
                                        + "Reglas 2.7.1.32 y 2.7.1.35, de la Resoluci&oacute;n Miscel&aacute;nea Fiscal para 2017 del Servicio de Administraci&oacute;n "
                                        + "Tributaria (SAT).</p>{0}",
                                        Environment.NewLine);
            // A paragraph holding only a non-breaking space adds an empty line before the
            // sign-off.
            BodyRet.AppendFormat("<p>&nbsp;</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Atentamente.</p>{0}", Environment.NewLine);
            // With the company name "X", this produces "<p><strong><u>X</u></strong></p>" followed
            // by a newline.
            BodyRet.AppendFormat("<p><strong><u>{0}</u></strong></p>{1}", SucursalCompany, Environment.NewLine);
            return BodyRet.ToString();
        }

        /// <summary>
        /// Same frame as template 01. The middle paragraph says the complement arrived but its
        /// amounts don't match the payment, and asks the supplier to check.
        /// </summary>
        public string GetEmailBodyERPtemplate02(string SucursalCompany)
        {
            StringBuilder BodyRet = new StringBuilder();
            BodyRet.AppendFormat("<p>A quien corresponda:</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Buen día, la empresa <strong><u>{0}</u></strong> emitió un pago con fecha <u><strong>@FechaPago</strong></u>"
                                + " por la cantidad de <u><strong>$ @monto(@letra) </strong></u></p> <p>Según el siguiente detalle: </p>{1}"
                                ,
                                SucursalCompany, Environment.NewLine);
            BodyRet.AppendFormat("@tabla {0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>A pesar de haber recibido el CFDI complemento de pago, la situación que se presenta es que "
                                    + "las cantidades no corresponden a las del pago realizado. Por lo que se solicita verificar dicha información.</p>{0}",
                                        Environment.NewLine);
            BodyRet.AppendFormat("<p>&nbsp;</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Atentamente.</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p><strong><u>{0}</u></strong></p>{1}", SucursalCompany, Environment.NewLine);
            return BodyRet.ToString();
        }

        /// <summary>
        /// Same frame as template 01. The middle paragraph says the invoice UUIDs don't match, so
        /// the invoice can't be linked to the complement received.
        /// </summary>
        public string GetEmailBodyERPtemplate03(string SucursalCompany)
        {
            StringBuilder BodyRet = new StringBuilder();
            BodyRet.AppendFormat("<p>A quien corresponda:</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Buen día, la empresa <strong><u>{0}</u></strong> emitió un pago con fecha <u><strong>@FechaPago</strong></u>"
                                + " por la cantidad de <u><strong>$ @monto(@letra) </strong></u></p> <p>Según el siguiente detalle: </p>{1}"
                                ,
                                SucursalCompany, Environment.NewLine);
            BodyRet.AppendFormat("@tabla {0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>La situación que se presenta es que los valores con la factura relacionada no son correctos, es decir "
                                    + "los UUID no coinciden y con ello no se pueden relacionar la factura con el complemento de pago recibido, "
                                    + "por lo que se le solicita verificar dicha información.</p>{0}",
                                        Environment.NewLine);
            BodyRet.AppendFormat("<p>&nbsp;</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Atentamente.</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p><strong><u>{0}</u></strong></p>{1}", SucursalCompany, Environment.NewLine);
            return BodyRet.ToString();
        }

        /// <summary>
        /// Same frame as template 01. The middle paragraph urges the supplier to send the
        /// complement soon and repeats the fiscal provisions cited in template 01.
        /// </summary>
        public string GetEmailBodyERPtemplate04(string SucursalCompany)
        {
            StringBuilder BodyRet = new StringBuilder();
            BodyRet.AppendFormat("<p>A quien corresponda:</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Buen día, la empresa <strong><u>{0}</u></strong> emitió un pago con fecha <u><strong>@FechaPago</strong></u>"
                                + " por la cantidad de <u><strong>$ @monto(@letra) </strong></u></p> <p>Según el siguiente detalle: </p>{1}"
                                ,
                                SucursalCompany, Environment.NewLine);
            BodyRet.AppendFormat("@tabla {0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Es entonces que se le exhorta a realizar el envío del "
                                        + "CFDI Complemento de Pago a la brevedad, ya que de no recibir este documento incumple con las "
                                        + "disposiciones en el Art&iacute;culo 29 del C&oacute;digo Fiscal de la Federaci&oacute;n, Reglas 2.7.1.32 "
                                        + "y 2.7.1.35, de la Resoluci&oacute;n Miscel&aacute;nea "
                                        + "Fiscal para 2017 del Servicio de Administraci&oacute;n Tributaria (SAT).</p>{0}",
                                        Environment.NewLine);
            BodyRet.AppendFormat("<p>&nbsp;</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Atentamente.</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p><strong><u>{0}</u></strong></p>{1}", SucursalCompany, Environment.NewLine);

            return BodyRet.ToString();
        }

        /// <summary>
        /// Stronger form of template 02 for amount mismatches: it asks for action soon instead of
        /// asking for a check.
        /// </summary>
        public string GetEmailBodyERPtemplate05(string SucursalCompany)
        {
            StringBuilder BodyRet = new StringBuilder();
            BodyRet.AppendFormat("<p>A quien corresponda:</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Buen día, la empresa <strong><u>{0}</u></strong> emitió un pago con fecha <u><strong>@FechaPago</strong></u>"
                                + " por la cantidad de <u><strong>$ @monto(@letra) </strong></u></p> <p>Según el siguiente detalle: </p>{1}"
                                ,
                                SucursalCompany, Environment.NewLine);
            BodyRet.AppendFormat("@tabla {0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>A pesar de haber recibido el CFDI complemento de pago, la situación que se presenta es que "
                                    + "las cantidades no corresponden a las del pago realizado. Por lo que se exhorta tomar las acciones "
                                    + "necesarias a la brevedad para dicha situación.</p>{0}",
                                        Environment.NewLine);
            BodyRet.AppendFormat("<p>&nbsp;</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Atentamente.</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p><strong><u>{0}</u></strong></p>{1}", SucursalCompany, Environment.NewLine);
            return BodyRet.ToString();
        }

        /// <summary>
        /// Stronger form of template 03 for UUID mismatches: it asks the supplier to correct the
        /// problem soon.
        /// </summary>
        public string GetEmailBodyERPtemplate06(string SucursalCompany)
        {
            StringBuilder BodyRet = new StringBuilder();
            BodyRet.AppendFormat("<p>A quien corresponda:</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Buen día, la empresa <strong><u>{0}</u></strong> emitió un pago con fecha <u><strong>@FechaPago</strong></u>"
                                + " por la cantidad de <u><strong>$ @monto(@letra) </strong></u></p> <p>Según el siguiente detalle: </p>{1}"
                                ,
                                SucursalCompany, Environment.NewLine);
            BodyRet.AppendFormat("@tabla {0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>La situación que se presenta es que los valores con la factura relacionada no son correctos, "
                                    + "es decir los UUID no coinciden y con ello no se pueden relacionar la factura con el "
                                    + "complemento de pago recibido. Es entonces que se le pide corregir a la brevedad "
                                    + "dicha situación.</p>{0}",
                                        Environment.NewLine);
            BodyRet.AppendFormat("<p>&nbsp;</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p>Atentamente.</p>{0}", Environment.NewLine);
            BodyRet.AppendFormat("<p><strong><u>{0}</u></strong></p>{1}", SucursalCompany, Environment.NewLine);
            return BodyRet.ToString();
        }

        /// <summary>
        /// Seeds or refreshes "Plantilla ERP 1" to "Plantilla ERP 6", each signed with the
        /// company's RazonSocial. It adds one CLS_ConfigPlantillaInfo row per template id missing
        /// from the top configuration record, then saves that record through Save, which updates it
        /// because its Id is not 0. Running it again adds no rows but rewrites every body.
        /// </summary>
        public void CreateERPTemplates()
        {
            try
            {
                string SucursalCompany = string.Empty;
                CLS_CompaniaBAL CompañiaBAL = new CLS_CompaniaBAL();
                CLS_CompaniaInfo CompañiaInfo = new CLS_CompaniaInfo();
                CompañiaInfo = CompañiaBAL.GetCompaniaInfo();
                // With no company record the method returns at once, before any template or the
                // configuration is touched.
                if (CompañiaInfo == null) return;

                // RazonSocial becomes the name shown in every body built below.
                SucursalCompany = CompañiaInfo.RazonSocial;
                CLS_EmailTemplate EmailTemplateBAL = new CLS_EmailTemplate();
                CLS_EmailTemplateInfo EmailTemplateInfo = new CLS_EmailTemplateInfo();
                CLS_EstuderConfigurationInfo ServerConfig = new CLS_EstuderConfigurationInfo();
                CLS_ClientConfiguration ClientConfigurationBAL = new CLS_ClientConfiguration();
                // If no configuration is stored, this is null, and reading Plantillas on the next
                // line throws; the catch turns that into a "CreateERPTemplates:" exception.
                // FillDefaultDatabase inserts the record before calling here.
                CLS_ConfigERPInfo ConfigErpInfo = GetEntityObjectTopOne();
                // A null list is replaced with an empty one, so the Find calls below never run on
                // null.
                if (ConfigErpInfo.Plantillas == null)
                {
                    ConfigErpInfo.Plantillas = new List<CLS_ConfigPlantillaInfo>();
                }
                // Holds the stored Id of whichever template was saved last; each block overwrites
                // it.
                int idPlantilla = 0;
                ServerConfig = ClientConfigurationBAL.GetConfig();
                //*********************************************************
                #region Plantilla 1
                EmailTemplateInfo = EmailTemplateBAL.GetEmailTemplate("Plantilla ERP 1");
                // Not found by name: a full new template is built. Found: only the sender and the
                // body are refreshed, so a stored subject or display name is kept.
                if (EmailTemplateInfo == null)
                {
                    EmailTemplateInfo = new CLS_EmailTemplateInfo();
                    if (EmailTemplateInfo.Destinatarios == null)
                    {
                        EmailTemplateInfo.Destinatarios = new List<string>();
                    }

                    // The name is the lookup key used above and again after saving, so the two
                    // must stay the same.
                    EmailTemplateInfo.Name = "Plantilla ERP 1";
                    EmailTemplateInfo.DisplayName = "Solicitud de Pago";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate01(SucursalCompany);
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Subject = "Solicitud CFDI Complemento de Pago";
                }
                else
                {
                    // Refreshing the body keeps the company name current if RazonSocial has
                    // changed since the template was first stored.
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate01(SucursalCompany);
                }
                
                // Saved before reading the Id, because a new template only gets one once it is
                // stored.
                EmailTemplateBAL.Save(EmailTemplateInfo);
                // The template is read back by name to get its Id, which works the same whether it
                // was just inserted or already existed.
                idPlantilla = EmailTemplateBAL.GetEmailTemplate(EmailTemplateInfo.Name).Id;
                // Rows are matched by IdPlantilla, so a template already linked is not added
                // twice. For example, on a second run all six ids are found and the list keeps its
                // six rows.
                if (ConfigErpInfo.Plantillas.Find(Plantilla => Plantilla.IdPlantilla == idPlantilla) == null)
                { 
                    CLS_ConfigPlantillaInfo PlantillaDetalle = new CLS_ConfigPlantillaInfo();
                    if (EmailTemplateInfo.Destinatarios == null)
                    {
                        EmailTemplateInfo.Destinatarios = new List<string>();
                    }
                    PlantillaDetalle.IdPlantilla = idPlantilla;
                    // Templates 1 to 3 get DiasMinimo = 0 and DiasMaximo = 0.
                    PlantillaDetalle.DiasMaximo = 0;
                    PlantillaDetalle.DiasMinimo = 0;
                    ConfigErpInfo.Plantillas.Add(PlantillaDetalle);
                }
                #endregion
                //*********************************************************

                //*********************************************************
                #region Plantilla 2
                EmailTemplateInfo = EmailTemplateBAL.GetEmailTemplate("Plantilla ERP 2");
                // Same add-or-refresh step as template 1, for the amount-mismatch request.
                if (EmailTemplateInfo == null)
                {
                    EmailTemplateInfo = new CLS_EmailTemplateInfo();
                    if (EmailTemplateInfo.Destinatarios == null)
                    {
                        EmailTemplateInfo.Destinatarios = new List<string>();
                    }

                    EmailTemplateInfo.Name = "Plantilla ERP 2";
                    EmailTemplateInfo.DisplayName = "Solicitud de Reenvio por Cantidades Erroneas";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate02(SucursalCompany);
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Subject = "Revisión de CFDI Complemento de Pago";
                }
                else
                {
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate02(SucursalCompany);
                }
                EmailTemplateBAL.Save(EmailTemplateInfo);
                idPlantilla = EmailTemplateBAL.GetEmailTemplate(EmailTemplateInfo.Name).Id;
                // Adds the row only when template 2's id is not in the list yet.
                if (ConfigErpInfo.Plantillas.Find(Plantilla => Plantilla.IdPlantilla == idPlantilla) == null)
                {
                    CLS_ConfigPlantillaInfo PlantillaDetalle = new CLS_ConfigPlantillaInfo();
                    PlantillaDetalle.IdPlantilla = idPlantilla;
                    PlantillaDetalle.DiasMaximo = 0;
                    PlantillaDetalle.DiasMinimo = 0;
                    ConfigErpInfo.Plantillas.Add(PlantillaDetalle);
                }
                #endregion
                //*********************************************************

                //*********************************************************
                #region Plantilla 3
                EmailTemplateInfo = EmailTemplateBAL.GetEmailTemplate("Plantilla ERP 3");
                // Same add-or-refresh step, for the UUID-mismatch request.
                if (EmailTemplateInfo == null)
                {
                    EmailTemplateInfo = new CLS_EmailTemplateInfo();
                    if (EmailTemplateInfo.Destinatarios == null)
                    {
                        EmailTemplateInfo.Destinatarios = new List<string>();
                    }

                    EmailTemplateInfo.Name = "Plantilla ERP 3";
                    EmailTemplateInfo.DisplayName = "Solicitud de Complemento Falta Factura";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate03(SucursalCompany);
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    // Formatting "{0}" with one string returns that string unchanged.
                    EmailTemplateInfo.Subject = string.Format("{0}", "Revisión de CFDI Complemento de Pago");
                }
                else
                {
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate03(SucursalCompany);
                }
                EmailTemplateBAL.Save(EmailTemplateInfo);
                idPlantilla = EmailTemplateBAL.GetEmailTemplate(EmailTemplateInfo.Name).Id;
                if (ConfigErpInfo.Plantillas.Find(Plantilla => Plantilla.IdPlantilla == idPlantilla) == null)
                {
                    CLS_ConfigPlantillaInfo PlantillaDetalle = new CLS_ConfigPlantillaInfo();
                    PlantillaDetalle.IdPlantilla = idPlantilla;
                    PlantillaDetalle.DiasMaximo = 0;
                    PlantillaDetalle.DiasMinimo = 0;
                    ConfigErpInfo.Plantillas.Add(PlantillaDetalle);
                }
                #endregion
                //*********************************************************

                //*********************************************************
                #region Plantilla 4
                EmailTemplateInfo = EmailTemplateBAL.GetEmailTemplate("Plantilla ERP 4");
                // Same add-or-refresh step, for the firmer request to send the complement.
                if (EmailTemplateInfo == null)
                {
                    EmailTemplateInfo = new CLS_EmailTemplateInfo();
                    if (EmailTemplateInfo.Destinatarios == null)
                    {
                        EmailTemplateInfo.Destinatarios = new List<string>();
                    }

                    EmailTemplateInfo.Name = "Plantilla ERP 4";
                    EmailTemplateInfo.DisplayName = "Solicitud de Complemento";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate04(SucursalCompany);
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Subject = string.Format("{0}", "Solicitud CFDI Complemento de Pago");
                }
                else
                {
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate04(SucursalCompany);
                }
                EmailTemplateBAL.Save(EmailTemplateInfo);
                idPlantilla = EmailTemplateBAL.GetEmailTemplate(EmailTemplateInfo.Name).Id;
                if (ConfigErpInfo.Plantillas.Find(Plantilla => Plantilla.IdPlantilla == idPlantilla) == null)
                {
                    CLS_ConfigPlantillaInfo PlantillaDetalle = new CLS_ConfigPlantillaInfo();
                    PlantillaDetalle.IdPlantilla = idPlantilla;
                    PlantillaDetalle.DiasMaximo = 0;
                    // Templates 4 to 6 get DiasMinimo = 4, unlike the 0 used for templates 1 to 3.
                    PlantillaDetalle.DiasMinimo = 4;
                    ConfigErpInfo.Plantillas.Add(PlantillaDetalle);
                }
                #endregion
                //*********************************************************

                //*********************************************************
                #region Plantilla 5
                EmailTemplateInfo = EmailTemplateBAL.GetEmailTemplate("Plantilla ERP 5");
                // Same add-or-refresh step, for the firmer amount-mismatch message.
                if (EmailTemplateInfo == null)
                {
                    EmailTemplateInfo = new CLS_EmailTemplateInfo();
                    if (EmailTemplateInfo.Destinatarios == null)
                    {
                        EmailTemplateInfo.Destinatarios = new List<string>();
                    }

                    EmailTemplateInfo.Name = "Plantilla ERP 5";
                    EmailTemplateInfo.DisplayName = "Solicitud de Reenvio por Cantidades Erroneas";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate05(SucursalCompany);
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Subject = "Revisión de CFDI Complemento de Pago";
                }
                else
                {
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate05(SucursalCompany);
                }
                EmailTemplateBAL.Save(EmailTemplateInfo);
                idPlantilla = EmailTemplateBAL.GetEmailTemplate(EmailTemplateInfo.Name).Id;
                if (ConfigErpInfo.Plantillas.Find(Plantilla => Plantilla.IdPlantilla == idPlantilla) == null)
                {
                    CLS_ConfigPlantillaInfo PlantillaDetalle = new CLS_ConfigPlantillaInfo();
                    PlantillaDetalle.IdPlantilla = idPlantilla;
                    PlantillaDetalle.DiasMaximo = 0;
                    PlantillaDetalle.DiasMinimo = 4;
                    ConfigErpInfo.Plantillas.Add(PlantillaDetalle);
                }
                #endregion
                //*********************************************************

                //*********************************************************
                #region Plantilla 6
                EmailTemplateInfo = EmailTemplateBAL.GetEmailTemplate("Plantilla ERP 6");
                // Same add-or-refresh step, for the firmer UUID-mismatch message.
                if (EmailTemplateInfo == null)
                {
                    EmailTemplateInfo = new CLS_EmailTemplateInfo();
                    if (EmailTemplateInfo.Destinatarios == null)
                    {
                        EmailTemplateInfo.Destinatarios = new List<string>();
                    }

                    EmailTemplateInfo.Name = "Plantilla ERP 6";
                    EmailTemplateInfo.DisplayName = "Solicitud de Complemento Falta Factura";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate06(SucursalCompany);
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Subject = "Revisión de CFDI Complemento de Pago";
                }
                else
                {
                    EmailTemplateInfo.EmailSender = "sender@mail.example";
                    EmailTemplateInfo.Body = GetEmailBodyERPtemplate06(SucursalCompany);
                }
                EmailTemplateBAL.Save(EmailTemplateInfo);
                idPlantilla = EmailTemplateBAL.GetEmailTemplate(EmailTemplateInfo.Name).Id;
                if (ConfigErpInfo.Plantillas.Find(Plantilla => Plantilla.IdPlantilla == idPlantilla) == null)
                {
                    CLS_ConfigPlantillaInfo PlantillaDetalle = new CLS_ConfigPlantillaInfo();
                    PlantillaDetalle.IdPlantilla = idPlantilla;
                    PlantillaDetalle.DiasMaximo = 0;
                    PlantillaDetalle.DiasMinimo = 4;
                    ConfigErpInfo.Plantillas.Add(PlantillaDetalle);
                }
                #endregion
                //*********************************************************

                Save(ConfigErpInfo);
            }
            catch (Exception e)
            {
                // A failure in any template step, or in the final save of the configuration, ends
                // up here. Templates saved before the failure stay stored.
                throw new Exception(string.Format("CreateERPTemplates:{0}", e.Message));
            }
        }
        #endregion
        #endregion

        #endregion Methods
    }
}
