/*
 * Business logic for manual reconciliation of payment records (REP): it reads and saves
 * reconciliation records through a data-layer object, applies or undoes a manual reconciliation
 * over a list of payments, and describes the eBook template layout for the entity.
 * AplicarConciliacionManual and EliminarConciliacionManual run as background work and report
 * progress through callback events in the order BEGIN, then SHOWSPLASH and FORCE for each item,
 * then FINISHED, or ERROR as soon as any item throws. Both methods pair this class's Save and
 * Delete with message updates made through a CLS_PagoConciliado_BAL. ConnectionString is forwarded
 * to the data-layer object, so it must be set before any data call.
 */
using Generico = System.Collections.Generic;
using Business = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer.ERP;
using Info = LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.ERP;
using System;
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.BusinessLayer;
using System.Data;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.ERP
{
    /// <summary>
    /// CLASS_Name: CLS_ConciliacionManualREP_BAL
    /// Description: Clase de Nivel de Lógica de Negocios para el Manejo de 
    /// ConciliacionManualRelaciones
    /// </summary>
    public class CLS_ConciliacionManualREP_BAL
    {

        #region Fields

        /// <summary>
        /// One data-layer instance per business object; every read, insert, update and delete in
        /// this class goes through it.
        /// </summary>
        Business.CLS_ConciliacionManualREP_DAL ConciliacionManualRelacionesDAL = new Business.CLS_ConciliacionManualREP_DAL();
        /// <summary>
        /// Pass-through property: it keeps no value of its own and reads and writes the data-layer
        /// object's connection string.
        /// </summary>
        public string ConnectionString { get { return ConciliacionManualRelacionesDAL.ConnectionString; } set { ConciliacionManualRelacionesDAL.ConnectionString = value; } }
        /// <summary>
        /// Written into the template built by GetBookStructure as its version.
        /// </summary>
        private const string TemplateVersion = "1.0.0.4";
        public const string BookName = "ConciliacionManualREP";
        #endregion Fields

        public Info.CLS_ConciliacionManualREP_Info GetEntityObject(int Id)
        {
            try
            {
                Info.CLS_ConciliacionManualREP_Info info = ConciliacionManualRelacionesDAL.GetEntityObject(Id);
                // A record that comes back with Id 0 or less is treated the same as no record, so
                // callers only need to test for null.
                if (info != null && info.Id > 0)
                {
                    return info;
                }
                return null;
            }
            catch (Exception error)
            {
                // The original exception is replaced by a new one that carries only its message.
                throw new Exception(error.Message);
            }
        }

        public Info.CLS_ConciliacionManualREP_Info GetEntityObjectByNoDocumentoPago(string NoDocumentoPago, string UUIDPago,string Accion = "")
        {
            try
            {
                // A blank or whitespace document number returns null without querying; UUIDPago is
                // not checked here.
                if (string.IsNullOrWhiteSpace(NoDocumentoPago))
                    return null;

                return ConciliacionManualRelacionesDAL.GetEntityObjectByNoDocumentoPago(NoDocumentoPago, UUIDPago, Accion);
            }
            catch (Exception error)
            {
                throw new Exception(string.Format("GetEntityObjectByNoDocumentoPago: {0}", error.Message));
            }
        }

        /// <summary>
        /// Chooses the operation from the key: Id 0 inserts and any other Id updates. Either way it
        /// returns the data layer's result. A null argument skips both and returns 0.
        /// </summary>
        public int Save(Info.CLS_ConciliacionManualREP_Info ConciliacionManualRelacionesInfo)
        {
            try
            {
                if (ConciliacionManualRelacionesInfo != null)
                {
                    if (ConciliacionManualRelacionesInfo.Id == 0)
                    {
                        return ConciliacionManualRelacionesDAL.Insert(ConciliacionManualRelacionesInfo);
                    }
                    else
                    {
                        return ConciliacionManualRelacionesDAL.Update(ConciliacionManualRelacionesInfo);
                    }
                }
            }
            catch (Exception error)
            {
                throw new Exception(error.Message);
            }
            return 0;
        }

        public int Delete(int Id)
        {
            // Not wrapped in try/catch, so data-layer exceptions reach the caller as thrown.
            return ConciliacionManualRelacionesDAL.Delete(Id);
        }

        public void AplicarConciliacionManual(CLS_BackgroundCallBack CallBack, List<Info.CLS_ConciliacionManualREP_Info> listConciliacionManualREPInfo)
        {
            try
            {
                // If any item throws, the loop stops and the catch reports ERROR. Items already
                // processed keep their changes, because nothing is rolled back.
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "BEGIN" });
                CLS_PagoConciliado_BAL REPDAL = new CLS_PagoConciliado_BAL();
                for (int i = 0; i < listConciliacionManualREPInfo.Count; i++)
                {


                    // Both queries use the same document number and payment UUID. The payment
                    // row's current messages are stored on the record so
                    // EliminarConciliacionManual can restore them later.
                    DataTable dtPago = REPDAL.getPago(listConciliacionManualREPInfo[i].NoDocumentoPago, listConciliacionManualREPInfo[i].UUID);
                    DataTable dtFacturasPago = REPDAL.getFacturasPago(listConciliacionManualREPInfo[i].NoDocumentoPago, listConciliacionManualREPInfo[i].UUID);

                    int IdAnterior = listConciliacionManualREPInfo[i].Id;
                    // Resetting Id to 0 makes Save insert a new record instead of updating the
                    // existing one. The old Id is kept in IdAnterior and returned to the caller in
                    // the FORCE event.
                    listConciliacionManualREPInfo[i].Id = 0;
                    // Reads row 0 without checking the count; if the payment query returns no rows
                    // this throws and the run ends with an ERROR event.
                    listConciliacionManualREPInfo[i].MensajeAnterior = Convert.ToString(dtPago.Rows[0]["Mensajes"]);
                    listConciliacionManualREPInfo[i].ErrorAnterior = Convert.ToString(dtPago.Rows[0]["ErroresPago"]);

                    //Cuando la conciliacion se haya guardado previamente...(Se elimina)
                    Info.CLS_ConciliacionManualREP_Info infoPrevio = GetEntityObjectByNoDocumentoPago(listConciliacionManualREPInfo[i].NoDocumentoPago, listConciliacionManualREPInfo[i].UUID, "ELIMINADO");
                    // A previously stored record found with action "ELIMINADO" for the same
                    // payment is deleted before the new one is saved.
                    if (infoPrevio != null && infoPrevio.Id > 0)
                        Delete(infoPrevio.Id);

                    List<Info.CLS_ConciliacionManualFacturasREP_Info> Detalles = new List<Info.CLS_ConciliacionManualFacturasREP_Info>();
                    // Each invoice row first has its current Errores and Mensajes copied into a
                    // detail entry, then gets its database messages overwritten with the
                    // manual-reconciliation text. The detail list therefore holds the values from
                    // before the change.
                    foreach (DataRow drPagFac in dtFacturasPago.Rows)
                    {
                        Info.CLS_ConciliacionManualFacturasREP_Info infoFactAux = new Info.CLS_ConciliacionManualFacturasREP_Info();

                        infoFactAux.Errores = Convert.ToString(drPagFac["Errores"]);
                        infoFactAux.Mensajes = Convert.ToString(drPagFac["Mensajes"]);
                        infoFactAux.FacturaUUID = Convert.ToString(drPagFac["UUIDFactura"]);


                        REPDAL.ActualizarMensajesFacturaREPConciliado(listConciliacionManualREPInfo[i].NoDocumentoPago, listConciliacionManualREPInfo[i].UUID, infoFactAux.FacturaUUID, "OK - Conciliado Manualmente por diferencias", "OK", "1", "1");

                        Detalles.Add(infoFactAux);
                    }
                    listConciliacionManualREPInfo[i].Detalles = Detalles;
                    // The counter starts at i, so with three items the splash shows "Aplicando
                    // 0/3", "1/3" and "2/3".
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor, espere un momento", MssgDet = string.Format("Aplicando {0}/{1}", i, listConciliacionManualREPInfo.Count) });
                    // Save runs while the details still carry the invoices' previous messages; the
                    // in-memory overwrite below happens only after the save.
                    Save(listConciliacionManualREPInfo[i]);
                    // Applying passes the final flags "1","1", while EliminarConciliacionManual
                    // passes "1","0" for the same call.
                    REPDAL.ActualizarMensajesREPConciliado(listConciliacionManualREPInfo[i].NoDocumentoPago, listConciliacionManualREPInfo[i].UUID, "OK - Conciliado Manualmente por diferencias", "OK", "1", "1");

                    // Changes only the objects in memory, so the FORCE event carries details that
                    // show the new OK texts.
                    listConciliacionManualREPInfo[i].Detalles.ForEach(x =>
                    {
                        x.Errores = "OK - Conciliado Manualmente por diferencias";
                        x.Mensajes = "OK";
                    });

                    // StrValue "SI" marks an apply; EliminarConciliacionManual sends "NO".
                    // IntValue is the Id the item had before it was reinserted.
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FORCE", IntValue = IdAnterior, StrValue = "SI", MssgGral = "OK - Conciliado Manualmente por diferencias", MssgDet = "OK", Obj = listConciliacionManualREPInfo[i] });
                }
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED", MssgGral = "Proceso Finalizado Correctamente" });
            }
            catch (Exception error)
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgError = string.Format("AplicarConciliacionManual: {0}", error.Message) });
            }
        }

        /// <summary>
        /// Undoes a manual reconciliation for each item. It loads the stored record with action
        /// "FORZADO", replaces it with a fresh copy that takes the caller's Accion and Descripcion,
        /// and writes the saved previous messages back to the payment and its invoices.
        /// </summary>
        public void EliminarConciliacionManual(CLS_BackgroundCallBack CallBack, List<Info.CLS_ConciliacionManualREP_Info> listConciliacionManualREPInfo)
        {
            try
            {
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "BEGIN" });
                CLS_PagoConciliado_BAL REPDAL = new CLS_PagoConciliado_BAL();
                for (int i = 0; i < listConciliacionManualREPInfo.Count; i++)
                {
                    int IdAnterior = listConciliacionManualREPInfo[i].Id;
                    // If no "FORZADO" record exists, infoPrevio is null; the Delete below then
                    // throws, and the run ends with an ERROR event.
                    Info.CLS_ConciliacionManualREP_Info infoPrevio = GetEntityObjectByNoDocumentoPago(listConciliacionManualREPInfo[i].NoDocumentoPago, listConciliacionManualREPInfo[i].UUID, "FORZADO");

                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "SHOWSPLASH", MssgGral = "Por favor, espere un momento", MssgDet = string.Format("Aplicando {0}/{1}", i, listConciliacionManualREPInfo.Count) });

                    // Deleting and then saving with Id 0 makes Save insert a new row instead of
                    // updating the stored one.
                    Delete(infoPrevio.Id);
                    infoPrevio.Id = 0;

                    infoPrevio.Accion = listConciliacionManualREPInfo[i].Accion;
                    infoPrevio.Descripcion = listConciliacionManualREPInfo[i].Descripcion;

                    Save(infoPrevio);

                    // MensajeAnterior and ErrorAnterior were stored when the reconciliation was
                    // applied, so the payment row gets back the texts it had before.
                    REPDAL.ActualizarMensajesREPConciliado(infoPrevio.NoDocumentoPago, infoPrevio.UUID, infoPrevio.MensajeAnterior, infoPrevio.ErrorAnterior, "1", "0");

                    // Each stored detail holds an invoice's messages from before the apply, so
                    // looping over them restores every invoice that was recorded.
                    foreach (Info.CLS_ConciliacionManualFacturasREP_Info Var in infoPrevio.Detalles)
                        REPDAL.ActualizarMensajesFacturaREPConciliado(infoPrevio.NoDocumentoPago, infoPrevio.UUID, Var.FacturaUUID, Var.Mensajes, Var.Errores, "1", "0");

                    // Puts the reinserted record back into the caller's list, so the list holds
                    // the new record after the run.
                    listConciliacionManualREPInfo[i] = infoPrevio;
                    CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FORCE", IntValue = IdAnterior, StrValue = "NO", MssgGral = infoPrevio.MensajeAnterior, MssgDet = infoPrevio.ErrorAnterior, Obj = listConciliacionManualREPInfo[i] });
                }
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "FINISHED", MssgGral = "Proceso Finalizado Correctamente" });
            }
            catch (Exception error)
            {
                // Errors from this method are reported with the prefix "conciliarPago:".
                CallBack.FireEvent(new CLS_BackgroundResponseInfo() { StepCustom = "ERROR", MssgError = string.Format("conciliarPago: {0}", error.Message) });
            }
        }

        public DataSet getHistorialConciliacion(string NoDocumentoPago, string UUIDPagoSAT)
        {
            try
            {
                // Returns the data layer's DataSet unchanged; this method adds nothing but the
                // error prefix.
                DataSet dsConciliacion = ConciliacionManualRelacionesDAL.getHistorialConciliacion(NoDocumentoPago, UUIDPagoSAT);
                return dsConciliacion;
            }
            catch (Exception error)
            {
                throw new Exception(string.Format("getHistorialConciliacion: {0}", error.Message));
            }
        }


        #region "Plantilla Excel (Book) = eBook"

        /// <summary>
        /// Builds the eBook description for this entity. The book and its template both take
        /// BookName as name and description, the template gets the fields from
        /// GetTemplateFieldCollection and TemplateVersion, and AssemblyName is passed through.
        /// </summary>
        public CLS_BookStructure GetBookStructure(string AssemblyName)
        {
            try
            {
                CLS_BookInfo book = new CLS_BookInfo(); ;
                book.Description = BookName;
                book.IsForModule = true;
                book.Name = BookName;
                CLS_Template plantilla = new CLS_Template();
                plantilla.Description = BookName;
                plantilla.Fields = GetTemplateFieldCollection();
                plantilla.Version = TemplateVersion;
                // The third argument is a fixed literal and does not come from BookName.
                return new CLS_BookStructure(AssemblyName, book, "ConciliacionManualRelaciones", plantilla);
            }
            catch (Exception error)
            {
                throw new Exception(string.Format("GetBookStructure:  {0}", error.Message));
            }
        }

        /// <summary>
        /// Builds the template fields: six header fields (section "E") for the reconciliation
        /// record, followed by three detail fields (section "D") for each invoice.
        /// </summary>
        public CLS_Template_Field_Collection GetTemplateFieldCollection()
        {
            CLS_Template_Field_Collection collection = new CLS_Template_Field_Collection();
            CLS_Template_Fields field;

            field = new CLS_Template_Fields();
            // The first three header fields set layout, width, default and read-only explicitly.
            // Those from ErrorAnterior on set only length, mandatory flag, tab index and position.
            field.SectionType = char.Parse("E");
            field.FieldType = "TEXTO";
            field.FieldName = "NoDocumentoPago";
            field.Description = "NoDocumentoPago";
            field.Coord_X = 5;
            // Header fields sit in one column at X 5, each 20 units below the one before: Y runs
            // 5, 25, 45, 65, 85, 105.
            field.Coord_Y = 5;
            field.Hide = false;
            field.Length = 200;
            field.BaseField = 0;
            field.isMandatory = true;
            field.Read_Only = false;
            field.DefaultValue = "";
            field.Width = 112;
            field.TabIndex = 0;
            collection.Add(field);

            field = new CLS_Template_Fields();
            field.SectionType = char.Parse("E");
            field.FieldType = "TEXTO";
            field.FieldName = "UUID";
            field.Description = "UUID";
            field.Coord_X = 5;
            field.Coord_Y = 25;
            field.Hide = false;
            field.Length = 200;
            field.BaseField = 0;
            field.isMandatory = true;
            field.Read_Only = false;
            field.DefaultValue = "";
            field.Width = 112;
            field.TabIndex = 5;
            collection.Add(field);

            field = new CLS_Template_Fields();
            field.SectionType = char.Parse("E");
            field.FieldType = "TEXTO";
            field.FieldName = "Descripcion";
            field.Description = "Descripcion";
            field.Coord_X = 5;
            field.Coord_Y = 45;
            field.Hide = false;
            field.Length = 250;
            field.BaseField = 0;
            // Descripcion is the only header field that is not mandatory.
            field.isMandatory = false;
            field.Read_Only = false;
            field.DefaultValue = "";
            field.Width = 112;
            field.TabIndex = 10;
            collection.Add(field);

            field = new CLS_Template_Fields();
            field.SectionType = char.Parse("E");
            field.FieldType = "TEXTO";
            field.FieldName = "ErrorAnterior";
            field.Description = "Errores";
            // The message and error fields allow 8000 characters, far more than the 200 used for
            // the keys.
            field.Length = 8000;
            field.isMandatory = true;
            field.TabIndex = 11;
            field.Coord_X = 5;
            field.Coord_Y = 65;
            collection.Add(field);

            field = new CLS_Template_Fields();
            field.SectionType = char.Parse("E");
            field.FieldType = "TEXTO";
            field.FieldName = "MensajeAnterior";
            field.Description = "Mensajes";
            field.Length = 8000;
            field.isMandatory = true;
            field.TabIndex = 12;
            field.Coord_X = 5;
            field.Coord_Y = 85;
            collection.Add(field);

            field = new CLS_Template_Fields();
            field.SectionType = char.Parse("E");
            field.FieldType = "TEXTO";
            field.FieldName = "Accion";
            field.Description = "Accion";
            field.Length = 50;
            field.isMandatory = true;
            field.TabIndex = 12;
            field.Coord_X = 5;
            field.Coord_Y = 105;
            collection.Add(field);

            field = new CLS_Template_Fields();
            // Detail fields set no coordinates, so their placement is left to the template's
            // defaults.
            field.SectionType = char.Parse("D");
            field.FieldType = "TEXTO";
            field.FieldName = "FacturaUUID";
            field.Description = "UUID Factura";
            field.Length = 8000;
            field.isMandatory = true;
            field.TabIndex = 10;
            collection.Add(field);

            field = new CLS_Template_Fields();
            field.SectionType = char.Parse("D");
            field.FieldType = "TEXTO";
            field.FieldName = "Error";
            field.Description = "Errores";
            field.Length = 8000;
            field.isMandatory = true;
            field.TabIndex = 11;
            collection.Add(field);

            field = new CLS_Template_Fields();
            field.SectionType = char.Parse("D");
            field.FieldType = "TEXTO";
            field.FieldName = "Mensaje";
            field.Description = "Mensajes";
            field.Length = 8000;
            field.isMandatory = true;
            field.TabIndex = 12;
            collection.Add(field);

            return collection;
        }


        #endregion

    }
}
