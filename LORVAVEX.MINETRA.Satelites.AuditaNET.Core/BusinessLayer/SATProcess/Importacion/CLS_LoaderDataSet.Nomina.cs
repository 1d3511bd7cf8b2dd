/*
 * Turns the payroll complement of an already loaded CFDI Comprobante into objects and into flat
 * DataTable rows. CreateNominaObject_List walks the raw XmlElements under Complemento.Any. It
 * matches elements by their literal nomina-prefixed names and copies attributes into a
 * NominaEntity with its deductions, perceptions, incapacities and overtime.
 * GetNomina12BookDataSet_List instead takes the version 1.2 entities returned by
 * CreateNomina12Object_List and builds one gRecibos table per payroll entry, with a row per
 * subcontract, deduction, perception, overtime entry, retirement or separation payment, other
 * payment and incapacity. Each of those rows is first filled by FillRowInfoNomina12 with shared
 * fields, then gets its movement columns.
 */
using CFDLib.Entities;
using CFDlibSerializer.Entities.Cfd32;
using LORVAVEX.PROCNASA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    /// <summary>
    /// Conjunto de clases y métodos que se usan para alimentar un objeto DataSet a partir de la lectura de un archivo XML con extensión CFDI.
    /// </summary>
    public partial class CLS_LoaderDataSet
    {
        #region Funcionalidades para la extracción del objeto Nomina

        /// <summary>
        /// Builds one NominaEntity per nomina:Nomina element found directly in Complemento.Any.
        /// Returns null when Any is null or empty, but returns an empty list when Any has elements
        /// and none of them is named nomina:Nomina, so callers must handle both. Any exception is
        /// rethrown by the catch below as a plain Exception, including a null Complemento or a
        /// malformed number or date.
        /// </summary>
        public List<NominaEntity> CreateNominaObject_List(Comprobante Comprobante)
        {
            try
            {
                //Enumerator en nómina puede haber una o varias.
                List<NominaEntity> Nomina_List = new List<NominaEntity>();

                // The null check has to come before the Count check, because Count on a null
                // collection would throw instead of returning null.
                if (Comprobante.Complemento.Any == null)
                    return null; //Si no existe complemento regresa nulo.

                if (Comprobante.Complemento.Any.Count == 0)
                    return null; //Si no hay complemento regresa nulo.

                // The typed foreach casts every entry of Any to XmlElement, so a node of another
                // kind in that collection throws InvalidCastException, which the catch then
                // rewraps.
                foreach (XmlElement Node in Comprobante.Complemento.Any)
                {
                    // The match is on the qualified name, so it depends on the document using the
                    // prefix nomina; the same element under a different prefix is skipped.
                    if (Node.Name == "nomina:Nomina")
                    {
                        // A fresh entity per Nomina element, so nothing read from one element
                        // carries over to the next.
                        NominaEntity Nomina = new NominaEntity();

                        // Attribute names are lower-cased before the switch, so matching ignores
                        // case. Attributes not listed are ignored, and the entity keeps its
                        // defaults for them. Numbers and dates go through Convert, which parses
                        // with the current culture and throws on bad text; for example,
                        // Antiguedad="12a" fails in Convert.ToInt32 and aborts the whole call.
                        foreach (XmlAttribute SubAttrib in Node.Attributes)
                        {
                            switch (SubAttrib.Name.ToLower())
                            {
                                case "version":
                                    Nomina.Version = SubAttrib.Value;
                                    break;
                                case "antiguedad":
                                    Nomina.Antiguedad = Convert.ToInt32(SubAttrib.Value);
                                    break;
                                case "banco":
                                    Nomina.Banco = SubAttrib.Value;
                                    break;
                                case "clabe":
                                    Nomina.Clabe = SubAttrib.Value;
                                    break;
                                case "curp":
                                    Nomina.Curp = SubAttrib.Value;
                                    break;
                                case "departamento":
                                    Nomina.Departamento = SubAttrib.Value;
                                    break;
                                case "fechafinalpago":
                                    Nomina.FechaFinalPago = Convert.ToDateTime(SubAttrib.Value);
                                    break;
                                case "fechainicialpago":
                                    Nomina.FechaInicialPago = Convert.ToDateTime(SubAttrib.Value);
                                    break;
                                case "fechainiciorellaboral":
                                    Nomina.FechaInicioRelLaboral = Convert.ToDateTime(SubAttrib.Value);
                                    break;
                                case "fechapago":
                                    Nomina.FechaPago = Convert.ToDateTime(SubAttrib.Value);
                                    break;
                                case "numdiaspagados":
                                    Nomina.NumDiasPagados = Convert.ToDecimal(SubAttrib.Value);
                                    break;
                                case "numempleado":
                                    Nomina.NumEmpleado = SubAttrib.Value;
                                    break;
                                case "numseguridadsocial":
                                    Nomina.NumSeguridadSocial = SubAttrib.Value;
                                    break;
                                case "periodicidadpago":
                                    Nomina.PeriodicidadPago = SubAttrib.Value;
                                    break;
                                case "puesto":
                                    Nomina.Puesto = SubAttrib.Value;
                                    break;
                                case "registropatronal":
                                    Nomina.RegistroPatronal = SubAttrib.Value;
                                    break;
                                case "riesgopuesto":
                                    Nomina.RiesgoPuesto = SubAttrib.Value;
                                    break;
                                case "salariobasecotapor":
                                    Nomina.SalarioBaseCotApoor = Convert.ToDecimal(SubAttrib.Value);
                                    break;
                                case "salariodiariointegrado":
                                    Nomina.SalarioDiarioIntegrado = Convert.ToDecimal(SubAttrib.Value);
                                    break;
                                case "tipocontrato":
                                    Nomina.TipoContrato = SubAttrib.Value;
                                    break;
                                case "tipojornada":
                                    Nomina.TipoJornada = SubAttrib.Value;
                                    break;
                                case "tiporegimen":
                                    Nomina.TipoRegimen = Convert.ToInt32(SubAttrib.Value);
                                    break;
                            }
                        }

                        // GetElementsByTagName searches every descendant of this Nomina element,
                        // not only its direct children, and matches the prefixed name. Each
                        // Deducciones element found builds a new DeduccionesEntity and assigns it,
                        // so when several are present only the last one stays on Nomina.
                        foreach (XmlElement SubNode in Node.GetElementsByTagName("nomina:Deducciones"))
                        {
                            #region Deducciones

                            if (SubNode.Name == "nomina:Deducciones")
                            {
                                DeduccionesEntity Deducciones = new DeduccionesEntity();

                                // The list is created before any child is read, so a Deducciones
                                // element without Deduccion children still yields an empty list
                                // rather than null.
                                Deducciones.DeduccionEntity = new List<DeduccionEntity>();

                                #region Se cargan los atributos requeridos

                                foreach (XmlAttribute SubAttrib in SubNode.Attributes)
                                {
                                    switch (SubAttrib.Name.ToLower())
                                    {
                                        case "totalexento":
                                            Deducciones.TotalExento = Convert.ToDecimal(SubAttrib.Value);
                                            break;
                                        case "totalgravado":
                                            Deducciones.TotalGravado = Convert.ToDecimal(SubAttrib.Value);
                                            break;
                                    }
                                }
                                #endregion

                                #region Se carga cada deduccion encontrada en el XML

                                // Another descendant search, scoped to this Deducciones element;
                                // each Deduccion becomes one entry, in document order.
                                foreach (XmlElement SubSubNode in SubNode.GetElementsByTagName("nomina:Deduccion"))
                                {
                                    if (SubSubNode.Name == "nomina:Deduccion")
                                    {
                                        DeduccionEntity Deduccion = new DeduccionEntity();
                                        foreach (XmlAttribute SubSubAttrib in SubSubNode.Attributes)
                                        {
                                            switch (SubSubAttrib.Name.ToLower())
                                            {
                                                case "clave":
                                                    Deduccion.Clave = SubSubAttrib.Value;
                                                    break;
                                                case "concepto":
                                                    Deduccion.Concepto = SubSubAttrib.Value;
                                                    break;
                                                case "importeexento":
                                                    Deduccion.ImporteExento = Convert.ToDecimal(SubSubAttrib.Value);
                                                    break;
                                                case "importegravado":
                                                    Deduccion.ImporteGravado = Convert.ToDecimal(SubSubAttrib.Value);
                                                    break;
                                                case "tipodeduccion":
                                                    Deduccion.TipoDeduccion = SubSubAttrib.Value;
                                                    break;
                                            }
                                        }
                                        // Added even when none of its attributes matched, so an
                                        // element with no known attributes still counts as an
                                        // entry with default values.
                                        Deducciones.DeduccionEntity.Add(Deduccion);
                                    }
                                }
                                #endregion

                                Nomina.DeduccionesEntity = Deducciones;
                            }
                            #endregion
                        }

                        // Mirrors the deductions block: a new PercepcionesEntity is built per
                        // element found, and the last one wins when several appear.
                        foreach (XmlElement SubNode in Node.GetElementsByTagName("nomina:Percepciones"))
                        {
                            #region Percepciones
                            if (SubNode.Name == "nomina:Percepciones")
                            {
                                #region Se cargan los atributos requeridos

                                PercepcionesEntity Percepciones = new PercepcionesEntity();

                                // The empty list is set before the children are read, so a
                                // Percepciones element without Percepcion children still carries a
                                // non-null list.
                                Percepciones.PersepcionEntity = new List<PercepcionEntity>();

                                foreach (XmlAttribute SubAttrib in SubNode.Attributes)
                                {
                                    switch (SubAttrib.Name.ToLower())
                                    {
                                        case "totalexento":
                                            Percepciones.TotalExento = Convert.ToDecimal(SubAttrib.Value);
                                            break;
                                        case "totalgravado":
                                            Percepciones.TotalGravado = Convert.ToDecimal(SubAttrib.Value);
                                            break;
                                    }
                                }
                                #endregion

                                #region Se carga cada percepcion encontrada en el XML

                                // Each nomina:Percepcion inside this element becomes one
                                // PercepcionEntity, appended in document order.
                                foreach (XmlElement SubSubNode in SubNode.GetElementsByTagName("nomina:Percepcion"))
                                {
                                    if (SubSubNode.Name == "nomina:Percepcion")
                                    {
                                        PercepcionEntity Percepcion = new PercepcionEntity();
                                        foreach (XmlAttribute SubSubAttrib in SubSubNode.Attributes)
                                        {
                                            switch (SubSubAttrib.Name.ToLower())
                                            {
                                                case "clave":
                                                    Percepcion.Clave = SubSubAttrib.Value;
                                                    break;
                                                case "concepto":
                                                    Percepcion.Concepto = SubSubAttrib.Value;
                                                    break;
                                                case "importeexento":
                                                    Percepcion.ImporteExento = Convert.ToDecimal(SubSubAttrib.Value);
                                                    break;
                                                case "importegravado":
                                                    Percepcion.ImporteGravado = Convert.ToDecimal(SubSubAttrib.Value);
                                                    break;
                                                case "tipopercepcion":
                                                    Percepcion.TipoPercepcion = SubSubAttrib.Value;
                                                    break;
                                            }
                                        }
                                        Percepciones.PersepcionEntity.Add(Percepcion);

                                    }
                                }
                                Nomina.PercepcionesEntity = Percepciones;
                                #endregion
                            }
                            #endregion
                        }

                        // IncapacidadEntity is assigned only when an Incapacidades element exists;
                        // otherwise it keeps the entity's default.
                        foreach (XmlElement SubNode in Node.GetElementsByTagName("nomina:Incapacidades"))
                        {
                            #region Incapsidades
                            if (SubNode.Name == "nomina:Incapacidades")
                            {
                                // A new list is made per Incapacidades element, so when several
                                // such elements appear, the last one's list replaces the earlier
                                // ones.
                                List<IncapacidadEntity> Incapacidad_List = new List<IncapacidadEntity>();
                                foreach (XmlElement SubSubNode in SubNode.GetElementsByTagName("nomina:Incapacidad"))
                                {
                                    if (SubSubNode.Name == "nomina:Incapacidad")
                                    {
                                        IncapacidadEntity Incapacidad = new IncapacidadEntity();
                                        foreach (XmlAttribute SubSubAttrib in SubSubNode.Attributes)
                                        {
                                            switch (SubSubAttrib.Name.ToLower())
                                            {
                                                case "descuento":
                                                    Incapacidad.Descuento = Convert.ToDecimal(SubSubAttrib.Value);
                                                    break;
                                                case "diasincapacidad":
                                                    Incapacidad.DiasIncapacidad = Convert.ToDecimal(SubSubAttrib.Value);
                                                    break;
                                                case "tipoincapacidad":
                                                    Incapacidad.TipoIncapacidad = Convert.ToInt32(SubSubAttrib.Value);
                                                    break;
                                            }
                                        }
                                        Incapacidad_List.Add(Incapacidad);
                                    }
                                }
                                Nomina.IncapacidadEntity = Incapacidad_List;
                            }
                            #endregion
                        }

                        // Overtime is gathered into one list across every HorasExtra element
                        // nested anywhere under this Nomina, rather than one list per parent
                        // element.
                        List<HoraExtraEntity> HorasExtra_List = new List<HoraExtraEntity>();
                        foreach (XmlElement SubNode in Node.GetElementsByTagName("nomina:HorasExtra"))
                        {
                            #region HorasExtra
                            if (SubNode.Name == "nomina:HorasExtra")
                            {
                                HoraExtraEntity HorasExtra = new HoraExtraEntity();
                                foreach (XmlAttribute SubAttrib in SubNode.Attributes)
                                {
                                    switch (SubAttrib.Name.ToLower())
                                    {
                                        case "dias":
                                            HorasExtra.Dias = Convert.ToInt32(SubAttrib.Value);
                                            break;
                                        case "horasextra":
                                            HorasExtra.HorasExtra = Convert.ToInt32(SubAttrib.Value);
                                            break;
                                        case "importepagado":
                                            HorasExtra.ImportePagado = Convert.ToDecimal(SubAttrib.Value);
                                            break;
                                        case "tipohoras":
                                            HorasExtra.TipoHoras = SubAttrib.Value;
                                            break;
                                    }
                                }

                                // Every HorasExtra element adds an entry, even when none of its
                                // attributes matched.
                                HorasExtra_List.Add(HorasExtra);
                            }
                            #endregion
                        }

                        // Assigned only when at least one entry was read, so a payroll without
                        // overtime leaves HorasExtraEntity at the entity's default instead of an
                        // empty list.
                        if (HorasExtra_List.Count > 0)
                            Nomina.HorasExtraEntity = HorasExtra_List;

                        // Every matching Nomina element yields an entry, even one with no
                        // attributes or children.
                        Nomina_List.Add(Nomina);
                    }
                }
                return Nomina_List;
            }
            catch (Exception ex)
            {
                // The failure is rewrapped as a plain Exception whose message joins the original
                // message and stack trace with a newline; the original exception object is not
                // attached as InnerException.
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }
        }

        #endregion

        #region Funciones para el armado de los DataSet anteriores a 2018 
        /// <summary>
        /// Función para construir los DataTables de Recibos de Nómina para la versión 1.2
        /// </summary>
        /// <param name="FileName">Ruta del archivo a cargar</param>
        /// <param name="Comprobante">Objeto tipo Comprobante ya cargado desde el CFDi</param>
        /// <param name="UUID">UUID del CFDI</param>
        /// <returns></returns>
        public List<DataTable> GetNomina12BookDataSet_List(string FileName, Comprobante Comprobante, string UUID)
        {
            //Inicializa la lista que tendrá todos la lista de Recibos de Nomina.
            List<DataTable> DataTable_List = new List<DataTable>();
            // Counts payroll entries to name each table: the first entry's table is gRecibos1, the
            // second gRecibos2, and so on. A table is kept only when it got rows, so the names in
            // the result can skip numbers; for example, gRecibos1 and gRecibos3 come back when the
            // second entry produced no rows.
            int loop = 0;
            // Any exception inside makes the method return null instead of a partial list, for
            // example a null Receptor, an empty Conceptos collection or a null list from
            // CreateNomina12Object_List. So null means failure, while an empty list means no entry
            // produced rows.
            try
            {
                // FileName and Comprobante are handed to CreateNomina12Object_List for the payroll
                // entities. The Comprobante is then reused in every row for the voucher-level
                // columns.
                List<CFDLib.Entities.Complementos.Nomina12.NominaEntity> Nominas = CreateNomina12Object_List(FileName, Comprobante);

                foreach (CFDLib.Entities.Complementos.Nomina12.NominaEntity item in Nominas)
                {
                    loop++;
                    //Crea la tabla gRecibos
                    DataTable gRecibos = CLS_SchemaTables.gRecibos();
                    // CLS_SchemaTables.gRecibos supplies a new table per entry with the columns
                    // every row below writes into; assigning a column name it lacks throws
                    // ArgumentException, which ends in the null result.
                    gRecibos.TableName = $"gRecibos{loop}";

                    // item.Receptor is dereferenced with no check here. Each subcontract adds one
                    // row with the general fields plus the subcontract RFC and time percentage;
                    // these rows get no TipoMovimiento or Procesado value from this method.
                    if (item.Receptor.SubContrataciones != null)
                    {
                        //Toma el arreglo de SubContrataciones y crea un registro por subcontratación
                        foreach (CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity Subcontrato in item.Receptor.SubContrataciones)
                        {
                            DataRow NewRow = gRecibos.NewRow();
                            //Llena los campos generales:
                            NewRow = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                            NewRow["SubRFCLabora"] = Subcontrato.RfcLabora;
                            NewRow["SubPorcentajeTiempo"] = Subcontrato.PorcentajeTiempo;

                            gRecibos.Rows.Add(NewRow);

                        }

                    }


                    // Rows are added in a fixed order: subcontracts, deductions, perceptions with
                    // their overtime, retirement, separation, other payments, then incapacities.
                    // So each table is grouped by movement kind in that order.
                    if (item.Deducciones != null && item.Deducciones.Deducciones.Count > 0)
                    {
                        //Toma el arreglo de Deducciones y crea un registro por deducción
                        foreach (CFDLib.Entities.Complementos.Nomina12.DeduccionEntity Deducc in item.Deducciones.Deducciones)
                        {
                            DataRow NewRow = gRecibos.NewRow();
                            //Llena los campos generales:
                            NewRow = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                            //Ahora complementamos con los campos de las deducciones
                            NewRow["TipoMovimiento"] = "D";
                            // Deduction rows share the TipoPercepcion_Deduccion, Clave and
                            // Concepto columns with perception rows, but their amount goes to
                            // DeduccionImporte rather than the exempt and taxed columns.
                            NewRow["TipoPercepcion_Deduccion"] = Deducc.TipoDeduccion;
                            NewRow["Clave"] = Deducc.Clave;
                            NewRow["Concepto"] = Deducc.Concepto;
                            NewRow["DeduccionImporte"] = Deducc.Importe;
                            // Procesado is set to 1 on every movement row built in this method;
                            // only the subcontract rows leave it unset.
                            NewRow["Procesado"] = 1;

                            gRecibos.Rows.Add(NewRow);
                        }
                    }

                    // The retirement and separation rows further down sit inside this check, so
                    // they are written only when the perception list is non-empty. A Percepciones
                    // block with JubilacionPensionRetiro but no Percepcion entries adds no J row.
                    if (item.Percepciones != null && item.Percepciones.Percepciones.Count > 0)
                    {
                        //Toma el arreglo de Percepciones y crea un registro por percepcion
                        foreach (CFDLib.Entities.Complementos.Nomina12.PercepcionEntity Percep in item.Percepciones.Percepciones)
                        {
                            DataRow NewRow = gRecibos.NewRow();
                            //Llena los campos generales:
                            NewRow = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                            //Ahora complementamos con los campos de las percepciones
                            NewRow["TipoMovimiento"] = "P";
                            NewRow["TipoPercepcion_Deduccion"] = Percep.TipoPercepcion;
                            NewRow["Clave"] = Percep.Clave;
                            NewRow["Concepto"] = Percep.Concepto;
                            NewRow["ImporteExento"] = Percep.ImporteExento;
                            NewRow["ImporteGravado"] = Percep.ImporteGravado;
                            NewRow["Procesado"] = 1;
                            //Para Acciones o Titulos
                            if (Percep.AccionesOTitulos != null)
                            {
                                // Share valuation columns are filled only when the perception
                                // carries AccionesOTitulos; otherwise they keep whatever the new
                                // row holds.
                                NewRow["AccionValorMercado"] = Percep.AccionesOTitulos.ValorMercado;
                                NewRow["AccionPrecioAlOtorgarse"] = Percep.AccionesOTitulos.PrecioAlOtorgarse;
                            }

                            // The perception row is added before its overtime rows, so each H row
                            // follows the P row it belongs to.
                            gRecibos.Rows.Add(NewRow);

                            //Si existen horas extra para esta percepción se cargan.
                            if (Percep.HorasExtra != null)
                            {
                                // Each overtime entry adds its own H row that repeats the parent
                                // perception's type, key, concept and amounts. A perception with
                                // two overtime entries therefore shows its ImporteExento in three
                                // rows, so totals over the table must filter on TipoMovimiento P
                                // to count it once.
                                foreach (CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity hrEx in Percep.HorasExtra)
                                {
                                    DataRow NewRow2 = gRecibos.NewRow();
                                    //Llena los campos generales:
                                    NewRow2 = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                                    NewRow2["TipoPercepcion_Deduccion"] = Percep.TipoPercepcion;
                                    NewRow2["Clave"] = Percep.Clave;
                                    NewRow2["Concepto"] = Percep.Concepto;
                                    NewRow2["ImporteExento"] = Percep.ImporteExento;
                                    NewRow2["ImporteGravado"] = Percep.ImporteGravado;
                                    NewRow2["Procesado"] = 1;

                                    // These writes happen after FillRowInfoNomina12, so they
                                    // replace the zero defaults it put in the overtime columns.
                                    NewRow2["TipoMovimiento"] = "H";
                                    NewRow2["DiasHorasExtra"] = hrEx.Dias;
                                    NewRow2["TipoHorasExtra"] = hrEx.TipoHoras;
                                    NewRow2["HorasExtra"] = hrEx.HorasExtra;
                                    NewRow2["ImportePagadoHorasExtra"] = hrEx.ImportePagado;

                                    gRecibos.Rows.Add(NewRow2);
                                }
                            }
                        }

                            //Si existe percepcion del tipo JubilacionPensionRetiro
                            if (item.Percepciones.JubilacionPensionRetiro != null)
                            {
                                DataRow NewRow3 = gRecibos.NewRow();
                                //Llena los campos generales:
                                NewRow3 = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                                // At most one J row is added per payroll entry, since
                                // JubilacionPensionRetiro is a single object; the row carries no
                                // perception type, key or concept.
                                NewRow3["TipoMovimiento"] = "J";
                                NewRow3["JubTotalPagado"] = item.Percepciones.JubilacionPensionRetiro.TotalUnaExhibicion == 0 ?
                                    0 : item.Percepciones.JubilacionPensionRetiro.TotalUnaExhibicion;
                                NewRow3["JubTotalParcialidad"] = item.Percepciones.JubilacionPensionRetiro.TotalParcialidad == 0 ?
                                    0 : item.Percepciones.JubilacionPensionRetiro.TotalParcialidad;
                                NewRow3["JubMontoDiario"] = item.Percepciones.JubilacionPensionRetiro.MontoDiario == 0 ?
                                    0 : item.Percepciones.JubilacionPensionRetiro.MontoDiario;
                                NewRow3["JubIngresoAcumulable"] = item.Percepciones.JubilacionPensionRetiro.IngresoAcumulable == 0 ?
                                       0 : item.Percepciones.JubilacionPensionRetiro.IngresoAcumulable;
                                NewRow3["JubIngresoNoAcumulable"] = item.Percepciones.JubilacionPensionRetiro.IngresoNoAcumulable == 0 ?
                                    0 : item.Percepciones.JubilacionPensionRetiro.IngresoNoAcumulable;

                                gRecibos.Rows.Add(NewRow3);
                            }

                            //Si existe percepcion del tipo SeparacionIndemnizacion
                            if (item.Percepciones.SeparacionIndemnizacion != null)
                            {
                                DataRow NewRow3 = gRecibos.NewRow();
                                //Llena los campos generales:
                                NewRow3 = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                                // Likewise a single S row for SeparacionIndemnizacion; its
                                // NumAñosServicio value lands in the SepNumAniosServicio column.
                                NewRow3["TipoMovimiento"] = "S";
                                NewRow3["SepTotalPagado"] = item.Percepciones.SeparacionIndemnizacion.TotalPagado == 0 ?
                                    0 : item.Percepciones.SeparacionIndemnizacion.TotalPagado;
                                NewRow3["SepNumAniosServicio"] = item.Percepciones.SeparacionIndemnizacion.NumAñosServicio == 0 ?
                                    0 : item.Percepciones.SeparacionIndemnizacion.NumAñosServicio;
                                NewRow3["SepUltimoSueldoMensOrd"] = item.Percepciones.SeparacionIndemnizacion.UltimoSueldoMensOrd == 0 ?
                                    0 : item.Percepciones.SeparacionIndemnizacion.UltimoSueldoMensOrd;
                                NewRow3["SepIngresoAcumulable"] = item.Percepciones.SeparacionIndemnizacion.IngresoAcumulable == 0 ?
                                    0 : item.Percepciones.SeparacionIndemnizacion.IngresoAcumulable;
                                NewRow3["SepIngresoNoAcumulable"] = item.Percepciones.SeparacionIndemnizacion.IngresoNoAcumulable == 0 ?
                                    0 : item.Percepciones.SeparacionIndemnizacion.IngresoNoAcumulable;

                                gRecibos.Rows.Add(NewRow3);
                            }

                    }

                    // Each other payment adds an O row with its own type, key, concept and amount
                    // columns, kept apart from the perception columns.
                    if (item.OtrosPagos != null && item.OtrosPagos.Count > 0)
                    {
                        //Toma el arreglo de OtrosPagos y crea un registro por cada pago
                        foreach (CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity OtrosPago in item.OtrosPagos)
                        {
                            DataRow NewRow = gRecibos.NewRow();
                            //Llena los campos generales:
                            NewRow = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                            //Ahora complementamos con los campos de los otros pagos
                            NewRow["TipoMovimiento"] = "O";
                            NewRow["TipoOtroPago"] = OtrosPago.TipoOtroPago;
                            NewRow["OtroPagoClave"] = OtrosPago.Clave;
                            NewRow["OtroPagoConcepto"] = OtrosPago.Concepto;
                            NewRow["OtroPagoImporte"] = OtrosPago.Importe;
                            NewRow["Procesado"] = 1;

                            // The subsidy and the balance-compensation columns are filled only
                            // when those sub-objects exist, so one O row can carry either, both or
                            // neither.
                            if (OtrosPago.SubsidioAlEmpleo != null)
                                NewRow["OtroPagoSubsidioCausado"] = OtrosPago.SubsidioAlEmpleo.SubsidioCausado;

                            if (OtrosPago.CompensacionSaldosAFavor != null)
                            {
                                NewRow["CompensacionAnio"] = OtrosPago.CompensacionSaldosAFavor.Año;
                                NewRow["CompensacionRemanenteSalFav"] = OtrosPago.CompensacionSaldosAFavor.RemanenteSalFav;
                                NewRow["CompensacionSaldoAFavor"] = OtrosPago.CompensacionSaldosAFavor.SaldoAFavor;
                            }

                            gRecibos.Rows.Add(NewRow);

                        }
                    }

                    if (item.Incapacidades != null && item.Incapacidades.Count > 0)
                    {
                        //Toma el arreglo de Incapacidades y crea un registro por incapacidad
                        foreach (CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity Incap in item.Incapacidades)
                        {
                            DataRow NewRow = gRecibos.NewRow();
                            //Llena los campos generales:
                            NewRow = FillRowInfoNomina12(Comprobante, item, gRecibos.NewRow(), UUID);

                            //Ahora complementamos con los campos de las incapacidades
                            NewRow["TipoMovimiento"] = "I";
                            NewRow["DiasIncapacidad"] = Incap.DiasIncapacidad;
                            NewRow["TipoIncapacidad"] = Incap.TipoIncapacidad;
                            NewRow["ImporteMonetario"] = Incap.ImporteMonetario;
                            NewRow["Procesado"] = 1;

                            gRecibos.Rows.Add(NewRow);
                        }
                    }


                    // An entry that produced no rows adds no table, for example one with no
                    // subcontracts, deductions, perceptions, other payments or incapacities.
                    if (gRecibos.Rows.Count > 0)
                        DataTable_List.Add(gRecibos);
                }
                return DataTable_List;
            }
            catch (Exception)
            {
                // The exception is discarded here, so the caller learns neither which entry nor
                // which field failed.
                return null;
            }
        }

        /// <summary>
        /// Función para llenar los datos existentes en la versión 1.2 del complemento de Nomina
        /// </summary>
        /// <param name="Comprobante">Objeto tipo Comprobante ya cargado desde el CFDi</param>
        /// <param name="Nomina">Objeto tipo NominaEntity ya cargado desde el CFDi</param>
        /// <param name="Row">Objeto tipo DataRow a cargar</param>
        /// <param name="UUID">UUID del CFDI</param>
        /// <returns></returns>
        private DataRow FillRowInfoNomina12(Comprobante Comprobante, CFDLib.Entities.Complementos.Nomina12.NominaEntity Nomina, DataRow Row, string UUID)
        {
            //Genera el resto de la información desde el CFDi en Memoria
            Row["Version"] = Nomina.Version;
            // Fills the columns shared by every row of a payroll entry: header, employer,
            // employee, voucher, totals and movement defaults. It returns the same row it was
            // given. Callers set their movement columns afterwards, so any column they write
            // overrides what this method put there.
            Row["TipoNomina"] = Nomina.TipoNomina;
            // Dates whose year is before 1753, such as an unset DateTime with year 1, are replaced
            // with 1 January 1754, while a payment date of 2017-03-15 passes through unchanged.
            // The same clamp is applied to the start, end and FechaInicioRelLaboral dates.
            Row["FechaPago"] = Nomina.FechaPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaPago;
            Row["FechaInicialPago"] = Nomina.FechaInicialPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaInicialPago;
            Row["FechaFinalPago"] = Nomina.FechaFinalPago.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.FechaFinalPago;
            Row["NumDiasPagados"] = Nomina.NumDiasPagados;

            // When an emitter exists, null text fields are written as the string form of
            // DBNull.Value rather than DBNull itself. Only a missing Emisor gives these columns a
            // real DBNull.
            if (Nomina.Emisor != null)
            {
                Row["EmisorCurp"] = Nomina.Emisor.Curp == null ? System.DBNull.Value.ToString() : Nomina.Emisor.Curp;
                Row["RegistroPatronal"] = Nomina.Emisor.RegistroPatronal == null ? System.DBNull.Value.ToString() : Nomina.Emisor.RegistroPatronal;
                Row["RfcPatronOrigen"] = Nomina.Emisor.RfcPatronOrigen == null ? System.DBNull.Value.ToString() : Nomina.Emisor.RfcPatronOrigen;

                if (Nomina.Emisor.EntidadSNCF != null)
                {
                    Row["OrigenRecurso"] = Nomina.Emisor.EntidadSNCF.OrigenRecurso == null ? System.DBNull.Value.ToString() : Nomina.Emisor.EntidadSNCF.OrigenRecurso;
                    // A zero MontoRecursoPropio is stored as DBNull, so zero and missing cannot be
                    // told apart in the table. The cast to object lets both branches of the
                    // conditional share one type.
                    Row["MontoRecursoPropio"] = Nomina.Emisor.EntidadSNCF.MontoRecursoPropio == 0 ? (object)DBNull.Value : Nomina.Emisor.EntidadSNCF.MontoRecursoPropio;
                }
                else
                {
                    //Este campo es un Enum en la estructura.
                    Row["OrigenRecurso"] = DBNull.Value;

                    //Este campo es de tipo decimal, si no tiene valor se asigna null (DBNull)
                    Row["MontoRecursoPropio"] = DBNull.Value;

                }
            }
            else
            {
                Row["EmisorCurp"] = System.DBNull.Value;
                Row["RegistroPatronal"] = System.DBNull.Value;
                Row["RfcPatronOrigen"] = System.DBNull.Value;
                Row["OrigenRecurso"] = System.DBNull.Value;
                Row["MontoRecursoPropio"] = System.DBNull.Value;
            }


            // Same pattern as the emitter: null text fields of a present Receptor become the
            // string form of DBNull.Value, whereas a missing Receptor writes DBNull in every
            // receptor column.
            if (Nomina.Receptor != null)
            {
                Row["CURP"] = Nomina.Receptor.Curp == null ? System.DBNull.Value.ToString() : Nomina.Receptor.Curp;
                Row["NumSeguridadSocial"] = Nomina.Receptor.NumSeguridadSocial == null ? System.DBNull.Value.ToString() : Nomina.Receptor.NumSeguridadSocial;
                Row["FechaInicioRelLaboral"] = Nomina.Receptor.FechaInicioRelLaboral.Year < 1753 ? new DateTime(1754, 1, 1) : Nomina.Receptor.FechaInicioRelLaboral;
                Row["Antiguedad"] = Nomina.Receptor.Antigüedad == null ? System.DBNull.Value.ToString() : Nomina.Receptor.Antigüedad;
                Row["TipoContrato"] = Nomina.Receptor.TipoContrato == null ? System.DBNull.Value.ToString() : Nomina.Receptor.TipoContrato;
                Row["Sindicalizado"] = Nomina.Receptor.Sindicalizado == null ? System.DBNull.Value.ToString() : Nomina.Receptor.Sindicalizado;
                Row["TipoJornada"] = Nomina.Receptor.TipoJornada == null ? System.DBNull.Value.ToString() : Nomina.Receptor.TipoJornada;
                Row["TipoRegimen"] = Nomina.Receptor.TipoRegimen == null ? System.DBNull.Value.ToString() : Nomina.Receptor.TipoRegimen;
                Row["NumEmpleado"] = Nomina.Receptor.NumEmpleado == null ? System.DBNull.Value.ToString() : Nomina.Receptor.NumEmpleado;
                Row["Departamento"] = Nomina.Receptor.Departamento == null ? System.DBNull.Value.ToString() : Nomina.Receptor.Departamento;
                // Puesto alone is passed through Funciones.sqlEscape before being stored.
                Row["Puesto"] = Nomina.Receptor.Puesto == null ? System.DBNull.Value.ToString() : Funciones.sqlEscape(Nomina.Receptor.Puesto);
                Row["RiesgoPuesto"] = Nomina.Receptor.RiesgoPuesto == null ? System.DBNull.Value.ToString() : Nomina.Receptor.RiesgoPuesto;
                Row["PeriodicidadPago"] = Nomina.Receptor.PeriodicidadPago == null ? System.DBNull.Value.ToString() : Nomina.Receptor.PeriodicidadPago;
                Row["Banco"] = Nomina.Receptor.Banco == null ? System.DBNull.Value.ToString() : Nomina.Receptor.Banco;
                Row["CuentaBancaria"] = Nomina.Receptor.CuentaBancaria == null ? System.DBNull.Value.ToString() : Nomina.Receptor.CuentaBancaria;
                // Salary amounts keep zero as 0, unlike MontoRecursoPropio above, which turns zero
                // into DBNull.
                Row["SalarioBaseCotApor"] = Nomina.Receptor.SalarioBaseCotApor == 0 ? 0 : Nomina.Receptor.SalarioBaseCotApor;
                Row["SalarioDiarioIntegrado"] = Nomina.Receptor.SalarioDiarioIntegrado == 0 ? 0 : Nomina.Receptor.SalarioDiarioIntegrado;
                Row["ClaveEntFed"] = Nomina.Receptor.ClaveEntFed == null ? System.DBNull.Value.ToString() : Nomina.Receptor.ClaveEntFed;
            }
            else
            {
                Row["CURP"] = System.DBNull.Value;
                Row["NumSeguridadSocial"] = System.DBNull.Value;
                Row["FechaInicioRelLaboral"] = System.DBNull.Value;
                Row["Antiguedad"] = System.DBNull.Value;
                Row["TipoContrato"] = System.DBNull.Value;
                Row["Sindicalizado"] = System.DBNull.Value;
                Row["TipoJornada"] = System.DBNull.Value;
                Row["TipoRegimen"] = System.DBNull.Value;
                Row["NumEmpleado"] = System.DBNull.Value;
                Row["Departamento"] = System.DBNull.Value;
                Row["Puesto"] = System.DBNull.Value;
                Row["RiesgoPuesto"] = System.DBNull.Value;
                Row["PeriodicidadPago"] = System.DBNull.Value;
                Row["Banco"] = System.DBNull.Value;
                Row["CuentaBancaria"] = System.DBNull.Value;
                Row["SalarioBaseCotApor"] = System.DBNull.Value;
                Row["SalarioDiarioIntegrado"] = System.DBNull.Value;
                Row["ClaveEntFed"] = System.DBNull.Value;

                // The subcontract columns are set here only when there is no receptor; with a
                // receptor present they are left for the subcontract loop in
                // GetNomina12BookDataSet_List to fill.
                Row["SubRFCLabora"] = System.DBNull.Value;
                Row["SubPorcentajeTiempo"] = System.DBNull.Value;
            }

            // Series_Folios joins serie and folio with no separator, so serie A and folio 123 give
            // A123; a null part contributes nothing to the concatenation.
            Row["Series_Folios"] = Comprobante.serie + Comprobante.folio;
            Row["Folio"] = Comprobante.folio;
            Row["Serie"] = Comprobante.serie;
            //Siempre Sucursal 1 para datos importados del SAT.
            Row["Sucursal"] = 1;
            Row["Moneda"] = Comprobante.Moneda;

            if (Comprobante.TipoCambio != null) 
            {
                if(!String.IsNullOrEmpty(Comprobante.TipoCambio.ToString()))
                {
                    double StringToDouble;
                    if (double.TryParse(Comprobante.TipoCambio.ToString(), out StringToDouble))
                    {
                        Row["TipodeCambio"] = Convert.ToDouble(Comprobante.TipoCambio);
                    }
                }
            }
            
            Row["NoControl"] = DBNull.Value;

            Row["MetodoPago"] = Comprobante.metodoDePago;
            Row["CondicionesDePago"] = Comprobante.condicionesDePago;
            Row["FormaPago"] = Comprobante.formaDePago;

            // RFC has to be written before ClaveNomina below, because that call reads it back from
            // the row.
            Row["RFC"] = Comprobante.Receptor.rfc;
            Row["RazonSocial"] = Comprobante.Receptor.nombre;

            //La dirección fiscal debe ser siempre la que se encuentra explicita en el CFDi, aunque existan direcciones de despacho relacionadas.
            if (Comprobante.Receptor.Domicilio != null)
            {
            // Address columns are written only when the receptor has a Domicilio; otherwise they
            // keep their state in the new row.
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

            Row["Email"] = System.DBNull.Value;

            // Subtotal and Total come from the payroll totals, not from the voucher. With
            // TotalPercepciones 10000, TotalOtrosPagos 500 and TotalDeducciones 1500, Subtotal is
            // 10500 and Total is 9000.
            Row["Subtotal"] = Nomina.TotalPercepciones + Nomina.TotalOtrosPagos;
            Row["IVAImporte"] = System.DBNull.Value;

            // Every row built through this method is marked as imported successfully, whatever its
            // movement kind.
            Row["ErrorMessage"] = "Importado OK";

            Row["Total"] = Nomina.TotalPercepciones + Nomina.TotalOtrosPagos - Nomina.TotalDeducciones;
            // Only the first concept's description is used; an empty Conceptos collection throws
            // at this index.
            Row["ConceptoPago"] = Comprobante.Conceptos[0].descripcion;
            // CrearClaveNomina reads RFC, NumEmpleado and ConceptoPago back from this row, so it
            // must run after they are written. It receives them trimmed, together with the raw
            // payroll start and end dates and the UUID. When Receptor is null, NumEmpleado holds
            // DBNull, and its string form is what gets passed.
            Row["ClaveNomina"] = CrearClaveNomina(Row["RFC"].ToString().Trim(), Row["NumEmpleado"].ToString().Trim(), Nomina.FechaInicialPago, Nomina.FechaFinalPago,
                Row["ConceptoPago"].ToString().Trim(), UUID);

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

        #endregion

    }
}
