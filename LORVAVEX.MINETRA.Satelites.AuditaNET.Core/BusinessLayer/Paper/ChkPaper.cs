/*
 * Registers a program module with its host by overriding CLS_AssemblyStructure. It returns display
 * metadata from Resources and lists one book structure from each paper-related business class.
 * When ExecuteAssemblyBookStructure runs, it first does the base work and then a fixed sequence of
 * setup steps: procedures, reports, subsets, email templates, outbox bodies, indexes, default
 * errors and a split function. Private helpers build menu and ribbon entries, and each one looks
 * for an existing row before it inserts. m_AssemblyName is the shared key that tags every book
 * structure, menu lookup and ribbon row written here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;

using LORVAVEX.MINETRA.CoreFoundation.Estuder.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.Estuder.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.DefaultBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.DefaultBooks;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper.Catalogos;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.Paper;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper
{
    /// <summary>
    /// Keeps no instance state beyond what the base class holds, so each helper builds its own
    /// business-layer objects for every call.
    /// </summary>
    public class ChkPaper : CLS_AssemblyStructure
    {
        #region Constructor(es)

        public ChkPaper()
            : base()
        {
        }

        #endregion

        #region Default Method's

        /// <summary>
        /// Serves as the ProgramCode and parent-menu key in every lookup and insert below. Changing
        /// it stops those lookups from matching rows already written under the old value.
        /// </summary>
        public const string m_AssemblyName = "AuditaNET";
        private const string m_AssemblyDescription = "";
        /// <summary>
        /// Names the executable that every EXE menu option created by AddItemToMenu is set to run.
        /// </summary>
        private const string m_DefaultGuardataExe = "AuditaNET.exe";

        /// <summary>
        /// Returns the resource display name, not m_AssemblyName, so the name shown to users and
        /// the key stored in rows can differ.
        /// </summary>
        public override String GetAssemblyName()
        {
            return Resources.ProgramName;
        }

        public override String GetAssemblyDescription()
        {
            return Resources.ProgramDescription;
        }

        public override Image GetAssemblyIcon()
        {
            return Resources.auditanetICON;
        }

        public override String GetAssemblyUrl()
        {
            return "www.vendor-site.example";
        }

        /// <summary>
        /// Each business class builds its own structure for the same m_AssemblyName. The list holds
        /// eleven entries, in the order they are added here.
        /// </summary>
        public override List<CLS_BookStructure> GetDefaultBookStruct()
        {
            List<CLS_BookStructure> ListBookStruct = new List<CLS_BookStructure>();

            CLS_Paper_BAL Paper_BAL = new CLS_Paper_BAL();
            ListBookStruct.Add(Paper_BAL.GetBookStructure(m_AssemblyName));

            CLS_ConfPaper_BAL ConfPaper_BAL = new CLS_ConfPaper_BAL();
            ListBookStruct.Add(ConfPaper_BAL.GetBookStructure(m_AssemblyName));

            CLS_PaperB2B_BAL PaperB2B_BAL = new CLS_PaperB2B_BAL();
            ListBookStruct.Add(PaperB2B_BAL.GetBookStructure(m_AssemblyName));

            CLS_PDirectorio_BAL Directorio_BAL = new CLS_PDirectorio_BAL();
            ListBookStruct.Add(Directorio_BAL.GetBookStructure(m_AssemblyName));


            // Written with its full namespace, which ties this call to the class in the Catalogos
            // namespace.
            LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper.Catalogos.CLS_PProveedores_BAL Proveedores_BAL = new LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper.Catalogos.CLS_PProveedores_BAL();
            ListBookStruct.Add(Proveedores_BAL.GetBookStructure(m_AssemblyName));

            CLS_OutBoxPaper_BAL OutBox_BAL = new CLS_OutBoxPaper_BAL();
            ListBookStruct.Add(OutBox_BAL.GetBookStructure(m_AssemblyName));


            CLS_BitacoraPaper_BAL BitacoraPaper_BAL = new CLS_BitacoraPaper_BAL();
            ListBookStruct.Add(BitacoraPaper_BAL.GetBookStructure(m_AssemblyName));

            CLS_Errores_Paper_BAL Errores_BAL = new CLS_Errores_Paper_BAL();
            ListBookStruct.Add(Errores_BAL.GetBookStructure(m_AssemblyName));

            CLS_ExcluirComplementosPaper_BAL ExcluirComplementos_BAL = new CLS_ExcluirComplementosPaper_BAL();
            ListBookStruct.Add(ExcluirComplementos_BAL.GetBookStructure(m_AssemblyName));


            CLS_Bitacora_UpdateAndExclude_PaperBAL Upexc_BAL = new CLS_Bitacora_UpdateAndExclude_PaperBAL();
            ListBookStruct.Add(Upexc_BAL.GetBookStructure(m_AssemblyName));

            CLS_ExcluirProveedoresAndErroresBAL ExcluirProveedorErrores_BAL = new CLS_ExcluirProveedoresAndErroresBAL();
            ListBookStruct.Add(ExcluirProveedorErrores_BAL.GetBookStructure(m_AssemblyName));
            return ListBookStruct;
        }

        /// <summary>
        /// Captures the base result first and returns it unchanged, since none of the later steps
        /// alter it. An exception from any step stops the sequence, and the steps after it do not
        /// run.
        /// </summary>
        public override int ExecuteAssemblyBookStructure()
        {
            int result = base.ExecuteAssemblyBookStructure();
            verifyDefaultStoredProcedures();
            verifyDefaultReport();
            verifyDefaultSubset();
            CreateTempletes();

            // Runs after CreateTempletes, so the six templates already exist or have been saved
            // when the outbox bodies are updated.
            CLS_OutBoxPaper_DAL OutBox_DAL = new CLS_OutBoxPaper_DAL();
            OutBox_DAL.ActualizarBodyBandeja();

            CreateIndex();

            CLS_Errores_Paper_BAL ErrorPaper_BAL = new CLS_Errores_Paper_BAL();
            // Runs after the book structures, procedures and indexes above have been handled.
            ErrorPaper_BAL.Default_Errores();
            // Runs as the last step of the setup sequence.
            Alter_UTILfn_Split();
            return result;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Uses one CLS_Reports_BAL instance for both procedure checks.
        /// </summary>
        private void verifyDefaultStoredProcedures()
        {
            CLS_Reports_BAL Paper = new CLS_Reports_BAL();
            Paper.VerifyDefaultProceduresPaper();
            Paper.VerifyDefaultProcedurePaper02();
        }

        /// <summary>
        /// Ensures the main paper report and then the two log reports for exclusions and
        /// modifications.
        /// </summary>
        private void verifyDefaultReport()
        {
            CLS_Reports_BAL Documents_BOL = new CLS_Reports_BAL();
            Documents_BOL.getCreateReportPaper();

            Documents_BOL.getOrCreateReportBitacoraExclusiones();
            Documents_BOL.getOrCreateReportBitacoraModificaciones();
        }

        /// <summary>
        /// Ensures six named email templates. For each name it loads the stored template and builds
        /// a new one only when the lookup returns null. Save is then called either way, so an
        /// existing template is passed back without any field changed here. For example, when
        /// "Plantilla 3" is absent, a new template is built from GetEmailBodyPapertemplate03 and
        /// the company name, and then saved. On the next run the lookup returns that stored object,
        /// and the build branch is skipped.
        /// </summary>
        private void CreateTempletes()
        {

            string RazonSocialOwn = string.Empty;
            CLS_CompaniaBAL CompaniaBAL = new CLS_CompaniaBAL();
            CLS_CompaniaInfo CompaniaInfo = new CLS_CompaniaInfo();
            // Replaces the placeholder object created above. The code expects GetCompaniaInfo to
            // return an object, because RazonSocial is read from it on the next line.
            CompaniaInfo = CompaniaBAL.GetCompaniaInfo();
            // The company name is read once and passed to every body builder below.
            RazonSocialOwn = CompaniaInfo.RazonSocial;

            CLS_EmailTemplate EmailTemplateBAL = new CLS_EmailTemplate();
            CLS_EmailTemplateInfo EmailTemplateBOL = new CLS_EmailTemplateInfo();
            CLS_EstuderConfigurationInfo Config = new CLS_EstuderConfigurationInfo();
            CLS_ClientConfiguration ClientConfiguration = new CLS_ClientConfiguration();
            CLS_Paper_BAL ChkPaper = new CLS_Paper_BAL();

            // The configuration is read before any template; its SmtpLogin is used only as the
            // sender of templates built here.
            Config = ClientConfiguration.GetConfig();
            EmailTemplateBOL = EmailTemplateBAL.GetEmailTemplate("Plantilla 1");
            if (EmailTemplateBOL == null)
            {
                EmailTemplateBOL = new CLS_EmailTemplateInfo();
                EmailTemplateBOL.Name = "Plantilla 1";
                EmailTemplateBOL.DisplayName = "Notificación de Pago";
                EmailTemplateBOL.Body = ChkPaper.GetEmailBodyPapertemplate01(RazonSocialOwn);
                EmailTemplateBOL.EmailSender = Config.SmtpLogin;
                // Formatting with "{0}" returns the literal unchanged, so all six new templates
                // get the same subject.
                EmailTemplateBOL.Subject = string.Format("{0}", "Solicitud CFDI Complemento de Pago");
            }
            EmailTemplateBAL.Save(EmailTemplateBOL);

            EmailTemplateBOL = EmailTemplateBAL.GetEmailTemplate("Plantilla 2");
            if (EmailTemplateBOL == null)
            {
                EmailTemplateBOL = new CLS_EmailTemplateInfo();
                EmailTemplateBOL.Name = "Plantilla 2";
                EmailTemplateBOL.DisplayName = "Solicitud de Complemento";
                EmailTemplateBOL.Body = ChkPaper.GetEmailBodyPapertemplate02(RazonSocialOwn);
                EmailTemplateBOL.EmailSender = Config.SmtpLogin;
                EmailTemplateBOL.Subject = string.Format("{0}", "Solicitud CFDI Complemento de Pago");
            }
            EmailTemplateBAL.Save(EmailTemplateBOL);

            EmailTemplateBOL = EmailTemplateBAL.GetEmailTemplate("Plantilla 3");
            if (EmailTemplateBOL == null)
            {
                EmailTemplateBOL = new CLS_EmailTemplateInfo();
                EmailTemplateBOL.Name = "Plantilla 3";
                EmailTemplateBOL.DisplayName = "Solicitud de Complemento";
                EmailTemplateBOL.Body = ChkPaper.GetEmailBodyPapertemplate03(RazonSocialOwn);
                EmailTemplateBOL.EmailSender = Config.SmtpLogin;
                EmailTemplateBOL.Subject = string.Format("{0}", "Solicitud CFDI Complemento de Pago");
            }
            EmailTemplateBAL.Save(EmailTemplateBOL);

            EmailTemplateBOL = EmailTemplateBAL.GetEmailTemplate("Plantilla 4");
            if (EmailTemplateBOL == null)
            {
                EmailTemplateBOL = new CLS_EmailTemplateInfo();
                EmailTemplateBOL.Name = "Plantilla 4";
                EmailTemplateBOL.DisplayName = "Solicitud de Complemento";
                EmailTemplateBOL.Body = ChkPaper.GetEmailBodyPapertemplate04(RazonSocialOwn);
                EmailTemplateBOL.EmailSender = Config.SmtpLogin;
                EmailTemplateBOL.Subject = string.Format("{0}", "Solicitud CFDI Complemento de Pago");
            }
            EmailTemplateBAL.Save(EmailTemplateBOL);

            EmailTemplateBOL = EmailTemplateBAL.GetEmailTemplate("Plantilla 5");
            if (EmailTemplateBOL == null)
            {
                EmailTemplateBOL = new CLS_EmailTemplateInfo();
                EmailTemplateBOL.Name = "Plantilla 5";
                EmailTemplateBOL.DisplayName = "Solicitud de Complemento";
                EmailTemplateBOL.Body = ChkPaper.GetEmailBodyPapertemplate05(RazonSocialOwn);
                EmailTemplateBOL.EmailSender = Config.SmtpLogin;
                EmailTemplateBOL.Subject = string.Format("{0}", "Solicitud CFDI Complemento de Pago");
            }
            EmailTemplateBAL.Save(EmailTemplateBOL);
            EmailTemplateBOL = EmailTemplateBAL.GetEmailTemplate("Plantilla 6");
            if (EmailTemplateBOL == null)
            {
                EmailTemplateBOL = new CLS_EmailTemplateInfo();
                EmailTemplateBOL.Name = "Plantilla 6";
                // Only this template and the first one have their own display names; templates 2
                // to 5 share one display name.
                EmailTemplateBOL.DisplayName = "Suspensión de Servicios ó Compras";
                EmailTemplateBOL.Body = ChkPaper.GetEmailBodyPapertemplate06(RazonSocialOwn);
                EmailTemplateBOL.EmailSender = Config.SmtpLogin;
                EmailTemplateBOL.Subject = string.Format("{0}", "Solicitud CFDI Complemento de Pago");
            }
            EmailTemplateBAL.Save(EmailTemplateBOL);

        }


        /// <summary>
        /// Order matters here. AddMenuPaper must create the IPaper item first, because
        /// AddItemToMenu quietly does nothing when its parent is not found. The ribbon groups must
        /// exist before AddItemToRibbon, which needs the group row. The menu options must exist
        /// before that step too, because their rows are read by index. Each command string is
        /// stored exactly as written.
        /// </summary>
        private void MenuIPaper()
        {     //Menu Paper
            // Creates IPaper under the menu item whose name equals m_AssemblyName; nothing is
            // added if that parent item is not found.
            AddMenuPaper(m_AssemblyName, "IPaper");
            AddItemToMenu("IPaper", "Configuración General IPaper", "EXE", "&USR &PASS CANBG");
            AddItemToMenu("IPaper", "Configuración Automática", "EXE", "&USR &PASS CANBM");
            AddItemToMenu("IPaper", "Plantillas Paper", "EXE", "&USR &PASS CANBQ");
            AddItemToMenu("IPaper", "Importar SAP", "EXE", "&USR &PASS CANBK 0");
            AddItemToMenu("IPaper", "Importar B2B", "EXE", "&USR &PASS CANBJ 0");
            AddItemToMenu("IPaper", "Importar Proveedores/Contactos", "EXE", "&USR &PASS CANBO");
            AddItemToMenu("IPaper", "Reporte Buzón Tributario", "EXE", "&USR &PASS CANBI");
            AddItemToMenu("IPaper", "Reporte Complementos de Pago AP", "EXE", "&USR &PASS CANBN");
            AddItemToMenu("IPaper", "Bandeja de Salida", "EXE", "&USR &PASS CANBR");
            AddItemToMenu("IPaper", "Biracora IPaper", "EXE", "&USR &PASS CANBS");
            AddItemToMenu("IPaper", "Verificar Tablas IPaper", "EXE", "&USR &PASS CANBL");

            // When the root ribbon row is missing, this first call inserts only the root and does
            // not add the group named here. The second call then finds the root and adds its own
            // group.
            AddItemToRibbonPaper(m_AssemblyName, "Importaciones IPaper");
            AddItemToRibbonPaper(m_AssemblyName, "Reportes IPaper");

            // Each entry must match an Opcion value in the option menu table, which holds the
            // options added above.
            AddItemToRibbon("Importaciones IPaper", "Importar SAP");
            AddItemToRibbon("Importaciones IPaper", "Importar B2B");
            AddItemToRibbon("Importaciones IPaper", "Importar Proveedores/Contactos");
            AddItemToRibbon("Reportes IPaper", "Reporte Buzón Tributario");
            AddItemToRibbon("Reportes IPaper", "Reporte Complementos de Pago AP");
        }

        /// <summary>
        /// Builds a fixed ribbon tree only when no row has that key as either Description or
        /// ProgramCode. The tree has a root (ItemType 0), a "Configuración" node under it (ItemType
        /// 1), and four buttons (ItemType 2) under that node. Any failure is rethrown as a plain
        /// Exception carrying only the original message.
        /// </summary>
        private void verifyIPaperRibbon()
        {
            int Id;
            CLS_RibbonConfiguration RibbonBAL = new CLS_RibbonConfiguration();
            CLS_RibbonConfigurationInfo RibbonConfigurationInfo;
            DataTable dtElement = RibbonBAL.GetSimpleTable();
            try
            {
                // The literal in this filter has the same text as m_AssemblyName. Unlike the other
                // helpers, the filter uses "or", so a match on either column skips the whole
                // build.
                DataRow[] objDataRows = dtElement.Select("Description = 'AuditaNET' or ProgramCode = 'AuditaNET'");
                if (!(objDataRows.Length > 0))
                {
                    RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
                    RibbonConfigurationInfo.Descripcion = m_AssemblyName;
                    RibbonConfigurationInfo.ParentId = 0;
                    RibbonConfigurationInfo.Order = 0;
                    RibbonConfigurationInfo.ItemType = 0;
                    RibbonConfigurationInfo.ProgramCode = m_AssemblyName;
                    Id = RibbonBAL.InsertParent(RibbonConfigurationInfo);

                    RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
                    RibbonConfigurationInfo.Descripcion = "Configuración";
                    RibbonConfigurationInfo.ParentId = Id;
                    RibbonConfigurationInfo.Order = 0;
                    RibbonConfigurationInfo.ItemType = 1;
                    // Id is reassigned to the new node's key, so the buttons below attach to the
                    // "Configuración" node rather than to the root.
                    Id = RibbonBAL.InsertParent(RibbonConfigurationInfo);

                    List<string> Options = new List<string>();
                    Options.Add("Importación SAP");
                    Options.Add("Importación B2B");
                    Options.Add("Reporte Buzón Tributario");
                    Options.Add("Reporte Complmentos de Pago");
                    DataTable dtAllOptionMenu = RibbonBAL.GetOptionMenu();
                    foreach (string Option in Options)
                    {
                        RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
                        // Indexing [0] throws IndexOutOfRangeException when no menu option has
                        // that Opcion text, and the catch below then rethrows it.
                        DataRow objMenuOption = dtAllOptionMenu.Select(string.Format("Opcion = '{0}'", Option))[0];
                        // An unboxing cast, so column 0 must hold an int exactly; AddItemToRibbon
                        // reads the same column with Convert.ToInt32 instead.
                        int MenuOptionId = (int)objMenuOption[0];
                        // The ribbon caption comes from column 1 of the option row, not from the
                        // Opcion text used to find it.
                        string LasRutinas = objMenuOption[1].ToString();
                        RibbonConfigurationInfo.Descripcion = LasRutinas;
                        RibbonConfigurationInfo.ItemType = 2;
                        RibbonConfigurationInfo.MenuOptionId = MenuOptionId;
                        RibbonConfigurationInfo.Order = 0;
                        RibbonConfigurationInfo.ParentId = Id;
                        RibbonConfigurationInfo.ProgramCode = m_AssemblyName;
                        RibbonBAL.InsertChild(RibbonConfigurationInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Finds the parent by name and m_AssemblyName and takes the first match's Id. It then
        /// looks for an option with the same name under that parent. An option is created only when
        /// that second lookup returns null; an empty list counts as found. ActionType values other
        /// than EXE and SUBSET create nothing. Every exception is swallowed, so a failure leaves
        /// the menu as it was and reports nothing.
        /// </summary>
        private void AddItemToMenu(string ParentName, string OptionName, string ActionType, string Command)
        {
            try
            {
                CLS_MenuInfo MenuInfo = new CLS_MenuInfo();
                CLS_MENU MenuBAL = new CLS_MENU();
                int ParentId = 0;
                List<CLS_MenuInfo> Element = new List<CLS_MenuInfo>();

                MenuInfo.OptionName = ParentName;
                MenuInfo.ProgramCode = m_AssemblyName;
                Element = MenuBAL.FindBy(MenuInfo);
                if (Element != null && Element.Count > 0)
                {
                    ParentId = Element[0].Id;
                    MenuInfo = new CLS_MenuInfo();
                    MenuInfo.ParentId = ParentId;
                    MenuInfo.ProgramCode = m_AssemblyName;
                    MenuInfo.OptionName = OptionName;
                    Element = MenuBAL.FindBy(MenuInfo);
                    if (Element == null)
                    {
                        switch (ActionType)
                        {
                            case "EXE":
                                // An EXE option runs m_DefaultGuardataExe with Command as its
                                // arguments; formatting with "{0}" leaves the file name unchanged.
                                MenuBAL.CreateMenuOption(ParentId,
                                    OptionName, "", "EXE", string.Format("{0}", m_DefaultGuardataExe),
                                    Command, null, "", LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.ProgramName, "");

                                break;
                            case "SUBSET":
                                // A SUBSET option parses Command as an int, and a non-numeric
                                // value throws a FormatException that the catch swallows. Its
                                // image comes from converting a null image.
                                MenuBAL.CreateMenuOption(ParentId,
                                    OptionName, "", "SUBSET", System.Convert.ToInt32(Command),
                                    CLS_Image.ConvertImageToByteArray(null, ImageFormat.Png), "", LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.ProgramName, "");
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Uses the same two-step lookup as AddItemToMenu, but it creates a menu item to act as a
        /// parent, not a runnable option. Exceptions are swallowed here too.
        /// </summary>
        private void AddMenuPaper(string ParentName, string OptionName)
        {
            try
            {
                CLS_MenuInfo MenuInfo = new CLS_MenuInfo();
                CLS_MENU MenuBAL = new CLS_MENU();
                int ParentId = 0;
                List<CLS_MenuInfo> Element = new List<CLS_MenuInfo>();

                MenuInfo.OptionName = ParentName;
                MenuInfo.ProgramCode = m_AssemblyName;
                Element = MenuBAL.FindBy(MenuInfo);

                if (Element != null && Element.Count > 0)
                {
                    ParentId = Element[0].Id;
                    MenuInfo = new CLS_MenuInfo();
                    MenuInfo.ParentId = ParentId;
                    MenuInfo.ProgramCode = m_AssemblyName;
                    MenuInfo.OptionName = OptionName;
                    Element = MenuBAL.FindBy(MenuInfo);
                    if (Element == null)
                    {
                        MenuBAL.CreateMenuItem(ParentId, OptionName, "", LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties.Resources.ProgramName);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the whole ribbon table and finds the group row by Parent and m_AssemblyName,
        /// taking the group's key from column 0. If no child with Description equal to Element is
        /// under that group, it links a button (ItemType 2) to the menu option whose Opcion is
        /// Element. An empty ribbon table or a missing group adds nothing.
        /// </summary>
        private void AddItemToRibbon(string Parent, string Element)
        {
            CLS_RibbonConfiguration RibbonBAL = new CLS_RibbonConfiguration();
            CLS_RibbonConfigurationInfo RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
            int ParentId = 0;

            DataTable dtElement = new DataTable();
            dtElement = RibbonBAL.GetSimpleTable();

            if (dtElement != null && dtElement.Rows.Count > 0)
            {
                // Parent and Element are written into the filter inside single quotes, as is.
                DataRow[] objDataRows = dtElement.Select("Description = '" + Parent + "' and ProgramCode = '" + m_AssemblyName + "'");
                if (objDataRows.Length > 0)
                {
                    ParentId = Convert.ToInt32(objDataRows[0][0]);
                    DataRow[] objDataRow = dtElement.Select("Description = '" + Element + "' and ProgramCode = '" + m_AssemblyName + "' and ParentId=" + ParentId);
                    if (objDataRow.Length == 0)
                    {
                        DataTable dtAllOptionMenu = RibbonBAL.GetOptionMenu();
                        RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
                        DataRow[] objMenuOption = dtAllOptionMenu.Select("Opcion='" + Element + "'");
                        // Reads the first option row by index, so the option must already exist;
                        // an empty match throws IndexOutOfRangeException, which is not caught
                        // here.
                        int MenuOptionId = Convert.ToInt32(objMenuOption[0][0]);
                        string LasRutinas = objMenuOption[0][1].ToString();
                        RibbonConfigurationInfo.Descripcion = LasRutinas;
                        RibbonConfigurationInfo.ItemType = 2;
                        RibbonConfigurationInfo.MenuOptionId = MenuOptionId;
                        RibbonConfigurationInfo.Order = 0;
                        RibbonConfigurationInfo.ParentId = ParentId;
                        RibbonConfigurationInfo.ProgramCode = m_AssemblyName;
                        RibbonBAL.InsertChild(RibbonConfigurationInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the key of the row it inserts, or 0 when nothing is inserted, for example when
        /// the ribbon table is empty or the row already exists. A missing Parent is inserted as a
        /// top-level row, and Element is not added in that same call. Passing an empty Element only
        /// ensures the parent.
        /// </summary>
        private int AddItemToRibbonPaper(string Parent, string Element)
        {
            int Id = 0;
            CLS_RibbonConfiguration RibbonBAL = new CLS_RibbonConfiguration();
            CLS_RibbonConfigurationInfo RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
            int ParentId = 0;

            DataTable dtElement = new DataTable();
            dtElement = RibbonBAL.GetSimpleTable();

            if (dtElement != null && dtElement.Rows.Count > 0)
            {
                DataRow[] objDataRows = dtElement.Select("Description = '" + Parent + "' and ProgramCode = '" + m_AssemblyName + "'");
                if (objDataRows.Length == 0)
                {
                    RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
                    RibbonConfigurationInfo.Descripcion = Parent;
                    RibbonConfigurationInfo.ParentId = 0;
                    RibbonConfigurationInfo.Order = 0;
                    RibbonConfigurationInfo.ItemType = 0;
                    RibbonConfigurationInfo.ProgramCode = m_AssemblyName;
                    Id = RibbonBAL.InsertParent(RibbonConfigurationInfo);
                }
                else
                {
                    if (Element != "")
                    {
                        ParentId = Convert.ToInt32(objDataRows[0][0]);
                        DataRow[] objDataRow = dtElement.Select("Description = '" + Element + "' and ProgramCode = '" + m_AssemblyName + "' and ParentId=" + ParentId);
                        if (objDataRow.Length == 0)
                        {
                            RibbonConfigurationInfo = new CLS_RibbonConfigurationInfo();
                            RibbonConfigurationInfo.Descripcion = Element;
                            RibbonConfigurationInfo.ParentId = ParentId;
                            RibbonConfigurationInfo.Order = 0;
                            // Groups are stored with the same ItemType 0 as the root and are told
                            // apart only by their non-zero ParentId.
                            RibbonConfigurationInfo.ItemType = 0;
                            RibbonConfigurationInfo.ProgramCode = m_AssemblyName;
                            Id = RibbonBAL.InsertParent(RibbonConfigurationInfo);
                        }
                    }
                }
            }
            return Id;
        }

        /// <summary>
        /// Creates the index on each of the two master tables through their own business classes.
        /// </summary>
        private void CreateIndex()
        {
            CLS_Paper_BAL Paper = new CLS_Paper_BAL();
            CLS_PaperB2B_BAL PaperB2B = new CLS_PaperB2B_BAL();
            Paper.CreateMaestraSAPIndex();
            PaperB2B.CreateMaestraB2BIndex();
        }
        //Verificar TABLAS Bitacora de Exclusón y Bitácora de Modificación
        private void verifyDefaultSubset()
        {
            // One instance runs all four subset checks in turn.
            CLS_Bitacora_UpdateAndExclude_PaperBAL VeirifyDefaultSubset = new CLS_Bitacora_UpdateAndExclude_PaperBAL();
            VeirifyDefaultSubset.GetSubsetBitacoraExclusiones(); // METODO QUE VALIDA SI EXISTE LA TABLA DE BITACORA DE EXCLUSIÓN
            VeirifyDefaultSubset.GetSubsetBitacoraModificaciones(); // METODO QUE VALIDA SI EXISTE LA TABLA DE BITACORA DE MODIFICACIÓN
            VeirifyDefaultSubset.GetSubsetProveedoresPaper(); // METODO QUE VALIDA SI EXISTE LA TABLA DE PROVEEDORES
            VeirifyDefaultSubset.GetSubsetContactosPaper(); // METODO QUE VALIDA SI EXISTE LA TABLA DE CONTACTOS
        }
        /// <summary>
        /// Passes a fixed start date and DateTime.Today, so the end of the range moves with the day
        /// the method runs.
        /// </summary>
        public void UpdateIdPayment()
        {
            CLS_gMaestraSAT_DAL Paper = new CLS_gMaestraSAT_DAL();
            Paper.UpdatePaymentId(new DateTime(2017, 12, 6), DateTime.Today);
        }

        /// <summary>
        /// Delegates the related-document duplicate correction to the data layer; no work is done
        /// here.
        /// </summary>
        public void CorregirDocRel()
        {
            CLS_Paper_DAL Paper = new CLS_Paper_DAL();
            Paper.FnCorregirDuplicidadDocRel();
        }

        /// <summary>
        /// Passes year and month through without checking them, so their ranges are left to
        /// CLS_Paper_DAL.
        /// </summary>
        private void CorregirPaper(int yyyy, int mm)
        {
            CLS_Paper_DAL Paper = new CLS_Paper_DAL();
            Paper.CorregirDocumentosRelacionados(yyyy, mm);
        }
        /// <summary>
        /// Delegates to the data-layer method of the same name and is called at the end of
        /// ExecuteAssemblyBookStructure.
        /// </summary>
        private void Alter_UTILfn_Split()
        {
            CLS_Paper_DAL Paper = new CLS_Paper_DAL();
            Paper.Alter_UTILfn_Split();
        }
        #endregion
    }
}
