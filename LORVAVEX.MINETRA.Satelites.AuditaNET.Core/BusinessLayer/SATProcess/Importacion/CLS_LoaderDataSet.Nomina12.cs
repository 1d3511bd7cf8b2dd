/*
 * Converts an already parsed payroll receipt into a Nomina 1.2 entity, and loads addenda data into
 * the import DataSet. CreateNomina12Object first reads header totals, deductions, disabilities and
 * other payments from tables of the given DataSet. It then walks the nomina12:Nomina elements of
 * the Comprobante's complement XML to fill issuer, receiver and perceptions, writing both halves
 * into the same entity. CargarAddenda and CargarEstadoDeCuentaCombustible parse raw XML and append
 * rows to the AddendaNumOrden and EstadoDeCuentaCombustible tables, taking the UUID from the last
 * row of gMaestra, so they must run after that master row has been added. GetTipoComprobante,
 * GetMonthName and CrearClaveNomina are string helpers for type names, month names and a composite
 * payroll key.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;

using System.Collections.Generic;
using CFDLib;
using CFDlibSerializer.Entities.Cfd32;
using static LORVAVEX.PROCNASA.GLOBAL;




namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Returns null when the DataSet is null, lacks a Nomina table or that table is empty;
        /// otherwise it returns the filled entity. Only the first row of Nomina and of Deducciones
        /// is read, while Deduccion, Incapacidad and OtroPago contribute one list item per row.
        /// Comprobante.Complemento is dereferenced directly once the Nomina table has rows, so the
        /// caller must pass a comprobante with a complement. Any failure, including the missing
        /// Deduccion error below, is rethrown as a plain Exception carrying the original message
        /// and stack trace.
        /// </summary>
        private CFDLib.Entities.Complementos.Nomina12.NominaEntity CreateNomina12Object(DataSet Ds, Comprobante Comprobante)
        {
            try
            {
                // The entity is created up front but returned only when the Nomina table has rows;
                // otherwise it is discarded and null is returned.
                CFDLib.Entities.Complementos.Nomina12.NominaEntity Nomina = new CFDLib.Entities.Complementos.Nomina12.NominaEntity();
                if (Ds != null && Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0)
                {
                    // Obj and Nomina refer to the same instance, so fields set through either name
                    // end up on the returned object. The XML part below mixes both names, for
                    // example creating Nomina.Emisor and then filling Obj.Emisor.EntidadSNCF.
                    CFDLib.Entities.Complementos.Nomina12.NominaEntity Obj = Nomina;

                    // PROCESAR LOS DATOS DEL DATASET EN EL OBJETO DE NOMINA
                    if (Ds.Tables["Nomina"].Columns.Contains("Version"))
                        Obj.Version = Ds.Tables["Nomina"].Rows[0]["Version"].ToString();
                    if (Ds.Tables["Nomina"].Columns.Contains("TipoNomina"))
                        Obj.TipoNomina = Ds.Tables["Nomina"].Rows[0]["TipoNomina"].ToString();
                    // Each numeric column is checked for DBNull before conversion, so a null total
                    // leaves the entity's default. The value goes through ToString and then
                    // Convert.ToDecimal, which parses text under the current culture: a column
                    // holding the text 1500.50 yields 1500.50m only where the period is the
                    // decimal separator.
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalPercepciones"))
                        if (Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"] != DBNull.Value)
                            Obj.TotalPercepciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalDeducciones"))
                        if (Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"] != DBNull.Value)
                            Obj.TotalDeducciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalOtrosPagos"))
                        if (Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"] != DBNull.Value)
                            Obj.TotalOtrosPagos = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("NumDiasPagados"))
                        if (Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"] != DBNull.Value)
                            Obj.NumDiasPagados = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"].ToString());
                    // The date columns go straight to DateTime.Parse under the current culture. An
                    // empty or unparseable value throws, and the catch at the end turns that into
                    // the method's exception.
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaInicialPago"))
                        Obj.FechaInicialPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaInicialPago"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaFinalPago"))
                        Obj.FechaFinalPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaFinalPago"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaPago"))
                        Obj.FechaPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaPago"].ToString());

                    // The Deducciones block runs only when that table has rows. Its totals come
                    // from its first row, and the detail list comes from the separate Deduccion
                    // table.
                    if (Ds.Tables.Contains("Deducciones") &&
                        Ds.Tables["Deducciones"].Rows.Count > 0)
                    {
                        Obj.Deducciones = new CFDLib.Entities.Complementos.Nomina12.DeduccionesEntity();
                        // Deduction totals come from row 0 of Deducciones; a DBNull in either
                        // total leaves that property at its default.
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalImpuestosRetenidos"))
                            if (Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"] != DBNull.Value)
                                Obj.Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"].ToString());
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalOtrasDeducciones"))
                            if (Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"] != DBNull.Value)
                                Obj.Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"].ToString());

                        // A Deducciones table with rows but no Deduccion rows is treated as an
                        // error. The else branch throws, which aborts the whole build rather than
                        // returning a partial entity.
                        if (Ds.Tables.Contains("Deduccion") && Ds.Tables["Deduccion"].Rows.Count > 0)
                        {
                            Obj.Deducciones.Deducciones = new List<CFDLib.Entities.Complementos.Nomina12.DeduccionEntity>();

                            // Every row of the Deduccion table becomes one list item in table
                            // order; rows are not filtered by which Deducciones row they belong
                            // to.
                            foreach (DataRow Row in Ds.Tables["Deduccion"].Rows)
                            {
                                CFDLib.Entities.Complementos.Nomina12.DeduccionEntity deduccion = new CFDLib.Entities.Complementos.Nomina12.DeduccionEntity();

                                if (Ds.Tables["Deduccion"].Columns.Contains("Clave"))
                                    deduccion.Clave = Row["Clave"].ToString();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Concepto"))
                                    deduccion.Concepto = Row["Concepto"].ToString();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Importe"))
                                    if (Row["Importe"] != DBNull.Value)
                                        deduccion.Importe = Convert.ToDecimal(Row["Importe"].ToString());
                                if (Ds.Tables["Deduccion"].Columns.Contains("TipoDeduccion"))
                                    deduccion.TipoDeduccion = Row["TipoDeduccion"].ToString();

                                Obj.Deducciones.Deducciones.Add(deduccion);
                            }
                        }
                        else
                            throw new Exception("Este archivo no tiene nodo deduccion.");
                    }


                    // Disabilities are loaded only when both the Incapacidades wrapper table and
                    // at least one Incapacidad row exist; otherwise Obj.Incapacidades is left as
                    // the entity's constructor set it.
                    if (Ds.Tables.Contains("Incapacidades") && Ds.Tables.Contains("Incapacidad") && Ds.Tables["Incapacidad"].Rows.Count > 0)
                    {
                        // Each Incapacidad row, in table order, becomes one list item, with no
                        // filtering by parent.
                        Obj.Incapacidades = new List<CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity>();

                        foreach (DataRow Row in Ds.Tables["Incapacidad"].Rows)
                        {
                            CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity incapaciades = new CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity();

                            if (Ds.Tables["Incapacidad"].Columns.Contains("ImporteMonetario"))
                                if (Row["ImporteMonetario"] != DBNull.Value)
                                    incapaciades.ImporteMonetario = Convert.ToDecimal(Row["ImporteMonetario"].ToString());
                            // DiasIncapacidad is trimmed, parsed as decimal and then cast to int,
                            // which truncates toward zero. A value of " 3.0 " becomes 3, and 2.9
                            // would become 2.
                            if (Ds.Tables["Incapacidad"].Columns.Contains("DiasIncapacidad"))
                                if (Row["DiasIncapacidad"] != DBNull.Value)
                                    incapaciades.DiasIncapacidad = (int)Convert.ToDecimal(Row["DiasIncapacidad"].ToString().Trim());
                            if (Ds.Tables["Incapacidad"].Columns.Contains("TipoIncapacidad"))
                                incapaciades.TipoIncapacidad = Row["TipoIncapacidad"].ToString();

                            Obj.Incapacidades.Add(incapaciades);
                        }
                    }


                    // Every OtroPago row is built here. Each one reads only the SubsidioAlEmpleo
                    // and CompensacionSaldosAFavor rows nested under it.
                    if (Ds.Tables.Contains("OtrosPagos") && Ds.Tables.Contains("OtroPago") && Ds.Tables["OtroPago"].Rows.Count > 0)
                    {
                        // One OtroPagoEntity is created per OtroPago row, in table order. It is
                        // added to the list only after its nested subsidy and compensation have
                        // been attached.
                        Obj.OtrosPagos = new List<CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity>();

                        foreach (DataRow Row in Ds.Tables["OtroPago"].Rows)
                        {
                            CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity otrospagos = new CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity();

                            if (Ds.Tables["OtroPago"].Columns.Contains("TipoOtroPago"))
                                otrospagos.TipoOtroPago = Row["TipoOtroPago"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Clave"))
                                otrospagos.Clave = Row["Clave"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Concepto"))
                                otrospagos.Concepto = Row["Concepto"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Importe"))
                                if (Row["Importe"] != DBNull.Value)
                                    otrospagos.Importe = Convert.ToDecimal(Row["Importe"].ToString());

                            // When the SubsidioAlEmpleo table is absent from the DataSet, no
                            // OtroPago gets a subsidy.
                            if (Ds.Tables.Contains("SubsidioAlEmpleo"))
                            {
                                // Only the SubsidioAlEmpleo rows nested in this OtroPago are read.
                                foreach (DataRow subsidio in ChildRowsOf(Row, Ds.Tables["SubsidioAlEmpleo"]))
                                {
                                    CFDLib.Entities.Complementos.Nomina12.SubsidioAlEmpleoEntity subsidioalempleo = new CFDLib.Entities.Complementos.Nomina12.SubsidioAlEmpleoEntity();
                                    if (Ds.Tables["SubsidioAlEmpleo"].Columns.Contains("SubsidioCausado"))
                                        if (subsidio["SubsidioCausado"] != DBNull.Value)
                                            subsidioalempleo.SubsidioCausado = Convert.ToDecimal(subsidio["SubsidioCausado"].ToString());

                                    // The property holds a single object, so if ChildRowsOf yields
                                    // several rows the last one processed replaces the earlier
                                    // ones. With no matching rows, SubsidioAlEmpleo is left unset.
                                    otrospagos.SubsidioAlEmpleo = subsidioalempleo;
                                }
                            }

                            if (Ds.Tables.Contains("CompensacionSaldosAFavor"))
                            {
                                // This follows the same rule as the subsidy: each OtroPago
                                // receives only its own CompensacionSaldosAFavor row.
                                foreach (DataRow saldoafavor in ChildRowsOf(Row, Ds.Tables["CompensacionSaldosAFavor"]))
                                {
                                    CFDLib.Entities.Complementos.Nomina12.CompensacionSaldosAFavorEntity compensacionsaldosafavor = new CFDLib.Entities.Complementos.Nomina12.CompensacionSaldosAFavorEntity();
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("SaldoAFavor"))
                                        if (saldoafavor["SaldoAFavor"] != DBNull.Value)
                                            compensacionsaldosafavor.SaldoAFavor = Convert.ToDecimal(saldoafavor["SaldoAFavor"].ToString());
                                    // Año is parsed as a whole number with Convert.ToInt32, so
                                    // text such as 2.5 throws, which aborts the whole build.
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("Año"))
                                        if (saldoafavor["Año"] != DBNull.Value)
                                            compensacionsaldosafavor.Año = Convert.ToInt32(saldoafavor["Año"].ToString());
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("RemanenteSalFav"))
                                        if (saldoafavor["RemanenteSalFav"] != DBNull.Value)
                                            compensacionsaldosafavor.RemanenteSalFav = Convert.ToDecimal(saldoafavor["RemanenteSalFav"].ToString());

                                    // As with the subsidy, several matching rows leave only the
                                    // last one on this OtroPago.
                                    otrospagos.CompensacionSaldosAFavor = compensacionsaldosafavor;
                                }
                            }


                            // The OtroPago is added even when it had no nested subsidy or
                            // compensation rows.
                            Obj.OtrosPagos.Add(otrospagos);
                        }
                    }

                    // From here the raw complement XML is read instead of the DataSet, for the
                    // sections handled only here: issuer, receiver and perceptions. An empty or
                    // null Any list skips this part, and the entity is returned with only the
                    // DataSet-based fields.
                    if (Comprobante.Complemento.Any != null && Comprobante.Complemento.Any.Count > 0)
                    {
                        foreach (XmlElement node in Comprobante.Complemento.Any)
                        {
                            // The match is on the qualified name, so it finds the element only
                            // when its prefix is literally nomina12; a different prefix for the
                            // same namespace is skipped. If several such elements exist, each pass
                            // replaces Emisor, Receptor and Percepciones, so the last one wins.
                            if (node.Name == "nomina12:Nomina")
                            {
                                //Emisor
                                if (node.GetElementsByTagName("nomina12:Emisor").Count > 0)
                                {
                                    Nomina.Emisor = new CFDLib.Entities.Complementos.Nomina12.EmisorEntity();
                                    // GetElementsByTagName searches all descendants of the Nomina
                                    // node, and only the first match is used.
                                    XmlNode EmisorNode = node.GetElementsByTagName("nomina12:Emisor").Item(0);
                                    // The element's OuterXml is reread as an XML fragment and
                                    // loaded into a fresh DataSet. Schema inference then turns its
                                    // attributes into columns of the first table, and nested child
                                    // elements such as EntidadSNCF into tables of their own.
                                    XmlTextReader EmisorReader = new XmlTextReader(EmisorNode.OuterXml, XmlNodeType.Element, null);
                                    DataSet EmisorDs = new DataSet();
                                    // ReadXml infers the schema from this single fragment, so
                                    // columns exist only for attributes present on this Emisor;
                                    // the Columns.Contains checks below skip the absent ones.
                                    EmisorDs.ReadXml(EmisorReader);
                                    // Tables[0] is the table inferred for the Emisor element
                                    // itself. If it had several rows, each would overwrite the
                                    // same fields and the last would remain.
                                    if (EmisorDs.Tables.Count > 0)
                                    {
                                        DataTable EmisorTable = new DataTable();
                                        EmisorTable = EmisorDs.Tables[0];
                                        foreach (DataRow EmisorRow in EmisorTable.Rows)
                                        {
                                            if (EmisorTable.Columns.Contains("RfcPatronOrigen"))
                                                Nomina.Emisor.RfcPatronOrigen = EmisorRow["RfcPatronOrigen"].ToString();
                                            if (EmisorTable.Columns.Contains("Curp"))
                                                Nomina.Emisor.Curp = EmisorRow["Curp"].ToString();
                                            if (EmisorTable.Columns.Contains("RegistroPatronal"))
                                                Nomina.Emisor.RegistroPatronal = EmisorRow["RegistroPatronal"].ToString();
                                        }
                                    }
                                    if (EmisorDs.Tables.Contains("EntidadSNCF"))
                                    {
                                        // An empty EntidadSNCFEntity is assigned first and then
                                        // replaced by each row in turn. With one row the result
                                        // holds that row's values; with zero rows it stays empty.
                                        Obj.Emisor.EntidadSNCF = new CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity();
                                        foreach (DataRow Row in EmisorDs.Tables["EntidadSNCF"].Rows)
                                        {
                                            CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity entidadSNCF = new CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity();
                                            if (EmisorDs.Tables["EntidadSNCF"].Columns.Contains("OrigenRecurso"))
                                                entidadSNCF.OrigenRecurso = Row["OrigenRecurso"].ToString();
                                            if (EmisorDs.Tables["EntidadSNCF"].Columns.Contains("MontoRecursoPropio"))
                                                if (Row["MontoRecursoPropio"] != DBNull.Value)
                                                    entidadSNCF.MontoRecursoPropio = Convert.ToDecimal(Row["MontoRecursoPropio"].ToString());

                                            Obj.Emisor.EntidadSNCF = entidadSNCF;
                                        }
                                    }
                                }

                                //Receptor
                                if (node.GetElementsByTagName("nomina12:Receptor").Count > 0)
                                {
                                    Nomina.Receptor = new CFDLib.Entities.Complementos.Nomina12.ReceptorEntity();
                                    XmlNode ReceptorNode = node.GetElementsByTagName("nomina12:Receptor").Item(0);
                                    XmlTextReader ReceptorReader = new XmlTextReader(ReceptorNode.OuterXml, XmlNodeType.Element, null);
                                    DataSet ReceptorDs = new DataSet();
                                    ReceptorDs.ReadXml(ReceptorReader);
                                    DataTable ReceptorTable = new DataTable();
                                    // The first inferred table holds the Receptor attributes; as
                                    // with Emisor, any further rows would overwrite the same
                                    // fields.
                                    ReceptorTable = ReceptorDs.Tables[0];
                                    // Optional attributes missing from this Receptor produce no
                                    // column, and the Contains checks then leave the matching
                                    // properties untouched.
                                    foreach (DataRow ReceptorRow in ReceptorTable.Rows)
                                    {
                                        if (ReceptorTable.Columns.Contains("ClaveEntFed"))
                                            Nomina.Receptor.ClaveEntFed = ReceptorRow["ClaveEntFed"].ToString();
                                        if (ReceptorTable.Columns.Contains("SalarioDiarioIntegrado"))
                                            if (ReceptorRow["SalarioDiarioIntegrado"] != DBNull.Value)
                                                Nomina.Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(ReceptorRow["SalarioDiarioIntegrado"].ToString());
                                        if (ReceptorTable.Columns.Contains("SalarioBaseCotApor"))
                                            if (ReceptorRow["SalarioBaseCotApor"] != DBNull.Value)
                                                Nomina.Receptor.SalarioBaseCotApor = Convert.ToDecimal(ReceptorRow["SalarioBaseCotApor"].ToString());
                                        if (ReceptorTable.Columns.Contains("Banco"))
                                            Nomina.Receptor.Banco = ReceptorRow["Banco"].ToString();
                                        if (ReceptorTable.Columns.Contains("PeriodicidadPago"))
                                            Nomina.Receptor.PeriodicidadPago = ReceptorRow["PeriodicidadPago"].ToString();
                                        if (ReceptorTable.Columns.Contains("RiesgoPuesto"))
                                            Nomina.Receptor.RiesgoPuesto = ReceptorRow["RiesgoPuesto"].ToString();
                                        if (ReceptorTable.Columns.Contains("Puesto"))
                                            Nomina.Receptor.Puesto = ReceptorRow["Puesto"].ToString();
                                        if (ReceptorTable.Columns.Contains("Departamento"))
                                            Nomina.Receptor.Departamento = ReceptorRow["Departamento"].ToString();
                                        if (ReceptorTable.Columns.Contains("NumEmpleado"))
                                            Nomina.Receptor.NumEmpleado = ReceptorRow["NumEmpleado"].ToString();
                                        if (ReceptorTable.Columns.Contains("TipoRegimen"))
                                            Nomina.Receptor.TipoRegimen = ReceptorRow["TipoRegimen"].ToString();
                                        if (ReceptorTable.Columns.Contains("TipoJornada"))
                                            Nomina.Receptor.TipoJornada = ReceptorRow["TipoJornada"].ToString();
                                        if (ReceptorTable.Columns.Contains("Sindicalizado"))
                                            Nomina.Receptor.Sindicalizado = ReceptorRow["Sindicalizado"].ToString();
                                        if (ReceptorTable.Columns.Contains("TipoContrato"))
                                            Nomina.Receptor.TipoContrato = ReceptorRow["TipoContrato"].ToString();
                                        if (ReceptorTable.Columns.Contains("Antigüedad"))
                                            Nomina.Receptor.Antigüedad = ReceptorRow["Antigüedad"].ToString();
                                        // FechaInicioRelLaboral goes through DateTime.Parse under
                                        // the current culture and throws on an empty or malformed
                                        // value.
                                        if (ReceptorTable.Columns.Contains("FechaInicioRelLaboral"))
                                            Nomina.Receptor.FechaInicioRelLaboral = DateTime.Parse(ReceptorRow["FechaInicioRelLaboral"].ToString());
                                        if (ReceptorTable.Columns.Contains("NumSeguridadSocial"))
                                            Nomina.Receptor.NumSeguridadSocial = ReceptorRow["NumSeguridadSocial"].ToString();
                                        if (ReceptorTable.Columns.Contains("Curp"))
                                            Nomina.Receptor.Curp = ReceptorRow["Curp"].ToString();
                                        if (ReceptorTable.Columns.Contains("CuentaBancaria"))
                                            Nomina.Receptor.CuentaBancaria = ReceptorRow["CuentaBancaria"].ToString();
                                    }
                                    // Each SubContratacion element becomes its own row in the
                                    // inferred table and one list item here, so, unlike
                                    // EntidadSNCF, all of them are kept.
                                    if (ReceptorDs.Tables.Contains("SubContratacion"))
                                    {
                                        Obj.Receptor.SubContrataciones = new List<CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity>();
                                        foreach (DataRow Row in ReceptorDs.Tables["SubContratacion"].Rows)
                                        {
                                            CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity subcontratacion = new CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity();
                                            if (ReceptorDs.Tables["SubContratacion"].Columns.Contains("RfcLabora"))
                                                subcontratacion.RfcLabora = Row["RfcLabora"].ToString();
                                            if (ReceptorDs.Tables["SubContratacion"].Columns.Contains("PorcentajeTiempo"))
                                                if (Row["PorcentajeTiempo"] != DBNull.Value)
                                                    subcontratacion.PorcentajeTiempo = Convert.ToDecimal(Row["PorcentajeTiempo"].ToString());

                                            Obj.Receptor.SubContrataciones.Add(subcontratacion);
                                        }
                                    }
                                }

                                //Percepciones
                                if (node.GetElementsByTagName("nomina12:Percepciones").Count > 0)
                                {
                                    Nomina.Percepciones = new CFDLib.Entities.Complementos.Nomina12.PercepcionesEntity();
                                    // Only the first Percepciones element is read. Its totals come
                                    // from attributes matched by exact name, and attributes not
                                    // listed in the switch are ignored.
                                    XmlNode PercepcionesAttr = node.GetElementsByTagName("nomina12:Percepciones")[0];
                                    foreach (XmlAttribute AtrrPercepciones in PercepcionesAttr.Attributes)
                                    {
                                        switch (AtrrPercepciones.Name)
                                        {
                                            case "TotalExento":
                                                // Conversion uses the current culture; a value that
                                                // fails to convert throws out of the attribute loop,
                                                // and the catch at the end rethrows it.
                                                Nomina.Percepciones.TotalExento = Convert.ToDecimal(AtrrPercepciones.Value);
                                                break;
                                            case "TotalGravado":
                                                Nomina.Percepciones.TotalGravado = Convert.ToDecimal(AtrrPercepciones.Value);
                                                break;
                                            case "TotalSueldos":
                                                Nomina.Percepciones.TotalSueldos = Convert.ToDecimal(AtrrPercepciones.Value);
                                                break;
                                            default:
                                                break;
                                        }
                                    }

                                    // The list is created even when no Percepcion element follows,
                                    // so Percepciones.Percepciones is never null once the
                                    // Percepciones element exists.
                                    Nomina.Percepciones.Percepciones = new List<CFDLib.Entities.Complementos.Nomina12.PercepcionEntity>();
                                    // The exact name nomina12:Percepcion does not match the
                                    // nomina12:Percepciones wrapper. The search covers every
                                    // descendant of the Nomina node, not only the children of the
                                    // first Percepciones element.
                                    foreach (XmlNode PercepcionNode in node.GetElementsByTagName("nomina12:Percepcion"))
                                    {
                                        CFDLib.Entities.Complementos.Nomina12.PercepcionEntity Percepcion = new CFDLib.Entities.Complementos.Nomina12.PercepcionEntity();
                                        foreach (XmlAttribute PercepacionesAttr in PercepcionNode.Attributes)
                                        {
                                            switch (PercepacionesAttr.Name)
                                            {
                                                case "Clave":
                                                    Percepcion.Clave = PercepacionesAttr.Value;
                                                    break;
                                                case "Concepto":
                                                    Percepcion.Concepto = PercepacionesAttr.Value;
                                                    break;
                                                case "ImporteExento":
                                                    Percepcion.ImporteExento = Convert.ToDecimal(PercepacionesAttr.Value);
                                                    break;
                                                case "ImporteGravado":
                                                    Percepcion.ImporteGravado = Convert.ToDecimal(PercepacionesAttr.Value);
                                                    break;
                                                case "TipoPercepcion":
                                                    Percepcion.TipoPercepcion = PercepacionesAttr.Value;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }

                                        // HorasExtra and AccionesOTitulos are looked up among
                                        // direct child nodes only, each in its own pass. A
                                        // Percepcion with no HorasExtra children still gets an
                                        // empty list assigned.
                                        List<CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity> HorasExtraLst = new List<CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity>();
                                        // 36330: Error al Cargar Recibos con Horas Extras
                                        foreach (XmlNode PercepcionChildNode in PercepcionNode.ChildNodes)
                                        {
                                            // The child name must be exactly nomina12:HorasExtra;
                                            // text or comment child nodes fail the comparison and
                                            // are skipped.
                                            if (PercepcionChildNode.Name.ToString() == "nomina12:HorasExtra")
                                            {
                                                CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity HorasExtra = new CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity();
                                                foreach (XmlAttribute HorasExtraAttr in PercepcionChildNode.Attributes)
                                                {
                                                    switch (HorasExtraAttr.Name)
                                                    {
                                                        case "TipoHoras":
                                                            HorasExtra.TipoHoras = HorasExtraAttr.Value;
                                                            break;
                                                        case "Dias":
                                                            // Dias and HorasExtra are parsed with
                                                            // Convert.ToInt32, so a fractional value such as 1.5
                                                            // throws; only ImportePagado is decimal.
                                                            HorasExtra.Dias = Convert.ToInt32(HorasExtraAttr.Value);
                                                            break;
                                                        case "HorasExtra":
                                                            HorasExtra.HorasExtra = Convert.ToInt32(HorasExtraAttr.Value);
                                                            break;
                                                        case "ImportePagado":
                                                            HorasExtra.ImportePagado = Convert.ToDecimal(HorasExtraAttr.Value);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                                HorasExtraLst.Add(HorasExtra);
                                            }
                                        }
                                        Percepcion.HorasExtra = HorasExtraLst;

                                        //NOMINA12.1
                                        foreach (XmlNode PercepcionChildNode in PercepcionNode.ChildNodes)
                                        {
                                            // Each AccionesOTitulos child replaces the previous
                                            // one on the same Percepcion, so only the last is
                                            // kept.
                                            if (PercepcionChildNode.Name.ToString() == "nomina12:AccionesOTitulos")
                                            {
                                                CFDLib.Entities.Complementos.Nomina12.AccionesOTitulosEntity AccionesOTitulos = new CFDLib.Entities.Complementos.Nomina12.AccionesOTitulosEntity();
                                                foreach (XmlAttribute AccionesOTitulosAttr in PercepcionChildNode.Attributes)
                                                {
                                                    switch (AccionesOTitulosAttr.Name)
                                                    {
                                                        case "ValorMercado":
                                                            AccionesOTitulos.ValorMercado = Convert.ToDecimal(AccionesOTitulosAttr.Value);
                                                            break;
                                                        case "PrecioAlOtorgarse":
                                                            AccionesOTitulos.PrecioAlOtorgarse = Convert.ToDecimal(AccionesOTitulosAttr.Value);
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }
                                                Percepcion.AccionesOTitulos = AccionesOTitulos;
                                            }
                                        }
                                        Nomina.Percepciones.Percepciones.Add(Percepcion);
                                    }

                                    // JubilacionPensionRetiro and SeparacionIndemnizacion are
                                    // searched across the whole Nomina node and stored as single
                                    // objects; when several exist, the last one found overwrites
                                    // the others. Neither is looked for unless the Percepciones
                                    // element exists.
                                    foreach (XmlNode JubilacionPensionRetiroNode in node.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
                                    {
                                        CFDLib.Entities.Complementos.Nomina12.JubilacionPensionRetiroEntity JubilacionPensionRetiro = new CFDLib.Entities.Complementos.Nomina12.JubilacionPensionRetiroEntity();
                                        foreach (XmlAttribute JubilacionPensionRetiroAttr in JubilacionPensionRetiroNode.Attributes)
                                        {
                                            switch (JubilacionPensionRetiroAttr.Name)
                                            {
                                                case "TotalUnaExhibicion":
                                                    JubilacionPensionRetiro.TotalUnaExhibicion = Convert.ToDecimal(JubilacionPensionRetiroAttr.Value);
                                                    break;
                                                case "TotalParcialidad":
                                                    JubilacionPensionRetiro.TotalParcialidad = Convert.ToDecimal(JubilacionPensionRetiroAttr.Value);
                                                    break;
                                                case "MontoDiario":
                                                    JubilacionPensionRetiro.MontoDiario = Convert.ToDecimal(JubilacionPensionRetiroAttr.Value);
                                                    break;
                                                case "IngresoAcumulable":
                                                    JubilacionPensionRetiro.IngresoAcumulable = Convert.ToDecimal(JubilacionPensionRetiroAttr.Value);
                                                    break;
                                                case "IngresoNoAcumulable":
                                                    JubilacionPensionRetiro.IngresoNoAcumulable = Convert.ToDecimal(JubilacionPensionRetiroAttr.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        Nomina.Percepciones.JubilacionPensionRetiro = JubilacionPensionRetiro;
                                    }

                                    foreach (XmlNode SeparacionIndemnizacionNode in node.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
                                    {
                                        CFDLib.Entities.Complementos.Nomina12.SeparacionIndemnizacionEntity SeparacionIndemnizacion = new CFDLib.Entities.Complementos.Nomina12.SeparacionIndemnizacionEntity();
                                        foreach (XmlAttribute SeparacionIndemnizacionAttr in SeparacionIndemnizacionNode.Attributes)
                                        {
                                            switch (SeparacionIndemnizacionAttr.Name)
                                            {
                                                case "NumAñosServicio":
                                                    // NumAñosServicio is parsed as an int, so a
                                                    // fractional value throws and aborts the build.
                                                    SeparacionIndemnizacion.NumAñosServicio = Convert.ToInt32(SeparacionIndemnizacionAttr.Value);
                                                    break;
                                                case "TotalPagado":
                                                    SeparacionIndemnizacion.TotalPagado = Convert.ToDecimal(SeparacionIndemnizacionAttr.Value);
                                                    break;
                                                case "UltimoSueldoMensOrd":
                                                    SeparacionIndemnizacion.UltimoSueldoMensOrd = Convert.ToDecimal(SeparacionIndemnizacionAttr.Value);
                                                    break;
                                                case "IngresoAcumulable":
                                                    SeparacionIndemnizacion.IngresoAcumulable = Convert.ToDecimal(SeparacionIndemnizacionAttr.Value);
                                                    break;
                                                case "IngresoNoAcumulable":
                                                    SeparacionIndemnizacion.IngresoNoAcumulable = Convert.ToDecimal(SeparacionIndemnizacionAttr.Value);
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        Nomina.Percepciones.SeparacionIndemnizacion = SeparacionIndemnizacion;
                                    }
                                }
                            }
                        }
                    }
                    // This is reached only when the Nomina table had rows. The entity is returned
                    // whether or not the XML part found anything.
                    return Nomina;
                }
                // A null DataSet, a missing Nomina table and an empty one all yield null rather
                // than an empty entity, so callers must test for null.
                return null;
            }
            catch (Exception ex)
            {
                // The rethrown exception flattens the original into its message plus stack trace
                // text, without keeping its type or an inner exception. The deduction error raised
                // above reaches the caller this way.
                throw new Exception($"{ex.Message}\n{ex.StackTrace}");
            }
        }
        /// <summary>
        /// Regresa el tipo de comprobante.
        /// </summary>
        /// <param name="tipo">Tipo archivo para converti</param>
        /// <returns>Regreas el tipo de acuerdo al comprobante.</returns>
        public string GetTipoComprobante(string tipo)
        {
            // Matching is on the upper-cased code, so lower-case p and P both give pago. A null
            // tipo throws NullReferenceException at ToUpper.
            switch (tipo.ToUpper())
            {
                case "P":
                    return "pago";
                case "I":
                    return "ingreso";
                case "E":
                    return "egreso";
                case "T":
                    return "traslado";
                case "N": // Regreso egreso para que cumpla con la serie de logica que tenia originalmente 22052021
                    return "egreso";
                default:
                    // Codes outside the list pass through lower-cased, so Nomina becomes nomina
                    // and Ingreso becomes ingreso.
                    return tipo.ToLower();
            }
        }
        /// <summary>
        /// Regresa el nombre del mes al cual pertenece la nómina
        /// </summary>
        /// <param name="FechaPago">Fecha de pago de la nómina.</param>
        /// <returns></returns>
        private string GetMonthName(DateTime FechaPago)
        {
            // Maps the month number to its Spanish name; for example, a payment date in month 9
            // returns Septiembre.
            switch (FechaPago.Month)
            {
                case 1:
                    return "Enero";
                case 2:
                    return "Febrero";
                case 3:
                    return "Marzo";
                case 4:
                    return "Abril";
                case 5:
                    return "Mayo";
                case 6:
                    return "Junio";
                case 7:
                    return "Julio";
                case 8:
                    return "Agosto";
                case 9:
                    return "Septiembre";
                case 10:
                    return "Octubre";
                case 11:
                    return "Noviembre";
                case 12:
                    return "Diciembre";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Regresa la clave del empleado que va a ser guardada en la base de datos.
        /// </summary>
        /// <param name="RFC"></param>
        /// <param name="NumEmpleado"></param>
        /// <param name="FechaInicial"></param>
        /// <param name="FechaFin"></param>
        /// <param name="TipoNomina"></param>
        /// <param name="UUID"></param>
        /// <returns></returns>
        private string CrearClaveNomina(string RFC, string NumEmpleado, DateTime FechaInicial, DateTime FechaFin, string TipoNomina, string UUID)
        {
            try
            {
                // Spaces are stripped from TipoNomina, so a value such as "O " contributes O. A
                // null or empty type contributes nothing to the key.
                if (!string.IsNullOrEmpty(TipoNomina))
                    TipoNomina = TipoNomina.ToString().Replace(" ", "");
                else
                    TipoNomina = string.Empty;
                // The key is the plain concatenation of RFC, NumEmpleado, start date, end date,
                // hyphen-free UUID and type, with each date written as eight digits in
                // year-month-day order. For example, RFC ABC, employee 15, UUID ab-cd and type O
                // give ABC15, then the sixteen date digits, then abcdO. No separators are
                // inserted. A null UUID throws at Replace, while a null RFC or NumEmpleado
                // contributes an empty string.
                string clave = $"{RFC}{NumEmpleado}{FechaInicial.ToString("yyyyMMdd")}{FechaFin.ToString("yyyyMMdd")}{UUID.Replace("-", string.Empty)}{TipoNomina}";
                return clave; 
            }
            catch (Exception ex)
            {
                // Only the message is kept when rethrowing; the original stack trace and exception
                // type are not carried over.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Finds the first non-blank numOrden element in the raw XML and, if there is one, appends
        /// one row to the AddendaNumOrden table, linked to the current comprobante by UUID. Invalid
        /// XML adds nothing.
        /// </summary>
        private void CargarAddenda(DataSet data, string XmlContent)
        {
            string numOrden = string.Empty;
            XmlDocument XDoc = new System.Xml.XmlDocument();
            try
            {
                // A parse failure is swallowed; the document then has no DocumentElement, which
                // the check below uses to skip all work.
                XDoc.LoadXml(XmlContent);
            }
            catch (Exception)
            {
            }
            // XDoc was just constructed and is never null here; DocumentElement is what shows
            // whether LoadXml succeeded.
            if (XDoc != null && XDoc.DocumentElement != null)
            {
                // Elements are matched by the qualified name numOrden across the whole document,
                // so a prefixed element would not match. The loop stops at the first one whose
                // inner text is not blank, passing over blank earlier occurrences.
                XmlNodeList orderNums = XDoc.GetElementsByTagName("numOrden");
                foreach (XmlNode orderNum in orderNums)
                {
                    numOrden = orderNum.InnerText;
                    if (!string.IsNullOrWhiteSpace(numOrden))
                    {
                        break;
                    }
                }
                if (!string.IsNullOrWhiteSpace(numOrden))
                {
                    // Agregar el registro secundario
                    int cveEnc = data.Tables["AddendaNumOrden"].Rows.Count;
                    // CVE_ENC and NUM_DOC are the current row count plus one, so with two existing
                    // rows the new row gets 3. The UUID is copied from the last gMaestra row, so
                    // the comprobante's master row must already be there; with gMaestra empty, the
                    // index doObj - 1 is -1 and throws.
                    int doObj = data.Tables["gMaestra"].Rows.Count;
                    DataRow rwMasterDetail = data.Tables["AddendaNumOrden"].NewRow();
                    rwMasterDetail["CVE_ENC"] = cveEnc + 1;
                    rwMasterDetail["CVE_BLOQ"] = DBNull.Value;
                    rwMasterDetail["NUM_DOC"] = cveEnc + 1;
                    rwMasterDetail["FHA_ALTA"] = DateTime.Now;
                    rwMasterDetail["FHA_CAMBIO"] = DBNull.Value;
                    // gUsuario comes from the static import of GLOBAL and supplies the login
                    // recorded for the new row.
                    rwMasterDetail["USUARIO"] = gUsuario.Login;
                    rwMasterDetail["ULTIMOUSR"] = DBNull.Value;
                    rwMasterDetail["ACTUALIZADO"] = DBNull.Value;
                    rwMasterDetail["NUMDOCPADRE"] = 0;
                    rwMasterDetail["BLQPADRE"] = 0;
                    rwMasterDetail["CONT_ENC"] = 1;
                    rwMasterDetail["numOrden"] = numOrden;
                    rwMasterDetail["UUID"] = data.Tables["gMaestra"].Rows[doObj - 1]["UUID"].ToString();
                    // NewRow alone does not place the row in the table; it is attached here, after
                    // every column has been set.
                    rwMasterDetail.Table.Rows.Add(rwMasterDetail);
                }
            }
        }
        /// <summary>
        /// Carga al DataSet la Addenda de Estado de Cuenta de Combustible.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="XmlContent"></param>
        private void CargarEstadoDeCuentaCombustible(DataSet data, string XmlContent)
        {
            // As in CargarAddenda, invalid XML is swallowed; the empty document then yields no
            // nodes, and nothing is added.
            XmlDocument XDoc = new System.Xml.XmlDocument();
            try
            {
                XDoc.LoadXml(XmlContent);
            }
            catch (Exception)
            {
            }
            // Any exception from here on, such as a missing table or an unconvertible amount, is
            // swallowed. Rows already added stay, while the failing node and all later ones are
            // skipped.
            try
            {
                XmlNodeList nList = null;
                // The ecc12 prefix is searched first and ecc11 only when no ecc12 element exists,
                // so a document with both loads only the ecc12 ones.
                nList = XDoc.GetElementsByTagName("ecc12:EstadoDeCuentaCombustible");
                if (nList.Count == 0)
                {
                    nList = XDoc.GetElementsByTagName("ecc11:EstadoDeCuentaCombustible");
                }
                foreach (XmlNode nNode in nList)
                {
                    // Numbering uses the row count before this node's add, and each iteration adds
                    // its row, so consecutive nodes get consecutive numbers: with 4 existing rows,
                    // two nodes get 5 and 6.
                    int cveEnc = data.Tables["EstadoDeCuentaCombustible"].Rows.Count;
                    DataRow rwMasterDetail = data.Tables["EstadoDeCuentaCombustible"].NewRow();
                    rwMasterDetail["CVE_ENC"] = cveEnc + 1;
                    rwMasterDetail["CVE_BLOQ"] = DBNull.Value;
                    rwMasterDetail["NUM_DOC"] = cveEnc + 1;
                    rwMasterDetail["FHA_ALTA"] = DateTime.Now;
                    rwMasterDetail["FHA_CAMBIO"] = DBNull.Value;
                    rwMasterDetail["USUARIO"] = gUsuario.Login;
                    rwMasterDetail["ULTIMOUSR"] = DBNull.Value;
                    rwMasterDetail["ACTUALIZADO"] = DBNull.Value;
                    rwMasterDetail["NUMDOCPADRE"] = 0;
                    rwMasterDetail["BLQPADRE"] = 0;
                    rwMasterDetail["CONT_ENC"] = 1;
                    foreach (XmlAttribute nAttr in nNode.Attributes)
                    {
                        // Attribute names are compared lower-cased, so NumeroDeCuenta and
                        // numerodecuenta map to the same column; unlisted attributes are ignored.
                        switch (nAttr.Name.ToLower())
                        {
                            case "tipooperacion":
                                rwMasterDetail["TipoOperacion"] = nAttr.Value;
                                break;
                            case "numerodecuenta":
                                rwMasterDetail["NumeroDeCuenta"] = nAttr.Value;
                                break;
                            case "subtotal":
                                rwMasterDetail["SubTotal"] = Convert.ToDouble(nAttr.Value);
                                break;
                            case "total":
                                // The UUID link to the last gMaestra row is set only inside the
                                // total case, so a node without a Total attribute is added with no
                                // UUID. An empty gMaestra makes the index -1 and throws, which the
                                // outer catch swallows.
                                int doObj = data.Tables["gMaestra"].Rows.Count;
                                rwMasterDetail["Total"] = Convert.ToDouble(nAttr.Value);
                                rwMasterDetail["UUID"] = data.Tables["gMaestra"].Rows[doObj - 1]["UUID"].ToString();
                                break;
                            default:
                                break;
                        }
                    }
                    // Each node yields one row, added after all its attributes are applied;
                    // columns for attributes the node lacks keep the values NewRow gave them.
                    rwMasterDetail.Table.Rows.Add(rwMasterDetail);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
