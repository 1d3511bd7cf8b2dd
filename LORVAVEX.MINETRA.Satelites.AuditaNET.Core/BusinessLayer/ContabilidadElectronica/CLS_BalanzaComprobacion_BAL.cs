/*
 * Registers the 'Aud_BalanzaComprobacion' book and its report, and saves and deletes its records.
 * GetBookStructure wraps the field list from GetTemplateFields in an active book with a fixed
 * template version. Save and Delete pass straight through to a CLS_BalanzaComprobacion_DAL created
 * in the constructor, and ConnectionString reads and writes that same instance.
 * GetOrCreateReportBalanzaComprobacion registers a report with year and month questions. Before
 * saving, it calls GetOrCreateHelpAnios and GetOrCreateHelpMeses so each question can point at a
 * lookup help, inserting a help when none matches. GetBookStructure, GetTemplateFields, Save,
 * Delete and the report method rethrow failures as a new Exception whose message is prefixed with
 * the method name.
 */
using System;
using System.Collections.Generic;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ContabilidadElectronica;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ContabilidadElectronica;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ContabilidadElectronica
{
    public class CLS_BalanzaComprobacion_BAL
    {
        /// <summary>
        /// Stamped on the template built by GetBookStructure, which also reuses BookName as the
        /// template's Description.
        /// </summary>
        public const string TemplateVersion = "1.0.0.0";
        public const string BookName = "Aud_BalanzaComprobacion";
        /// <summary>
        /// Created once in the constructor and shared by Save, Delete and ConnectionString, so a
        /// connection string set through the property is the one those calls use.
        /// </summary>
        CLS_BalanzaComprobacion_DAL BalanzaComprobacionDAL;

        /// <summary>
        /// The report is both looked up and saved under this one name, which is how a later run
        /// finds the report an earlier run created.
        /// </summary>
        public const string ReportBalanzaComprobacion = "Reporte_BalanzaDeComprobacionSAT";

        /// <summary>
        /// No copy of the value is kept in this class; reading after a set returns whatever the DAL
        /// now holds.
        /// </summary>
        public string ConnectionString 
        { 
            get { 
                return BalanzaComprobacionDAL.ConnectionString; 
            } 
            set {
                BalanzaComprobacionDAL.ConnectionString = value;
            }
        }

        public CLS_BalanzaComprobacion_BAL()
	    {
		    BalanzaComprobacionDAL = new CLS_BalanzaComprobacion_DAL();
	    }


        /// <summary>
        /// Each call builds fresh objects: an active book named BookName plus a template whose
        /// fields come from GetTemplateFields. AssemblyName goes to CLS_BookStructure unchanged,
        /// together with the literal "Book".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo BookInfo = new CLS_BookInfo();
                BookInfo.Name = BookName;
                BookInfo.Description = "Book Balanza de comprobación";
                BookInfo.Status = CLS_BookInfo.eStatus.Active;

                CLS_Template Template = new CLS_Template();
                Template.Version = TemplateVersion;
                Template.Description = BookName;
                Template.Fields = GetTemplateFields();

                return new CLS_BookStructure(AssemblyName, BookInfo, "Book", Template);
            }
            catch(Exception ex)
            {
                // Only the inner message survives, prefixed with the method name; a failure in
                // GetTemplateFields therefore surfaces as 'GetBookStructure: GetTemplateFields:
                // ...'.
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Returns a new collection on every call: nine section 'E' fields followed by five section
        /// 'D' fields, in the order of the Add calls.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            try
            {


                CLS_Template_Field_Collection Fields = new CLS_Template_Field_Collection();

                CLS_Template_Fields Field = null;




                // Every section 'E' field sits at Coord_Y 0 with Width 112, and Coord_X steps by
                // 25 from 5 (5, 30, 55, ... 205). Inserting or removing one means shifting the X
                // of those after it to keep that spacing.
                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "NUMERO";
                Field.FieldName = "AnioSAT";
                Field.Description = "Año SAT";
                Field.Coord_Y = 0;
                Field.Coord_X = 5;
                Field.TabIndex = 36;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "MesSAT";
                Field.Description = "Mes SAT";
                Field.Coord_Y = 0;
                Field.Coord_X = 30;
                Field.TabIndex = 36;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                // The first two fields use TabIndex 36 and leave Length unset. From here on, each
                // 'E' field uses TabIndex 0 and sets Length explicitly.
                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "TipoEnvio";
                Field.Description = "Tipo de Envio";
                Field.Coord_Y = 0;
                Field.Coord_X = 55;
                Field.TabIndex = 0;
                Field.Length = 50;
                Field.Width = 112;
                Field.ActualizaChecka = true;

                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "RFC";
                Field.Description = "RFC";
                Field.Coord_Y = 0;
                Field.Coord_X = 80;
                Field.TabIndex = 0;
                Field.Length = 20;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "Version";
                Field.Description = "Versión";
                Field.Coord_Y = 0;
                Field.Coord_X = 105;
                Field.TabIndex = 0;
                Field.Length = 50;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                // noCertificado, Certificado and Sello share Length 4000; XMLSAT below is the only
                // field given 8000.
                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "noCertificado";
                Field.Description = "Número de Certificado";
                Field.Coord_Y = 0;
                Field.Coord_X = 130;
                Field.TabIndex = 0;
                Field.Length = 4000;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "Certificado";
                Field.Description = "Certificado";
                Field.Coord_Y = 0;
                Field.Coord_X = 155;
                Field.TabIndex = 0;
                Field.Length = 4000;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "Sello";
                Field.Description = "Sello";
                Field.Coord_Y = 0;
                Field.Coord_X = 180;
                Field.TabIndex = 0;
                Field.Length = 4000;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'E';
                Field.FieldType = "TEXTO";
                Field.FieldName = "XMLSAT";
                Field.Description = "XML SAT";
                Field.Coord_Y = 0;
                Field.Coord_X = 205;
                Field.TabIndex = 0;
                Field.Length = 8000;
                Field.Width = 112;
                Field.ActualizaChecka = true;
                Fields.Add(Field);







                // Section 'D' fields set no coordinates, width or length, only TabIndex, which
                // rises by 25 from 230 to 330 across the five fields.
                Field = new CLS_Template_Fields();
                Field.SectionType = 'D';
                Field.FieldType = "NUMERO";
                Field.FieldName = "Debe";
                Field.Description = "Debe";
                Field.TabIndex = 230;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'D';
                Field.FieldType = "NUMERO";
                Field.FieldName = "Haber";
                Field.Description = "Haber";
                Field.TabIndex = 255;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'D';
                Field.FieldType = "NUMERO";
                Field.FieldName = "SaldoIni";
                Field.Description = "Saldo Inicial";
                Field.TabIndex = 280;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'D';
                Field.FieldType = "NUMERO";
                Field.FieldName = "SaldoFin";
                Field.Description = "Saldo Final";
                Field.TabIndex = 305;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                Field = new CLS_Template_Fields();
                Field.SectionType = 'D';
                Field.FieldType = "TEXTO";
                Field.FieldName = "NumCta";
                Field.Description = "Número de cuenta";
                Field.TabIndex = 330;
                Field.ActualizaChecka = true;
                Fields.Add(Field);

                return Fields;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetTemplateFields: {0}", ex.Message));
            }
        }
        
        /// <summary>
        /// Update versus insert is decided by Id alone: any Id above zero goes to Update, so an Id
        /// of 0 or below always inserts. The DAL's int result is returned unchanged.
        /// </summary>
        public int Save(CLS_BalanzaComprobacion_v1_3.Balanza BalanzaInfo)
        {
            try
            {
                if (BalanzaInfo.Id > 0)
                    return BalanzaComprobacionDAL.Update(BalanzaInfo);

                return BalanzaComprobacionDAL.Insert(BalanzaInfo);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Save: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Removal is keyed only by year and month. Nothing here checks the arguments, so a null or
        /// empty Mes reaches the DAL as given.
        /// </summary>
        public void Delete(int Anio, string Mes)
        {
            try
            {
                BalanzaComprobacionDAL.Delete(Anio, Mes);
            }
            catch(Exception ex)
            {
                throw new Exception(string.Format("Delete: {0}", ex.Message));
            }
        }



        /// <summary>
        /// Looks up the report by ReportBalanzaComprobacion. An existing report whose
        /// ActualizarPorChk is false is returned by Id and left untouched. Otherwise the name,
        /// description, type, SQL and both questions are written over and saved, and Report.Save's
        /// result is returned.
        /// </summary>
        public int GetOrCreateReportBalanzaComprobacion()
        {
            try
            {
                CLS_ReportBAL Report = new CLS_ReportBAL();
                CLS_ReportInfo ReportInfo = Report.GetReport(ReportBalanzaComprobacion);

                // A null result and an Id of 0 or less both count as missing; the new report gets
                // ActualizarPorChk true. Example: a stored report with Id 7 and the flag false
                // returns 7 at once, while the same report with the flag true falls through and is
                // rewritten.
                if (ReportInfo == null ||
                    ReportInfo.Id <= 0)
                {
                    ReportInfo = new CLS_ReportInfo();
                    ReportInfo.ActualizarPorChk = true;
                }
                else
                    if (!ReportInfo.ActualizarPorChk)
                        return ReportInfo.Id;

                ReportInfo.Name = ReportBalanzaComprobacion;
                ReportInfo.Description = "Reporte de balanza de comprobacion de la contabilidad electronica SAT";
                ReportInfo.ReportType = CLS_ReportInfo.eReportType.PERU_ZINC;
                // The SQL text comes from a project resource, so changing that resource alters a
                // stored report only when this method next rewrites it.
                ReportInfo.SQLStatement = Properties.Resources.usp_RPT_REPORTE_BALANZADECOMPROBACIONSAT.ToString(); ;


                // The question list is rebuilt from scratch on each call and handed to Report.Save
                // along with the report.
                List<CLS_ReportQuestionInfo> Questions = new List<CLS_ReportQuestionInfo>();

                // Year question: bound to @ANIO, mandatory, numeric, compared with '='.
                CLS_ReportQuestionInfo ReportQuestion = new CLS_ReportQuestionInfo();
                ReportQuestion.FilterName = "@ANIO";
                ReportQuestion.FilterPrompt = "Año";
                ReportQuestion.FieldType = "NUMERO";
                ReportQuestion.CompareOperator = "=";
                ReportQuestion.Obligatorio = true;
                // Busco el help al que hace refencia la pregunta
                // en caso de que el help no exista se crea
                ReportQuestion.HelpId = GetOrCreateHelpAnios();

                // When the years book has no header table, GetOrCreateHelpAnios returns 0, and the
                // question is saved with HelpId 0.
                Questions.Add(ReportQuestion);

                // Mirrors the year question but binds @MES and takes its help from
                // GetOrCreateHelpMeses.
                ReportQuestion = new CLS_ReportQuestionInfo();
                ReportQuestion.FilterName = "@MES";
                ReportQuestion.FilterPrompt = "Mes";
                ReportQuestion.FieldType = "NUMERO";
                ReportQuestion.CompareOperator = "=";
                ReportQuestion.Obligatorio = true;
                // Busco el help al que hace refencia la pregunta
                // en caso de que el help no exista se crea
                ReportQuestion.HelpId = GetOrCreateHelpMeses();

                Questions.Add(ReportQuestion);

                // Both helps are inserted before this save, so if the save fails, those new helps
                // remain without the report.
                return Report.Save(ReportInfo, Questions);
            }
            catch(Exception ex)
            {
                // Same rethrow pattern; the prefix here includes the parentheses of the method
                // name.
                throw new Exception(string.Format("GetOrCreateReportBalanzaComprobacion(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Obtiene o crea el Help de Años
        /// </summary>
        public int GetOrCreateHelpAnios()
        {
            // Resolves the table behind the years book. A null or empty name skips lookup and
            // insertion entirely, and the method returns 0.
            CLS_AniosBAL AniosBAL = new CLS_AniosBAL();
            CLS_MAESTRA MaestraDAL = new CLS_MAESTRA();
            string TableName = MaestraDAL.GetHeaderTableName(AniosBAL.BookName);
            int AniosHelpId = 0;

            if (!string.IsNullOrEmpty(TableName))
            {
                CLS_HELP HelpDAL = new CLS_HELP();

                // The filter carries only Description when FindBy runs. When several helps come
                // back, the first one's Id is used.
                CLS_TabEstInfo HelpFilter = new CLS_TabEstInfo();
                HelpFilter.Description = "AYUDA-Anios";
                List<CLS_TabEstInfo> Helps = HelpDAL.FindBy(HelpFilter);
                if (Helps != null && Helps.Count > 0)
                {
                    AniosHelpId = Helps[0].Id;
                }
                else
                {
                    // The same filter object becomes the record to insert, so the new help keeps
                    // the Description the lookup was given, and a later call with that filter can
                    // match it instead of inserting again.
                    HelpFilter.Field1 = "NumeroAnio";
                    // Code joins 'AF4-' with the book id found for the table; for example, book id
                    // 12 gives 'AF4-12'.
                    HelpFilter.Code = string.Format("AF4-{0}", MaestraDAL.GetBookIdbyTableName(TableName));
                    HelpFilter.Header1 = "NumeroAnio";
                    HelpFilter.TableName = TableName;

                    // Insert is called through the CLS_TAB_EST type. Its result is stored on the
                    // filter and becomes the returned help id.
                    HelpFilter.Id = ((CLS_TAB_EST)HelpDAL).Insert(HelpFilter);

                    AniosHelpId = HelpFilter.Id;
                }
            }

            return AniosHelpId;
        }

        /// <summary>
        /// Obtiene o crea el Help de Meses
        /// </summary>
        public int GetOrCreateHelpMeses()
        {
            // Same flow as GetOrCreateHelpAnios, applied to the months book and its 'AYUDA-Meses'
            // help. A newly created help gets two field and header columns, number and name,
            // instead of one.
            CLS_MesesBAL MesesBAL = new CLS_MesesBAL();
            CLS_MAESTRA MaestraDAL = new CLS_MAESTRA();
            string TableName = MaestraDAL.GetHeaderTableName(MesesBAL.BookName);
            int MesesHelpId = 0;

            if (!string.IsNullOrEmpty(TableName))
            {
                CLS_HELP HelpDAL = new CLS_HELP();

                CLS_TabEstInfo HelpFilter = new CLS_TabEstInfo();
                HelpFilter.Description = "AYUDA-Meses";
                List<CLS_TabEstInfo> Helps = HelpDAL.FindBy(HelpFilter);
                if (Helps != null && Helps.Count > 0)
                {
                    MesesHelpId = Helps[0].Id;
                }
                else
                {
                    HelpFilter.Field1 = "NumeroMes";
                    HelpFilter.Field2 = "NombreMes";
                    HelpFilter.Code = string.Format("AF4-{0}", MaestraDAL.GetBookIdbyTableName(TableName));
                    HelpFilter.Header1 = "NumeroMes";
                    HelpFilter.Header2 = "NombreMes";
                    HelpFilter.TableName = TableName;

                    HelpFilter.Id = ((CLS_TAB_EST)HelpDAL).Insert(HelpFilter);

                    MesesHelpId = HelpFilter.Id;
                }
            }

            return MesesHelpId;
        }
    }
}
