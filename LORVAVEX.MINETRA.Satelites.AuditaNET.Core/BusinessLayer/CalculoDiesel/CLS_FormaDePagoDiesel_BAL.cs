/*
 * Manages a catalog of diesel payment forms, where each record is a Clave code plus a Descripcion.
 * The catalog is described to the eBook framework as a book with a two-field template. Saves go to
 * insert or update depending on the record's Id, while lookups and deletes pass straight through
 * to the data-access object. GetOrCreateDefaultSubset makes sure a subset configuration bound to
 * that book exists, but it can only build one once the book is registered under BookName.
 * FillDefaultDatabase seeds a fixed list of claves that are not yet stored. Every public method
 * catches failures and throws a new Exception that keeps only the original message.
 */
using System;
using System.Data;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.CalculoDiesel;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.CalculoDiesel;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.CalculoDiesel
{
    public class CLS_FormaDePagoDiesel_BAL
    {
        /// <summary>
        /// Copied into the template's Version in GetBookStructure.
        /// </summary>
        public const string TemplateVersion = "1.0.0.1";
        /// <summary>
        /// Used as the book name, as the template description, and as the key that
        /// GetOrCreateDefaultSubset passes to CLS_Book.GetId. If it is renamed, a book already
        /// registered under the old name is no longer found, and no subset is created.
        /// </summary>
        public const string BookName = "FormaDePagoDiesel";

        /// <summary>
        /// Created once per instance in the constructor; every data call in this class goes through
        /// this single object.
        /// </summary>
        CLS_FormaDePagoDiesel_DAL FormaDePagoDieselDAL;

        public string ConnectionString { get; set; }

        /// <summary>
        /// Used both to look up the subset and as the Code of a newly created one, so a later
        /// lookup finds the subset this class saved.
        /// </summary>
        string SubsetFormaDePagoDiesel = "FormaDePagoDiesel";

        public CLS_FormaDePagoDiesel_BAL()
        {
            FormaDePagoDieselDAL = new CLS_FormaDePagoDiesel_DAL();
        }

        /// <summary>
        /// Assembles an active book and a template whose fields come from GetTemplateFields.
        /// AssemblyName is passed through unchanged to CLS_BookStructure together with the literal
        /// section name "Book".
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo book = new CLS_BookInfo();
                book.Name = BookName;
                book.Description = "Formas de pago diesel";
                book.Status = CLS_BookInfo.eStatus.Active;

                CLS_Template template = new CLS_Template();
                template.Version = TemplateVersion;
                template.Description = BookName;
                template.Fields = GetTemplateFields();

                return new CLS_BookStructure(AssemblyName, book, "Book", template);
            }
            catch (Exception ex)
            {
                // Only the message survives this rethrow, prefixed with the method name; the
                // original exception type and stack are not attached.
                throw new Exception(string.Format("GetBookStructure: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Returns a fresh collection holding exactly two entry-section ('E') fields, Clave and
        /// Descripcion, both mandatory.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFields()
        {
            CLS_Template_Field_Collection template_Fields = new CLS_Template_Field_Collection();
            CLS_Template_Fields template_Field;
            // Counter for BaseField: Clave gets 1 and Descripcion gets 2, because i++ hands out
            // the current value and then increments. A new field added after these would continue
            // at 3.
            int i = 1;

            template_Field = new CLS_Template_Fields();
            template_Field.SectionType = 'E';
            template_Field.FieldType = "CLAVE";
            template_Field.FieldName = "Clave";
            template_Field.Description = "Clave";
            // Both fields share X = 5; Descripcion sits at Y = 26, which is 21 units below Clave.
            template_Field.Coord_X = 5;
            template_Field.Coord_Y = 5;
            template_Field.isMandatory = true;
            template_Field.BaseField = i++;
            template_Field.Width = 112;
            // Clave takes tab position 0 and Descripcion 4, so tabbing visits Clave first.
            template_Field.TabIndex = 0;
            template_Fields.Add(template_Field);

            template_Field = new CLS_Template_Fields();
            template_Field.SectionType = 'E';
            template_Field.FieldType = "TEXTO";
            template_Field.FieldName = "Descripcion";
            template_Field.Description = "Descripcion";
            template_Field.Coord_X = 5;
            template_Field.Coord_Y = 26;
            template_Field.isMandatory = true;
            template_Field.BaseField = i++;
            // Only Descripcion sets a Length (250, equal to its Width); Clave sets only a Width of
            // 112.
            template_Field.Length = 250;
            template_Field.Width = 250;
            template_Field.TabIndex = 4;
            template_Fields.Add(template_Field);

            return template_Fields;
        }


        /// <summary>
        /// An Id of exactly 0 marks a new record and goes to Insert; any other Id, negative ones
        /// included, goes to Update. The DAL's int result is returned as is, and
        /// FillDefaultDatabase stores it as the new record's Id.
        /// </summary>
        public int Save(CLS_FormaDePagoDiesel_Info FormaDePagoDieselBAL)
        {
            try
            {
                if (FormaDePagoDieselBAL != null)
                {
                    if (FormaDePagoDieselBAL.Id == 0)
                    {
                        return FormaDePagoDieselDAL.Insert(FormaDePagoDieselBAL);
                    }
                    else
                    {
                        return FormaDePagoDieselDAL.Update(FormaDePagoDieselBAL);
                    }
                }
                else
                {
                    // Thrown inside the try, so the catch below re-wraps it and the caller sees
                    // "Save: " followed by this text.
                    throw new Exception("No recibí el parámetro correcto para guardar los datos.");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Save: {0}", ex.Message));
            }
        }


        /// <summary>
        /// Looks a record up by its numeric key; the DAL decides what comes back when nothing
        /// matches.
        /// </summary>
        public CLS_FormaDePagoDiesel_Info GetEntityObject(long Id)
        {
            try
            {
                return FormaDePagoDieselDAL.GetEntityObject(Id);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Builds the entity from a DataRow already read by the caller, for example a row of a
        /// listing.
        /// </summary>
        public CLS_FormaDePagoDiesel_Info GetEntityObject(DataRow Row)
        {
            try
            {
                return FormaDePagoDieselDAL.GetEntityObject(Row);
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Looks a record up by its Clave. FillDefaultDatabase treats either a null result or an Id
        /// of 0 or less as "not stored yet".
        /// </summary>
        public CLS_FormaDePagoDiesel_Info GetEntityObjectByClave(string clave)
        {
            try
            {
                return FormaDePagoDieselDAL.GetEntityObjectByClave(clave);
            }
            catch (Exception ex)
            {
                // Uses the same "GetEntityObject" prefix as the two overloads above, so the error
                // text does not tell which lookup failed.
                throw new Exception(string.Format("GetEntityObject: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Takes an int Id, while GetEntityObject takes a long; callers holding a long must narrow
        /// it.
        /// </summary>
        public void Delete(int Id)
        {
            try
            {
                FormaDePagoDieselDAL.Delete(Id);
            }
            catch (Exception ex)
            {
                // The prefix names a different method than Delete, so error messages from here
                // read as coming from that name.
                throw new Exception(string.Format("DeleteByNoDocumentoPago: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the existing subset when the configuration lookup finds one. Otherwise it
        /// creates and saves a subset sourced from this book, allowing new, edit, delete and
        /// multi-select, and showing Excel and preview buttons but not the email button. It returns
        /// null if the book is not registered yet.
        /// </summary>
        public CLS_SubsetInfo GetOrCreateDefaultSubset()
        {
            try
            {
                CLS_SubSet subsets = new CLS_SubSet();
                CLS_SubsetInfo subsetInfo = subsets.GetSubSetConfiguration(SubsetFormaDePagoDiesel);


                if (subsetInfo == null)
                {
                    CLS_Book books = new CLS_Book();
                    // A positive Id means the book exists. A result of 0 or less skips creation
                    // and falls through to the final return null, so the book has to be registered
                    // before this method can create the subset.
                    int IdFormaDePagoDiesel = books.GetId(BookName);
                    if (IdFormaDePagoDiesel > 0)
                    {
                        subsetInfo = new CLS_SubsetInfo();

                        subsetInfo.AllowNew = true;
                        subsetInfo.AllowEdit = true;
                        subsetInfo.AllowDelete = true;
                        subsetInfo.MultiSelect = true;
                        subsetInfo.Code = SubsetFormaDePagoDiesel;
                        subsetInfo.DisplayEmailButton = false;
                        subsetInfo.DisplayExcelButton = true;
                        subsetInfo.DisplayPreviewButton = true;
                        subsetInfo.SourceId = IdFormaDePagoDiesel;
                        subsetInfo.SourceType = CLS_SubsetInfo.eSubSetSourceType.Book;
                        subsetInfo.Title = "FormasdePagoDiesel";
                        // The Id returned by the save is written back so the caller receives a
                        // subset that already carries its stored key.
                        subsetInfo.Id = subsets.Save(subsetInfo);

                        return subsetInfo;
                    }
                }
                else
                {
                    return subsetInfo;
                }
            }
            catch (System.Exception ex)
            {
                // The prefix names another subset method, not this one, so messages from here
                // carry that name.
                throw new Exception(string.Format("GetOrCreateProveedoresFactorajeSubset: {0}", ex.Message));
            }

            // Reached only when no subset was found and the book Id was not positive.
            return null;
        }

        /// <summary>
        /// Seeds the catalog clave by clave in ascending order from "02" to "99", using the same
        /// lookup-then-insert step for each. Entries that already exist are left untouched, even if
        /// their Descripcion differs, so running it again adds nothing that is already stored. A
        /// failure stops the remaining claves, and the method has no rollback of its own for
        /// entries saved earlier.
        /// </summary>
        public void FillDefaultDatabase()
        {
            try
            {
                

                // The lookup uses the two-digit string form; whether "02" and "2" are treated as
                // the same record depends on the DAL's comparison.
                CLS_FormaDePagoDiesel_Info FormaDePagoDiesel = GetEntityObjectByClave("02");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "02";
                    FormaDePagoDiesel.Descripcion = "Cheque nominativo";
                    // The new entity still has Id 0 at this point, so Save routes it to Insert,
                    // and the returned value becomes its Id.
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                // The variable is reused; the lookup result replaces whatever the previous clave's
                // block left in it.
                FormaDePagoDiesel = GetEntityObjectByClave("03");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "03";
                    FormaDePagoDiesel.Descripcion = "Transferencia electrónica de fondos";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("04");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "04";
                    FormaDePagoDiesel.Descripcion = "Tarjeta de crédito";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("05");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "05";
                    FormaDePagoDiesel.Descripcion = "Monedero electrónico";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("06");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "06";
                    FormaDePagoDiesel.Descripcion = "Dinero electrónico";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                // Claves "07" and "09" to "11" are not seeded; the sequence jumps from "06" to
                // "08" and then to "12".
                FormaDePagoDiesel = GetEntityObjectByClave("08");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "08";
                    FormaDePagoDiesel.Descripcion = "Vales de despensa";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("12");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "12";
                    FormaDePagoDiesel.Descripcion = "Dación en pago";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("13");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "13";
                    FormaDePagoDiesel.Descripcion = "Pago por subrogación";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("14");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "14";
                    FormaDePagoDiesel.Descripcion = "Pago por consignación";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("15");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "15";
                    FormaDePagoDiesel.Descripcion = "Condonación";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("17");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "17";
                    FormaDePagoDiesel.Descripcion = "Compensación";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("23");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "23";
                    FormaDePagoDiesel.Descripcion = "Novación";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("24");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "24";
                    FormaDePagoDiesel.Descripcion = "Confusión";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("25");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "25";
                    FormaDePagoDiesel.Descripcion = "Remisión de deuda";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("26");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "26";
                    FormaDePagoDiesel.Descripcion = "Prescripción o caducidad";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("27");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "27";
                    FormaDePagoDiesel.Descripcion = "A satisfacción del acreedor";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("28");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "28";
                    FormaDePagoDiesel.Descripcion = "Tarjeta de débito";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("29");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "29";
                    FormaDePagoDiesel.Descripcion = "Tarjeta de servicios";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("30");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "30";
                    FormaDePagoDiesel.Descripcion = "Aplicación de anticipos";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                FormaDePagoDiesel = GetEntityObjectByClave("31");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "31";
                    FormaDePagoDiesel.Descripcion = "Intermediario pagos";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }

                // Last entry seeded; "99" is stored with the description "Por definir".
                FormaDePagoDiesel = GetEntityObjectByClave("99");
                if (FormaDePagoDiesel == null || FormaDePagoDiesel.Id <= 0)
                {
                    FormaDePagoDiesel = new CLS_FormaDePagoDiesel_Info();
                    FormaDePagoDiesel.Clave = "99";
                    FormaDePagoDiesel.Descripcion = "Por definir";
                    FormaDePagoDiesel.Id = Save(FormaDePagoDiesel);
                }
            }
            catch (Exception exc)
            {
                // Unlike the other methods, the rethrow adds no method-name prefix. Messages
                // already wrapped by Save or GetEntityObjectByClave keep their own prefixes, for
                // example "Save: ...".
                throw new Exception(exc.Message);
            }
        }
    }
}
