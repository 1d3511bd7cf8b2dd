/*
 * Turns parsed CFDI invoices into DataTable rows. The Load_ methods append catalog rows for
 * clients, suppliers, employees, products and payroll concepts to the shared dataAditionals
 * DataSet, while GetNominaBookDataSet_List builds one payroll table per receipt from CFD 3.2
 * payroll data. Each Load_ method acts only when its origen argument equals one exact
 * import-origin string and otherwise returns without writing anything, so a caller can run all of
 * them for every invoice and let the origin pick the target tables. AddBookAditionalToImport
 * records which book is imported, under what generated temporary name, with which key fields and
 * whether to overwrite. FillRowInfo supplies the header and totals shared by every payroll
 * movement row, and its callers then set the columns specific to each movement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CFDLib.Entities;
using CFDlibSerializer.Entities.Cfd32;
using NominaEntity = CFDLib.Entities.NominaEntity;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        #region Fill Aditionals 2022
        /// <summary>
        /// Adds one eProductTrabajador row per payroll concept of a CFDI 3.3 payroll receipt, so
        /// the concept catalog gets perceptions (P), their overtime entries (H), deductions (D) and
        /// incapacities (I). Every row gets Medida "Servicio" and ValorUnitario 0, because these
        /// rows name concepts rather than priced items. Rows are not checked for duplicates, so a
        /// concept that appears on many receipts is added once per receipt.
        /// </summary>
        private void Load_eEmployeeConcept_33(DataSet Ds, CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante33, string origen)
        {
            try
            {
                // The comparison is exact and case-sensitive, accent included; any other origin,
                // or a null one, leaves the tables untouched.
                if (origen == "Recibos de Nómina")
                {
                    // When no payroll object can be built from the DataSet and invoice, nothing is
                    // added.
                    var Nomina = CreateNomina12Object3_3(Ds, Comprobante33);

                    if (Nomina != null)
                    {
                        if (Nomina.Percepciones != null && Nomina.Percepciones.Percepciones != null && Nomina.Percepciones.Percepciones.Count > 0)
                        {
                            foreach (CFDLib.Entities.Complementos.Nomina12.PercepcionEntity Elem in Nomina.Percepciones.Percepciones)
                            {
                                // Tables["eProductTrabajador"] returns null if the table is
                                // missing, which would raise a NullReferenceException here that
                                // the catch below rewraps.
                                var DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                DsAditional["Clave"] = Elem.Clave;
                                DsAditional["Descripcion"] = Elem.Concepto;
                                DsAditional["Medida"] = "Servicio";
                                DsAditional["CodigoProducto"] = "P";
                                DsAditional["ValorUnitario"] = 0;
                                DsAditional.Table.Rows.Add(DsAditional);
                                // Overtime rows are added right after the perception that holds
                                // them, with TipoHoras used for both Clave and Descripcion. For
                                // example, a perception with two overtime entries yields the order
                                // P, H, H.
                                if (Elem.HorasExtra != null && Elem.HorasExtra.Count > 0)
                                {
                                    foreach (var HoraExtra in Elem.HorasExtra)
                                    {
                                        DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                        DsAditional["Clave"] = HoraExtra.TipoHoras;
                                        DsAditional["Descripcion"] = HoraExtra.TipoHoras;
                                        DsAditional["Medida"] = "Servicio";
                                        DsAditional["CodigoProducto"] = "H";
                                        DsAditional["ValorUnitario"] = 0;
                                        DsAditional.Table.Rows.Add(DsAditional);
                                    }
                                }
                            }
                        }

                        // Deductions are added only after every perception and its overtime rows.
                        if (Nomina.Deducciones != null && Nomina.Deducciones.Deducciones != null && Nomina.Deducciones.Deducciones.Count > 0)
                        {
                            foreach (CFDLib.Entities.Complementos.Nomina12.DeduccionEntity Elem in Nomina.Deducciones.Deducciones)
                            {
                                var DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                DsAditional["Clave"] = Elem.Clave;
                                DsAditional["Descripcion"] = Elem.Concepto;
                                DsAditional["Medida"] = "Servicio";
                                DsAditional["CodigoProducto"] = "D";
                                DsAditional["ValorUnitario"] = 0;
                                DsAditional.Table.Rows.Add(DsAditional);
                            }
                        }
                        // For incapacities, TipoIncapacidad is the only identifying value, so it
                        // fills both Clave and Descripcion.
                        if (Nomina.Incapacidades != null && Nomina.Incapacidades.Count > 0)
                        {
                            foreach (CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity Elem in Nomina.Incapacidades)
                            {
                                var DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                DsAditional["Clave"] = Elem.TipoIncapacidad;
                                DsAditional["Descripcion"] = Elem.TipoIncapacidad;
                                DsAditional["Medida"] = "Servicio";
                                DsAditional["CodigoProducto"] = "I";
                                DsAditional["ValorUnitario"] = 0;
                                DsAditional.Table.Rows.Add(DsAditional);
                            }
                        }
                    }
                }
            }
            catch(Exception mm)
            {
                // Wraps the error in a plain Exception carrying only the message, so callers see
                // neither the original exception type nor its stack trace.
                throw new Exception(mm.Message);
            }
        }

        /// <summary>
        /// Adds one eClient row from the CFDI 4.0 receiver when importing clients. Nombre fills
        /// both RazonSocial and NombreComercial, because the invoice carries a single name for the
        /// receiver.
        /// </summary>
        private void Load_eClient_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Clientes")
                {
                    var DsAditional = dataAditionals.Tables["eClient"].NewRow();
                    DsAditional["RFC"] = Comprobante40.Receptor.Rfc;
                    DsAditional["RazonSocial"] = Comprobante40.Receptor.Nombre;
                    DsAditional["NombreComercial"] = Comprobante40.Receptor.Nombre;
                    DsAditional["UsoCFDI"] = Comprobante40.Receptor.UsoCFDI;
                    DsAditional["NumRegIdTrib"] = Comprobante40.Receptor.NumRegIdTrib;
                    DsAditional["ResidenciaFiscal"] = Comprobante40.Receptor.ResidenciaFiscal;
                    DsAditional["RegimenFiscalReceptor"] = Comprobante40.Receptor.RegimenFiscalReceptor;
                    DsAditional.Table.Rows.Add(DsAditional);

                }
            }
            catch(Exception eee)
            {
                throw new Exception(eee.Message);
            }
        }
        /// <summary>
        /// Adds one eSupplier row from the CFDI 4.0 issuer when importing suppliers. The issuer's
        /// RegimenFiscal is stored in the column named RegimenFiscalReceptor.
        /// </summary>
        private void Load_eSupplier_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, string origen)
        {

            try
            {
                if (origen == "Proveedores")
                {
                    var DsAditional = dataAditionals.Tables["eSupplier"].NewRow();
                    DsAditional["RFC"] = Comprobante40.Emisor.Rfc;
                    DsAditional["RazonSocial"] = Comprobante40.Emisor.Nombre;
                    DsAditional["NombreComercial"] = Comprobante40.Emisor.Nombre;
                    DsAditional["RegimenFiscalReceptor"] = Comprobante40.Emisor.RegimenFiscal;
                    DsAditional.Table.Rows.Add(DsAditional);
                }

            }
            catch (Exception ee)
            {
                throw new Exception(ee.Message);
            }
        }
        /// <summary>
        /// Adds one eEmployee row per CFDI 4.0 payroll receipt. The person's RFC and name come from
        /// the invoice receiver, while the employment details (number, CURP, contract, salary,
        /// bank) come from the payroll complement's Receptor. The company columns RFCEmpresa and
        /// RazonSocial are taken from the invoice issuer.
        /// </summary>
        private void Load_eEmployee_40(DataSet Ds, CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    // A null payroll object means no employee row is added, even though the origin
                    // matched.
                    var Nomina = CreateNomina12Object4_0(Ds, Comprobante40);

                    if (Nomina != null)
                    {
                        var DsAditional = dataAditionals.Tables["eEmployee"].NewRow();
                        DsAditional["RFC"] = Comprobante40.Receptor.Rfc;
                        DsAditional["Nombre"] = Comprobante40.Receptor.Nombre;
                        DsAditional["NumEmpleado"] = Nomina.Receptor.NumEmpleado;
                        DsAditional["Curp"] = Nomina.Receptor.Curp;
                        DsAditional["Departamento"] = Nomina.Receptor.Departamento;
                        DsAditional["Puesto"] = Nomina.Receptor.Puesto;
                        // The property name on the payroll side contains a diaeresis (Antigüedad),
                        // while the column name does not.
                        DsAditional["Antiguedad"] = Nomina.Receptor.Antigüedad;
                        DsAditional["NumSeguridadSocial"] = Nomina.Receptor.NumSeguridadSocial;
                        DsAditional["RiesgoPuesto"] = Nomina.Receptor.RiesgoPuesto;
                        DsAditional["TipoRegimen"] = Nomina.Receptor.TipoRegimen;
                        DsAditional["TipoJornada"] = Nomina.Receptor.TipoJornada;
                        DsAditional["TipoContrato"] = Nomina.Receptor.TipoContrato;
                        DsAditional["Sindicalizado"] = Nomina.Receptor.Sindicalizado;
                        // This is the only value routed through ValidDate; every other field is
                        // copied as it stands.
                        DsAditional["FechaInicioRelLaboral"] = ValidDate(Nomina.Receptor.FechaInicioRelLaboral);
                        DsAditional["PeriodicidadPago"] = Nomina.Receptor.PeriodicidadPago;
                        DsAditional["SalarioBaseCotApor"] = Nomina.Receptor.SalarioBaseCotApor;
                        DsAditional["SalarioDiarioIntegrado"] = Nomina.Receptor.SalarioDiarioIntegrado;
                        DsAditional["CuentaBancaria"] = Nomina.Receptor.CuentaBancaria;
                        DsAditional["Banco"] = Nomina.Receptor.Banco;
                        DsAditional["ClaveEntFed"] = Nomina.Receptor.ClaveEntFed;
                        DsAditional["RFCEmpresa"] = Comprobante40.Emisor.Rfc;
                        DsAditional["RazonSocial"] = Comprobante40.Emisor.Nombre;
                        DsAditional["MetodoDePago"] = Comprobante40.MetodoPago;
                        // Every new employee row starts with EstatusMigracionEspirit set to 0.
                        DsAditional["EstatusMigracionEspirit"] = 0;
                        DsAditional.Table.Rows.Add(DsAditional);
                    }
                }
            }
            catch (Exception eee)
            {
                throw new Exception(eee.Message);
            }
        }
        /// <summary>
        /// Adds one eProduct row per invoice concept when importing clients, so a single invoice
        /// with N concepts adds N rows, duplicates included.
        /// </summary>
        private void Load_eProduct_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, string origen)
        {

            try
            {
                if (origen == "Clientes")
                {
                    foreach (var Conceptos in Comprobante40.Conceptos)
                    {
                        var DsAditional = dataAditionals.Tables["eProduct"].NewRow();
                        // NoIdentificacion is trimmed when it holds any non-blank text, and
                        // otherwise replaced by "Sin Clasificar". For example, "  A12 " becomes
                        // "A12", while null or "   " becomes "Sin Clasificar". Descripcion and
                        // Unidad are copied without trimming.
                        DsAditional["Clave"] = (!string.IsNullOrWhiteSpace(Conceptos.NoIdentificacion)) ? Conceptos.NoIdentificacion.Trim() : "Sin Clasificar";
                        DsAditional["Descripcion"] = Conceptos.Descripcion;
                        DsAditional["Medida"] = Conceptos.Unidad;
                        DsAditional["ValorUnitario"] = Conceptos.ValorUnitario;
                        DsAditional.Table.Rows.Add(DsAditional);
                    }
                }
            }
            catch (Exception te)
            {
                throw new Exception(te.Message);
            }
        }
        /// <summary>
        /// Adds one eProductSupplier row per concept of a supplier invoice. It uses the same Clave
        /// rule as Load_eProduct_40 but also stores the issuer's RFC and name, so the same Clave
        /// from two suppliers stays distinguishable.
        /// </summary>
        private void Load_eProductSupplier_40(CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, string origen)
        {

            try
            {
                if (origen == "Proveedores")
                {
                    foreach (var Conceptos in Comprobante40.Conceptos)
                    {
                        var DsAditional = dataAditionals.Tables["eProductSupplier"].NewRow();
                        DsAditional["Clave"] = (!string.IsNullOrWhiteSpace(Conceptos.NoIdentificacion)) ? Conceptos.NoIdentificacion.Trim() : "Sin Clasificar";
                        DsAditional["Descripcion"] = Conceptos.Descripcion;
                        DsAditional["Medida"] = Conceptos.Unidad;
                        DsAditional["ValorUnitario"] = Conceptos.ValorUnitario;
                        DsAditional["RFCProveedor"] = Comprobante40.Emisor.Rfc;
                        DsAditional["RazonSocialProveedor"] = Comprobante40.Emisor.Nombre;
                        DsAditional.Table.Rows.Add(DsAditional);
                    }
                }
            }
            catch (Exception te)
            {
                throw new Exception(te.Message);
            }
        }
        private void Load_eEmployeeConcept_40(DataSet Ds, CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante40, string origen)
        {
            try
            {
                if (origen == "Recibos de Nómina")
                {
                    var Nomina = CreateNomina12Object4_0(Ds, Comprobante40);

                    if (Nomina != null)
                    {
                        if (Nomina.Percepciones != null && Nomina.Percepciones.Percepciones != null && Nomina.Percepciones.Percepciones.Count > 0)
                        {
                            foreach (CFDLib.Entities.Complementos.Nomina12.PercepcionEntity Elem in Nomina.Percepciones.Percepciones)
                            {
                                var DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                DsAditional["Clave"] = Elem.Clave;
                                DsAditional["Descripcion"] = Elem.Concepto;
                                DsAditional["Medida"] = "Servicio";
                                DsAditional["CodigoProducto"] = "P";
                                DsAditional["ValorUnitario"] = 0;
                                DsAditional.Table.Rows.Add(DsAditional);
                                // Overtime rows follow their parent perception directly, so the
                                // table order is P, then that perception's H rows, then the next
                                // P.
                                if (Elem.HorasExtra != null && Elem.HorasExtra.Count > 0)
                                {
                                    foreach (var HoraExtra in Elem.HorasExtra)
                                    {
                                        DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                        DsAditional["Clave"] = HoraExtra.TipoHoras;
                                        DsAditional["Descripcion"] = HoraExtra.TipoHoras;
                                        DsAditional["Medida"] = "Servicio";
                                        DsAditional["CodigoProducto"] = "H";
                                        DsAditional["ValorUnitario"] = 0;
                                        DsAditional.Table.Rows.Add(DsAditional);
                                    }
                                }
                            }
                        }

                        if (Nomina.Deducciones != null && Nomina.Deducciones.Deducciones != null && Nomina.Deducciones.Deducciones.Count > 0)
                        {
                            foreach (CFDLib.Entities.Complementos.Nomina12.DeduccionEntity Elem in Nomina.Deducciones.Deducciones)
                            {
                                var DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                DsAditional["Clave"] = Elem.Clave;
                                DsAditional["Descripcion"] = Elem.Concepto;
                                DsAditional["Medida"] = "Servicio";
                                DsAditional["CodigoProducto"] = "D";
                                DsAditional["ValorUnitario"] = 0;
                                DsAditional.Table.Rows.Add(DsAditional);
                            }
                        }
                        // Incapacity rows come last, after all perceptions and deductions of the
                        // receipt.
                        if (Nomina.Incapacidades != null && Nomina.Incapacidades.Count > 0)
                        {
                            foreach (CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity Elem in Nomina.Incapacidades)
                            {
                                var DsAditional = dataAditionals.Tables["eProductTrabajador"].NewRow();
                                DsAditional["Clave"] = Elem.TipoIncapacidad;
                                DsAditional["Descripcion"] = Elem.TipoIncapacidad;
                                DsAditional["Medida"] = "Servicio";
                                DsAditional["CodigoProducto"] = "I";
                                DsAditional["ValorUnitario"] = 0;
                                DsAditional.Table.Rows.Add(DsAditional);
                            }
                        }
                    }
                }
            }
            catch (Exception mm)
            {
                throw new Exception(mm.Message);
            }
        }



        /// <summary>
        /// Registers a book for import by adding one AditionalBooksMaster row with the book name, a
        /// generated temporary table name, the key field names and the overwrite flag. Calling it
        /// twice for the same book adds two rows with possibly different temporary names.
        /// </summary>
        private void AddBookAditionalToImport(string BookName, string[] fieldsKey, bool overwrite)
        {

            // The name is "#", then the book name, then the local year, month, day, hour, minute
            // and second, concatenated as plain integers with no padding or separators. Its length
            // therefore varies, and two calls in the same second for the same book produce the
            // same name. Each DateTime.Now read is separate, so a second boundary crossed
            // mid-expression can mix components.
            String TableTemp = "#" + BookName + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second;

            var DsAditional = dataAditionals.Tables["AditionalBooksMaster"].NewRow();
            DsAditional["Book"] = BookName;
            DsAditional["TableTemp"] = TableTemp;
            // The key fields are stored as one comma-separated string; for example,
            // {"RFC","Clave"} becomes "RFC,Clave". A null array makes String.Join throw
            // ArgumentNullException.
            DsAditional["FieldsKey"] = String.Join(",", fieldsKey);
            DsAditional["Overwrite"] = overwrite;
            dataAditionals.Tables["AditionalBooksMaster"].Rows.Add(DsAditional);

        }
        #endregion

        /// <summary>
        /// Builds one gRecibos table per payroll complement of a CFD 3.2 invoice, with one row per
        /// movement: deductions (D), perceptions (P), overtime (H) and incapacities (I), in that
        /// order. Tables that end up with no rows are left out, and an invoice without payroll data
        /// gives an empty list. Any exception makes the method return null instead of a partial
        /// list, so callers must handle null separately from empty.
        /// </summary>
        public List<DataTable> GetNominaBookDataSet_List(CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante, string UUID)
        {
            List<DataTable> _ListDataTable = new List<DataTable>();
            try
            {
                // The counter advances for every payroll object, including ones whose table is
                // later dropped. Names can therefore skip numbers: if the second of three
                // complements has no movements, the list holds gRecibos1 and gRecibos3.
                int i = 0;
                List<NominaEntity> list = CreateNominaObject_List(Comprobante);
                foreach (NominaEntity Nomina in list)
                {
                    i = i + 1;
                    DataTable gRecibosDataTable = new DataTable();
                    // Each complement gets a fresh table from CLS_SchemaTables.gRecibos(), so its
                    // rows never share a table with another complement's rows.
                    gRecibosDataTable = CLS_SchemaTables.gRecibos();
                    gRecibosDataTable.TableName = string.Format("gRecibos{0}", i);

                    if (Nomina.DeduccionesEntity != null && Nomina.DeduccionesEntity.DeduccionEntity.Count > 0)
                    {
                        foreach (DeduccionEntity Elem in Nomina.DeduccionesEntity.DeduccionEntity)
                        {
                            DataRow todayRow1 = gRecibosDataTable.NewRow();
                            // FillRowInfo fills the receipt header, totals and ClaveNomina on the
                            // row passed to it and returns that same row, so each movement row
                            // carries the full header before its own columns are set.
                            todayRow1 = FillRowInfo(Comprobante, Nomina, gRecibosDataTable.NewRow(), UUID);
                            todayRow1["TipoMovimiento"] = "D";
                            todayRow1["TipoPercepcion_Deduccion"] = Elem.TipoDeduccion;
                            todayRow1["Concepto"] = Elem.Concepto;
                            todayRow1["Clave"] = Elem.Clave;
                            todayRow1["ImporteExento"] = Elem.ImporteExento;
                            todayRow1["ImporteGravado"] = Elem.ImporteGravado;
                            // Every generated row is marked Procesado = 1.
                            todayRow1["Procesado"] = 1;
                            gRecibosDataTable.Rows.Add(todayRow1);
                        }
                    }

                    if (Nomina.PercepcionesEntity != null && Nomina.PercepcionesEntity.PersepcionEntity.Count > 0)
                    {

                        foreach (PercepcionEntity Elem in Nomina.PercepcionesEntity.PersepcionEntity)
                        {
                            DataRow todayRow2 = gRecibosDataTable.NewRow();
                            todayRow2 = FillRowInfo(Comprobante, Nomina, gRecibosDataTable.NewRow(), UUID);
                            todayRow2["TipoMovimiento"] = "P";
                            todayRow2["TipoPercepcion_Deduccion"] = Elem.TipoPercepcion;
                            todayRow2["Concepto"] = Elem.Concepto;
                            todayRow2["Clave"] = Elem.Clave;
                            todayRow2["ImporteExento"] = Elem.ImporteExento;
                            todayRow2["ImporteGravado"] = Elem.ImporteGravado;
                            todayRow2["Procesado"] = 1;
                            gRecibosDataTable.Rows.Add(todayRow2);
                        }
                    }

                    // Overtime rows replace the "0" placeholders FillRowInfo writes into the
                    // overtime columns. TipoPercepcion_Deduccion, Concepto, Clave and both Importe
                    // columns are not assigned for these rows.
                    if (Nomina.HorasExtraEntity != null && Nomina.HorasExtraEntity.Count > 0)
                    {
                        foreach (HoraExtraEntity Elem in Nomina.HorasExtraEntity)
                        {
                            DataRow todayRow3 = gRecibosDataTable.NewRow();
                            todayRow3 = FillRowInfo(Comprobante, Nomina, gRecibosDataTable.NewRow(), UUID);
                            todayRow3["TipoMovimiento"] = "H";
                            todayRow3["DiasHorasExtra"] = Elem.Dias;
                            todayRow3["HorasExtra"] = Elem.HorasExtra;
                            todayRow3["ImportePagadoHorasExtra"] = Elem.ImportePagado;
                            todayRow3["TipoHorasExtra"] = Elem.TipoHoras;
                            todayRow3["Procesado"] = 1;
                            gRecibosDataTable.Rows.Add(todayRow3);
                        }

                    }
                    // Incapacity rows likewise replace the incapacity placeholders and leave the
                    // perception and deduction columns unassigned.
                    if (Nomina.IncapacidadEntity != null && Nomina.IncapacidadEntity.Count > 0)
                    {
                        foreach (IncapacidadEntity Elem in Nomina.IncapacidadEntity)
                        {
                            DataRow todayRow4 = gRecibosDataTable.NewRow();
                            todayRow4 = FillRowInfo(Comprobante, Nomina, gRecibosDataTable.NewRow(), UUID);
                            todayRow4["TipoMovimiento"] = "I";
                            todayRow4["DescuentoIncapacidad"] = Elem.Descuento;
                            todayRow4["DiasIncapacidad"] = Elem.DiasIncapacidad;
                            todayRow4["TipoIncapacidad"] = Elem.TipoIncapacidad;
                            todayRow4["Procesado"] = 1;
                            gRecibosDataTable.Rows.Add(todayRow4);
                        }

                    }

                    // A complement with no deductions, perceptions, overtime or incapacities
                    // produces an empty table, which is discarded here.
                    if (gRecibosDataTable.Rows.Count > 0)
                        _ListDataTable.Add(gRecibosDataTable);
                }
                return _ListDataTable;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fills the columns of a gRecibos row that are the same for every movement of one receipt:
        /// invoice header, receiver data, employee data, totals and ClaveNomina. It returns the
        /// same Row it was given. Subtotal and Total come from the receipt-level perception and
        /// deduction totals, so every movement row of a receipt repeats the same amounts.
        /// </summary>
        private DataRow FillRowInfo(CFDlibSerializer.Entities.Cfd32.Comprobante Comprobante, NominaEntity Nomina, DataRow Row, string UUID)
        {
            double ImporteExento = 0;
            double ImporteGravado = 0;
            double ImporteExentoImpuestos = 0;
            double ImporteGravadoImpuestos = 0;

            // Without a perceptions node, both perception totals stay 0, so Subtotal is 0.
            if (Nomina.PercepcionesEntity != null)
            {
                ImporteExento = Convert.ToDouble(Nomina.PercepcionesEntity.TotalExento);
                ImporteGravado = Convert.ToDouble(Nomina.PercepcionesEntity.TotalGravado);
            }

            // Series_Folios joins serie and folio with no separator; for example, serie "A" and
            // folio "15" give "A15".
            Row["Series_Folios"] = Comprobante.serie + Comprobante.folio;
            Row["Folio"] = Comprobante.folio;
            Row["Serie"] = Comprobante.serie;
            Row["Sucursal"] = 1;
            Row["Moneda"] = Comprobante.Moneda;
            // TipodeCambio is written only when the exchange rate's string form parses as a
            // double. Otherwise the column keeps whatever value the row already had.
            if (Comprobante.TipoCambio != null && !string.IsNullOrEmpty(Comprobante.TipoCambio.ToString()))
            {
                double testDouble;
                if (double.TryParse(Comprobante.TipoCambio.ToString(), out testDouble))
                {
                    Row["TipodeCambio"] = Convert.ToDouble(Comprobante.TipoCambio);
                }
            }
            Row["NoControl"] = DBNull.Value;
            Row["MetodoPago"] = Comprobante.metodoDePago;
            Row["CondicionesDePago"] = Comprobante.condicionesDePago;
            Row["FormaPago"] = Comprobante.formaDePago;
            Row["RFC"] = Comprobante.Receptor.rfc;
            Row["RazonSocial"] = Comprobante.Receptor.nombre;
            // The address columns are filled only when the receiver has a Domicilio node;
            // otherwise they keep their default values.
            if (Comprobante.Receptor.Domicilio != null)
            {
            Row["Calle"] = Comprobante.Receptor.Domicilio.calle;
            Row["NoExterior"] = Comprobante.Receptor.Domicilio.noExterior;
            Row["NoInterior"] = Comprobante.Receptor.Domicilio.noInterior;
            Row["Referencia"] = Comprobante.Receptor.Domicilio.referencia;
            Row["Colonia"] = Comprobante.Receptor.Domicilio.colonia;
            Row["Localidad"] = Comprobante.Receptor.Domicilio.localidad;
            Row["Municipio"] = Comprobante.Receptor.Domicilio.municipio;
            Row["Estado"] = Comprobante.Receptor.Domicilio.estado;
            Row["Pais"] = Comprobante.Receptor.Domicilio.pais;
            Row["CodigoPostal"] = Comprobante.Receptor.Domicilio.codigoPostal;
            }
            Row["Email"] = DBNull.Value;
            // Subtotal is exempt plus taxed perceptions; for example, 1000 + 4000 gives 5000.
            Row["Subtotal"] = ImporteExento + ImporteGravado;
            Row["IVAImporte"] = DBNull.Value;
            Row["ErrorMessage"] = "Importado OK";
            // Without a deductions node, both deduction totals stay 0, so Total equals Subtotal.
            if (Nomina.DeduccionesEntity != null)
            {
                ImporteExentoImpuestos = Convert.ToDouble(Nomina.DeduccionesEntity.TotalExento);
                ImporteGravadoImpuestos = Convert.ToDouble(Nomina.DeduccionesEntity.TotalGravado);
            }

            // Total is perceptions minus deductions. Continuing the example, deductions of 200
            // exempt and 800 taxed give 5000 - 1000 = 4000.
            Row["Total"] = (ImporteExento + ImporteGravado) - (ImporteExentoImpuestos + ImporteGravadoImpuestos);
            // The payment concept is the first invoice concept's description, so the invoice must
            // carry at least one concept or this indexing throws.
            Row["ConceptoPago"] = Comprobante.Conceptos[0].descripcion;
            Row["RegistroPatronal"] = Nomina.RegistroPatronal;
            Row["NumEmpleado"] = Nomina.NumEmpleado;
            Row["CURP"] = Nomina.Curp;
            Row["TipoRegimen"] = Nomina.TipoRegimen;
            Row["NumSeguridadSocial"] = Nomina.NumSeguridadSocial;
            // Any date with a year before 1753, such as DateTime.MinValue (year 1), is replaced by
            // 1 January 1754. The same rule is applied to the other payroll dates below.
            Row["FechaPago"] = (Nomina.FechaPago.Year < 1753) ? new DateTime(1754, 1, 1) : Nomina.FechaPago;
            Row["FechaInicialPago"] = (Nomina.FechaInicialPago.Year < 1753) ? new DateTime(1754, 1, 1) : Nomina.FechaInicialPago;
            Row["FechaFinalPago"] = (Nomina.FechaFinalPago.Year < 1753) ? new DateTime(1754, 1, 1) : Nomina.FechaFinalPago;
            Row["NumDiasPagados"] = Nomina.NumDiasPagados;
            Row["Departamento"] = Nomina.Departamento;
            Row["CLABE"] = Nomina.Clabe;
            Row["Banco"] = Nomina.Banco;
            Row["FechaInicioRelLaboral"] = (Nomina.FechaInicioRelLaboral.Year < 1753) ? new DateTime(1754, 1, 1) : Nomina.FechaInicioRelLaboral;
            Row["Antiguedad"] = Nomina.Antiguedad;
            Row["Puesto"] = Nomina.Puesto;
            Row["TipoContrato"] = Nomina.TipoContrato;
            Row["TipoJornada"] = Nomina.TipoJornada;
            Row["PeriodicidadPago"] = Nomina.PeriodicidadPago;
            // ClaveNomina reads RFC, NumEmpleado and ConceptoPago back from the row, so it must
            // stay after those three assignments. The period dates and UUID passed here are the
            // raw values, not the adjusted ones written to the row.
            Row["ClaveNomina"] = CrearClaveNomina(Row["RFC"].ToString(), Row["NumEmpleado"].ToString(), Nomina.FechaInicialPago, Nomina.FechaFinalPago, Row["ConceptoPago"].ToString(), UUID);
            Row["SalarioBaseCotApor"] = Nomina.SalarioBaseCotApoor;
            Row["RiesgoPuesto"] = Nomina.RiesgoPuesto;
            Row["SalarioDiarioIntegrado"] = Nomina.SalarioDiarioIntegrado;


            // Overtime and incapacity columns default to "0" here. Overtime and incapacity rows
            // overwrite them afterwards, while deduction and perception rows keep these defaults.
            Row["DiasHorasExtra"] = "0";
            Row["HorasExtra"] = "0";
            Row["ImportePagadoHorasExtra"] = "0";
            Row["HorasExtra"] = "0";
            Row["TipoHorasExtra"] = "0";
            Row["DescuentoIncapacidad"] = "0";
            Row["DiasIncapacidad"] = "0";
            Row["TipoIncapacidad"] = "0";

            return Row;
        }
    }
}
