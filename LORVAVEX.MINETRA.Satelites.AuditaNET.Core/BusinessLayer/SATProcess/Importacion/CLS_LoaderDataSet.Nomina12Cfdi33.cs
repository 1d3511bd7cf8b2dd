/*
 * Builds a payroll complement entity for a version 3.3 voucher from two sources: a DataSet whose
 * tables mirror the payroll XML, and the raw XML elements held in the voucher's Complemento.Any
 * list. CreateNomina12Object3_3 first fills the header totals, dates, deductions, disabilities and
 * other payments from the DataSet tables, calling ChildRowsOf to pair each OtroPago row with its
 * nested subsidy and balance-compensation rows. It then walks every nomina12:Nomina element in the
 * complement to fill the issuer, receiver and perceptions, which come only from the XML. Each call
 * creates and returns a new entity, or null when the DataSet has no Nomina rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using CFDlibSerializer.Entities.Cfd33;
using Ionic.Zip;
using System.Linq;
using CFDLib.Entities.Complementos.Nomina12;


namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        #region Nomina 1.2.
  
        /// <summary>
        /// Returns null when Ds is null or has no non-empty Nomina table. Otherwise each field is
        /// set only when its column or attribute exists, so absent ones keep the entity's defaults.
        /// Comprobante and its Complemento must be non-null once the Nomina table has rows, because
        /// Complemento.Any is read without a null check on either; the resulting exception is
        /// rewrapped by the catch block.
        /// </summary>
        public CFDLib.Entities.Complementos.Nomina12.NominaEntity CreateNomina12Object3_3(DataSet Ds, CFDlibSerializer.Entities.Cfd33.Comprobante Comprobante)
        {
            try
            {
                // Filled in place and returned only after both the DataSet pass and the XML pass
                // finish; any exception midway discards it.
                CFDLib.Entities.Complementos.Nomina12.NominaEntity n12 = new CFDLib.Entities.Complementos.Nomina12.NominaEntity();

                // Only the first Nomina row is read below, so extra rows are ignored. The null
                // check on Ds comes first, and the short-circuit keeps Tables from being read on a
                // null reference.
                if (Ds != null && Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0)
                {
                    // String fields use ToString, so a DBNull cell becomes an empty string instead
                    // of failing.
                    if (Ds.Tables["Nomina"].Columns.Contains("Version"))
                        n12.Version = Ds.Tables["Nomina"].Rows[0]["Version"].ToString();
                    if (Ds.Tables["Nomina"].Columns.Contains("TipoNomina"))
                        n12.TipoNomina = Ds.Tables["Nomina"].Rows[0]["TipoNomina"].ToString();
                    // Numeric fields need both the column and a non-DBNull value.
                    // Convert.ToDecimal on a string parses with the current culture, so the cell
                    // text must use that culture's decimal separator or the whole load fails.
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalPercepciones") && Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"] != DBNull.Value)
                        n12.TotalPercepciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalDeducciones") && Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"] != DBNull.Value)
                        n12.TotalDeducciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalOtrosPagos") && Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"] != DBNull.Value)
                        n12.TotalOtrosPagos = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("NumDiasPagados") &&Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"] != DBNull.Value)
                        n12.NumDiasPagados = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"].ToString());
                    // Dates have no DBNull guard: DBNull.ToString() yields an empty string, which
                    // DateTime.Parse rejects with a FormatException, so a present but empty date
                    // column ends the load through the catch block. Parsing also follows the
                    // current culture.
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaInicialPago"))
                        n12.FechaInicialPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaInicialPago"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaFinalPago"))
                        n12.FechaFinalPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaFinalPago"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaPago"))
                        n12.FechaPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaPago"].ToString());

                    //Deducciones
                    if (Ds.Tables.Contains("Deducciones") && Ds.Tables["Deducciones"].Rows.Count > 0)
                    {
                        // The container is created as soon as Deducciones has a row; its totals
                        // come from that table's first row, while the individual items come from
                        // the separate Deduccion table.
                        n12.Deducciones = new CFDLib.Entities.Complementos.Nomina12.DeduccionesEntity();
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalImpuestosRetenidos") && Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"] != DBNull.Value)
                            n12.Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"].ToString());
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalOtrasDeducciones") && Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"] != DBNull.Value)
                            n12.Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"].ToString());
                        // A Deducciones row with no Deduccion rows counts as malformed input. The
                        // else branch throws, and the catch block rewraps the message with a stack
                        // trace, so callers see a plain Exception whose message begins with the
                        // Spanish text.
                        if (Ds.Tables.Contains("Deduccion") && Ds.Tables["Deduccion"].Rows.Count > 0)
                        {
                            n12.Deducciones.Deducciones = new List<CFDLib.Entities.Complementos.Nomina12.DeduccionEntity>();
                            // Every Deduccion row in the DataSet is added, with no relation check,
                            // so all rows are taken to belong to this one payroll.
                            foreach (DataRow item in Ds.Tables["Deduccion"].Rows)
                            {
                                CFDLib.Entities.Complementos.Nomina12.DeduccionEntity d = new CFDLib.Entities.Complementos.Nomina12.DeduccionEntity();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Clave"))
                                    d.Clave = item["Clave"].ToString();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Concepto"))
                                    d.Concepto = item["Concepto"].ToString();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Importe") && item["Importe"] != DBNull.Value)
                                    d.Importe = Convert.ToDecimal(item["Importe"].ToString());
                                if (Ds.Tables["Deduccion"].Columns.Contains("TipoDeduccion"))
                                    d.TipoDeduccion = item["TipoDeduccion"].ToString();

                                n12.Deducciones.Deducciones.Add(d);
                            }
                        }
                        else
                            throw new Exception("Este archivo no tiene nodo deduccion.");
                    }

                    //Incapacidades
                    if (Ds.Tables.Contains("Incapacidades") && Ds.Tables.Contains("Incapacidad") && Ds.Tables["Incapacidad"].Rows.Count > 0)
                    {
                        // Created only when there are Incapacidad rows, so input without
                        // disabilities leaves Incapacidades at its default.
                        n12.Incapacidades = new List<CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity>();
                        foreach (DataRow item in Ds.Tables["Incapacidad"].Rows)
                        {
                            CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity i = new CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity();
                            if (Ds.Tables["Incapacidad"].Columns.Contains("ImporteMonetario") && item["ImporteMonetario"] != DBNull.Value)
                                i.ImporteMonetario = Convert.ToDecimal(item["ImporteMonetario"].ToString());
                            // Days go through Convert.ToInt32, so fractional text such as 1.5
                            // throws a FormatException instead of being rounded.
                            if (Ds.Tables["Incapacidad"].Columns.Contains("DiasIncapacidad") && item["DiasIncapacidad"] != DBNull.Value)
                                i.DiasIncapacidad = Convert.ToInt32(item["DiasIncapacidad"].ToString());
                            if (Ds.Tables["Incapacidad"].Columns.Contains("TipoIncapacidad"))
                                i.TipoIncapacidad = item["TipoIncapacidad"].ToString();

                            n12.Incapacidades.Add(i);
                        }
                    }

                    // Uses the same wrapper-plus-items rule as Incapacidades. Each OtroPago row
                    // becomes the parent for the nested lookups below.
                    if (Ds.Tables.Contains("OtrosPagos") && Ds.Tables.Contains("OtroPago") && Ds.Tables["OtroPago"].Rows.Count > 0)
                    {
                        n12.OtrosPagos = new List<CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity>();
                        foreach (DataRow op in Ds.Tables["OtroPago"].Rows)
                        {
                            CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity o = new CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity();
                            if (Ds.Tables["OtroPago"].Columns.Contains("TipoOtroPago"))
                                o.TipoOtroPago = op["TipoOtroPago"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Clave"))
                                o.Clave = op["Clave"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Concepto"))
                                o.Concepto = op["Concepto"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Importe") && op["Importe"]!=DBNull.Value)
                                o.Importe = Convert.ToDecimal(op["Importe"].ToString());

                            // SubsidioAlEmpleo
                            if (Ds.Tables.Contains("SubsidioAlEmpleo"))
                            {
                                // ChildRowsOf limits the rows to those nested under this OtroPago
                                // when the DataSet holds a relation, and each pass overwrites
                                // o.SubsidioAlEmpleo, so the last matching row wins. Example: two
                                // OtroPago rows and one SubsidioAlEmpleo row nested under the
                                // first give the first payment a subsidy and the second none.
                                // Without a relation, both payments get that same row.
                                foreach (DataRow item in ChildRowsOf(op, Ds.Tables["SubsidioAlEmpleo"]))
                                {
                                    CFDLib.Entities.Complementos.Nomina12.SubsidioAlEmpleoEntity se = new CFDLib.Entities.Complementos.Nomina12.SubsidioAlEmpleoEntity();
                                    if (Ds.Tables["SubsidioAlEmpleo"].Columns.Contains("SubsidioCausado") && item["SubsidioCausado"] != DBNull.Value)
                                        se.SubsidioCausado = Convert.ToDecimal(item["SubsidioCausado"].ToString());
                                    o.SubsidioAlEmpleo = se;
                                }
                            }

                            // CompensacionSaldosAFavor
                            if (Ds.Tables.Contains("CompensacionSaldosAFavor"))
                            {
                                foreach (DataRow item in ChildRowsOf(op, Ds.Tables["CompensacionSaldosAFavor"]))
                                {
                                    CFDLib.Entities.Complementos.Nomina12.CompensacionSaldosAFavorEntity cs = new CFDLib.Entities.Complementos.Nomina12.CompensacionSaldosAFavorEntity();
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("SaldoAFavor") && item["SaldoAFavor"] != DBNull.Value)
                                        cs.SaldoAFavor = Convert.ToDecimal(item["SaldoAFavor"].ToString());
                                    // Año has no DBNull guard, so it is converted whenever the
                                    // column exists; Convert.ToInt32 on the empty text of a null
                                    // cell throws.
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("Año"))
                                        cs.Año = Convert.ToInt32(item["Año"].ToString());
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("RemanenteSalFav") && item["RemanenteSalFav"] != DBNull.Value)
                                        cs.RemanenteSalFav = Convert.ToDecimal(item["RemanenteSalFav"].ToString());
                                    // As with the subsidy, each matching row replaces the previous
                                    // one, so the last row's values are kept.
                                    o.CompensacionSaldosAFavor = cs;
                                }
                            }
                            // The payment is added even when no nested rows matched, leaving its
                            // subsidy and compensation unset.
                            n12.OtrosPagos.Add(o);

                        }
                    }
                   
                    // This pass runs only when the DataSet pass found Nomina rows, because it sits
                    // in the same branch. Emisor, Receptor and Percepciones are never read from
                    // the DataSet.
                    if (Comprobante.Complemento.Any != null && Comprobante.Complemento.Any.Count > 0)
                    {
                      
                      
                        foreach (XmlElement item in Comprobante.Complemento.Any)
                        {
                            // Matching uses the qualified name with its prefix, so an element with
                            // the same local name but another prefix is skipped. When several such
                            // elements exist, each later one overwrites the fields set by the
                            // earlier ones.
                            if (item.Name == "nomina12:Nomina")
                            {
                                // GetElementsByTagName searches all descendants by qualified name,
                                // and only the first Emisor found is used.
                                if (item.GetElementsByTagName("nomina12:Emisor").Count > 0)
                                {
                                    n12.Emisor = new CFDLib.Entities.Complementos.Nomina12.EmisorEntity();
                                    XmlNode childNodes = item.GetElementsByTagName("nomina12:Emisor").Item(0);
                                    // The element's markup is re-read as an XML fragment into a
                                    // scratch DataSet so that ReadXml infers tables. The code
                                    // treats the first inferred table as the Emisor attributes and
                                    // looks up the nested EntidadSNCF element as a table of its
                                    // own.
                                    XmlTextReader reader = new XmlTextReader(childNodes.OuterXml, XmlNodeType.Element, null);
                                    DataSet dsAux = new DataSet();
                                    dsAux.ReadXml(reader);
                                    DataTable dtAux = new DataTable();
                                    // When ReadXml infers no tables, Emisor stays as the empty
                                    // entity created above instead of null.
                                    if (dsAux.Tables.Count > 0)
                                    {
                                        dtAux = dsAux.Tables[0];
                                        // Each row overwrites the same Emisor fields, so with more
                                        // than one row the last row's values remain.
                                        foreach (DataRow emisor in dtAux.Rows)
                                        {
                                            if (dtAux.Columns.Contains("RfcPatronOrigen"))
                                                n12.Emisor.RfcPatronOrigen = emisor["RfcPatronOrigen"].ToString();
                                            if (dtAux.Columns.Contains("Curp"))
                                                n12.Emisor.Curp = emisor["Curp"].ToString();
                                            if (dtAux.Columns.Contains("RegistroPatronal"))
                                                n12.Emisor.RegistroPatronal = emisor["RegistroPatronal"].ToString();
                                        }
                                        //EntidadSNCF
                                        if (dsAux.Tables.Contains("EntidadSNCF"))
                                        {
                                            // This placeholder is replaced inside the loop by each
                                            // row's new entity, so the last EntidadSNCF row wins.
                                            // A table with no rows leaves the empty placeholder in
                                            // place.
                                            n12.Emisor.EntidadSNCF = new CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity();
                                            foreach (DataRow entidad in dsAux.Tables["EntidadSNCF"].Rows)
                                            {
                                                CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity e = new CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity();
                                                if (dsAux.Tables["EntidadSNCF"].Columns.Contains("OrigenRecurso"))
                                                    e.OrigenRecurso = entidad["OrigenRecurso"].ToString();
                                                if (dsAux.Tables["EntidadSNCF"].Columns.Contains("MontoRecursoPropio") && entidad["MontoRecursoPropio"] != DBNull.Value)
                                                    e.MontoRecursoPropio = Convert.ToDecimal(entidad["MontoRecursoPropio"].ToString());

                                                n12.Emisor.EntidadSNCF = e;

                                            }
                                        }
                                    }
                                }
                                if (item.GetElementsByTagName("nomina12:Receptor").Count > 0)
                                {
                                    // Receptor follows the same fragment-to-DataSet route as
                                    // Emisor and again uses only the first matching element.
                                    n12.Receptor = new CFDLib.Entities.Complementos.Nomina12.ReceptorEntity();
                                    XmlNode childNodes = item.GetElementsByTagName("nomina12:Receptor").Item(0);
                                    XmlTextReader reader = new XmlTextReader(childNodes.OuterXml, XmlNodeType.Element, null);
                                    DataSet dsAux = new DataSet();
                                    dsAux.ReadXml(reader);
                                    DataTable dtAux = new DataTable();
                                    // As with Emisor, no inferred tables leaves an empty Receptor
                                    // instead of null.
                                    if (dsAux.Tables.Count > 0)
                                    {
                                        dtAux = dsAux.Tables[0];
                                        foreach (DataRow receptor in dtAux.Rows)
                                        {
                                            if (dtAux.Columns.Contains("ClaveEntFed"))
                                                n12.Receptor.ClaveEntFed = receptor["ClaveEntFed"].ToString();
                                            // Salaries need a non-DBNull value before conversion,
                                            // while the text fields below take the cell text as it
                                            // is.
                                            if (dtAux.Columns.Contains("SalarioDiarioIntegrado") && receptor["SalarioDiarioIntegrado"] != DBNull.Value)
                                                n12.Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(receptor["SalarioDiarioIntegrado"].ToString());
                                            if (dtAux.Columns.Contains("SalarioBaseCotApor") && receptor["SalarioBaseCotApor"] != DBNull.Value)
                                                n12.Receptor.SalarioBaseCotApor = Convert.ToDecimal(receptor["SalarioBaseCotApor"].ToString());
                                            if (dtAux.Columns.Contains("Banco"))
                                                n12.Receptor.Banco = receptor["Banco"].ToString();
                                            if (dtAux.Columns.Contains("PeriodicidadPago"))
                                                n12.Receptor.PeriodicidadPago = receptor["PeriodicidadPago"].ToString();
                                            if (dtAux.Columns.Contains("RiesgoPuesto"))
                                                n12.Receptor.RiesgoPuesto = receptor["RiesgoPuesto"].ToString();
                                            if (dtAux.Columns.Contains("Puesto"))
                                                n12.Receptor.Puesto = receptor["Puesto"].ToString();
                                            if (dtAux.Columns.Contains("Departamento"))
                                                n12.Receptor.Departamento = receptor["Departamento"].ToString();
                                            if (dtAux.Columns.Contains("NumEmpleado"))
                                                n12.Receptor.NumEmpleado = receptor["NumEmpleado"].ToString();
                                            if (dtAux.Columns.Contains("TipoRegimen"))
                                                n12.Receptor.TipoRegimen = receptor["TipoRegimen"].ToString();
                                            if (dtAux.Columns.Contains("TipoJornada"))
                                                n12.Receptor.TipoJornada = receptor["TipoJornada"].ToString();
                                            if (dtAux.Columns.Contains("Sindicalizado"))
                                                n12.Receptor.Sindicalizado = receptor["Sindicalizado"].ToString();
                                            if (dtAux.Columns.Contains("TipoContrato"))
                                                n12.Receptor.TipoContrato = receptor["TipoContrato"].ToString();
                                            if (dtAux.Columns.Contains("Antigüedad"))
                                                n12.Receptor.Antigüedad = receptor["Antigüedad"].ToString();
                                            // Like the header dates, this has no DBNull guard and
                                            // parses with the current culture.
                                            if (dtAux.Columns.Contains("FechaInicioRelLaboral"))
                                                n12.Receptor.FechaInicioRelLaboral = DateTime.Parse(receptor["FechaInicioRelLaboral"].ToString());
                                            if (dtAux.Columns.Contains("NumSeguridadSocial"))
                                                n12.Receptor.NumSeguridadSocial = receptor["NumSeguridadSocial"].ToString();
                                            if (dtAux.Columns.Contains("Curp"))
                                                n12.Receptor.Curp = receptor["Curp"].ToString();
                                            if (dtAux.Columns.Contains("CuentaBancaria"))
                                                n12.Receptor.CuentaBancaria = receptor["CuentaBancaria"].ToString();
                                        }
                                        // Subcontratacion
                                        if (dsAux.Tables.Contains("SubContratacion"))
                                        {
                                            // Unlike EntidadSNCF, subcontracting rows accumulate
                                            // in a list, with one entity per row of the inferred
                                            // SubContratacion table.
                                            n12.Receptor.SubContrataciones = new List<CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity>();
                                            foreach (DataRow subContratacion in dsAux.Tables["SubContratacion"].Rows)
                                            {
                                                CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity s= new CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity();
                                                if (dsAux.Tables["SubContratacion"].Columns.Contains("RfcLabora"))
                                                    s.RfcLabora = subContratacion["RfcLabora"].ToString();
                                                if (dsAux.Tables["SubContratacion"].Columns.Contains("PorcentajeTiempo") && subContratacion["PorcentajeTiempo"] != DBNull.Value)
                                                    s.PorcentajeTiempo = Convert.ToDecimal(subContratacion["PorcentajeTiempo"].ToString());

                                                n12.Receptor.SubContrataciones.Add(s);

                                            }
                                        }
                                    }
                                }
                                // Perceptions skip the DataSet route and read attributes straight
                                // from the XML nodes. Attribute names not listed in a switch are
                                // ignored, and a listed one with non-numeric text throws from
                                // Convert.ToDecimal.
                                if (item.GetElementsByTagName("nomina12:Percepciones").Count > 0)
                                {
                                    n12.Percepciones = new CFDLib.Entities.Complementos.Nomina12.PercepcionesEntity();
                                    // Only the first Percepciones element supplies the three
                                    // totals.
                                    XmlNode p = item.GetElementsByTagName("nomina12:Percepciones").Item(0);
                                    foreach (XmlAttribute atr in p.Attributes)
                                    {
                                        switch (atr.Name)
                                        {
                                            case ("TotalExento"):
                                                n12.Percepciones.TotalExento = Convert.ToDecimal(atr.Value);
                                                break;
                                            case ("TotalGravado"):
                                                n12.Percepciones.TotalGravado = Convert.ToDecimal(atr.Value);
                                                break;
                                            case ("TotalSueldos"):
                                                n12.Percepciones.TotalSueldos = Convert.ToDecimal(atr.Value);
                                                break;
                                        }
                                    }
                                    // The list is created even when no Percepcion elements exist,
                                    // so the result holds an empty list instead of null.
                                    n12.Percepciones.Percepciones = new List<CFDLib.Entities.Complementos.Nomina12.PercepcionEntity>();
                                    // Percepcion elements are collected from anywhere under the
                                    // Nomina element, not only under p, and each match is added in
                                    // document order.
                                    foreach (XmlNode percepcion in item.GetElementsByTagName("nomina12:Percepcion"))
                                    {
                                        CFDLib.Entities.Complementos.Nomina12.PercepcionEntity pc = new CFDLib.Entities.Complementos.Nomina12.PercepcionEntity();
                                        foreach (XmlAttribute atr in percepcion.Attributes)
                                        {
                                            switch (atr.Name)
                                            {
                                                case ("Clave"):
                                                    pc.Clave = atr.Value;
                                                    break;
                                                case ("Concepto"):
                                                    pc.Concepto = atr.Value;
                                                    break;
                                                case ("ImporteExento"):
                                                    pc.ImporteExento = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("ImporteGravado"):
                                                    pc.ImporteGravado = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("TipoPercepcion"):
                                                    pc.TipoPercepcion = atr.Value;
                                                    break;
                                            }
                                        }
                                        // Only direct children named nomina12:HorasExtra count,
                                        // and the list is assigned to pc even when it is empty.
                                        List<CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity> hql = new List<CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity>();
                                        foreach(XmlNode item2 in percepcion.ChildNodes)
                                        {
                                            if (item2.Name.ToString() == "nomina12:HorasExtra")
                                            {
                                                CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity hq = new CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity();
                                                foreach (XmlAttribute atr in item2.Attributes)
                                                {
                                                    switch (atr.Name)
                                                    {
                                                        case("TipoHoras"):
                                                            hq.TipoHoras = atr.Value;
                                                            break;
                                                        case ("Dias"):
                                                            // Dias and HorasExtra go through Convert.ToInt32, so
                                                            // decimal text such as 2.5 throws.
                                                            hq.Dias = Convert.ToInt32(atr.Value);
                                                            break;
                                                        case ("HorasExtra"):
                                                            hq.HorasExtra = Convert.ToInt32(atr.Value);
                                                            break;
                                                        case ("ImportePagado"):
                                                            hq.ImportePagado = Convert.ToDecimal(atr.Value);
                                                            break;
                                                    }
                                                }
                                                hql.Add(hq);
                                            }
                                        }
                                        pc.HorasExtra = hql;
                                        // A second pass over the same children picks up
                                        // AccionesOTitulos. Each match replaces the previous one,
                                        // so the last one wins.
                                        foreach (XmlNode item2 in percepcion.ChildNodes)
                                        {
                                            if (item2.Name.ToString() == "nomina12:AccionesOTitulos")
                                            {
                                                CFDLib.Entities.Complementos.Nomina12.AccionesOTitulosEntity aotq = new CFDLib.Entities.Complementos.Nomina12.AccionesOTitulosEntity();
                                                foreach (XmlAttribute atr in item2.Attributes)
                                                {
                                                    switch (atr.Name)
                                                    {
                                                        case ("ValorMercado"):
                                                            aotq.ValorMercado = Convert.ToDecimal(atr.Value);
                                                            break;
                                                        case ("PrecioAlOtorgarse"):
                                                            aotq.PrecioAlOtorgarse = Convert.ToDecimal(atr.Value);
                                                            break;
                                                    }
                                                }
                                                pc.AccionesOTitulos = aotq;
                                            }
                                        }
                                        n12.Percepciones.Percepciones.Add(pc);
                                    }
                                    // Searched under the whole Nomina element, and each match
                                    // overwrites JubilacionPensionRetiro, so only the last one
                                    // remains. This loop and the next run only when a Percepciones
                                    // element exists, because they sit inside its branch.
                                    foreach (XmlNode item2 in item.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
                                    {
                                        CFDLib.Entities.Complementos.Nomina12.JubilacionPensionRetiroEntity jpr = new CFDLib.Entities.Complementos.Nomina12.JubilacionPensionRetiroEntity();
                                        foreach (XmlAttribute atr in item2.Attributes)
                                        {
                                            switch (atr.Name)
                                            {
                                                case ("TotalUnaExhibicion"):
                                                    jpr.TotalUnaExhibicion = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("TotalParcialidad"):
                                                    jpr.TotalParcialidad = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("MontoDiario"):
                                                    jpr.MontoDiario = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("IngresoAcumulable"):
                                                    jpr.IngresoAcumulable = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("IngresoNoAcumulable"):
                                                    jpr.IngresoNoAcumulable = Convert.ToDecimal(atr.Value);
                                                    break;
                                            }
                                        }
                                        n12.Percepciones.JubilacionPensionRetiro = jpr;
                                    }
                                    // The same rule applies here: the last SeparacionIndemnizacion
                                    // element found is the one kept.
                                    foreach (XmlNode item2 in item.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
                                    {
                                        CFDLib.Entities.Complementos.Nomina12.SeparacionIndemnizacionEntity si = new CFDLib.Entities.Complementos.Nomina12.SeparacionIndemnizacionEntity();
                                        foreach (XmlAttribute atr in item2.Attributes)
                                        {
                                            switch (atr.Name)
                                            {
                                                case ("NumAñosServicio"):
                                                    si.NumAñosServicio = Convert.ToInt32(atr.Value);
                                                    break;
                                                case ("TotalPagado"):
                                                    si.TotalPagado = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("UltimoSueldoMensOrd"):
                                                    si.UltimoSueldoMensOrd = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("IngresoAcumulable"):
                                                    si.IngresoAcumulable = Convert.ToDecimal(atr.Value);
                                                    break;
                                                case ("IngresoNoAcumulable"):
                                                    si.IngresoNoAcumulable = Convert.ToDecimal(atr.Value);
                                                    break;
                                            }
                                        }
                                        n12.Percepciones.SeparacionIndemnizacion = si;
                                    }
                                }
                            }
                        }
                    }
                    // Reached whether or not any nomina12:Nomina element was found. When none is
                    // found, Emisor, Receptor and Percepciones keep whatever the entity's
                    // constructor sets.
                    return n12;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // Every failure, including the missing-Deduccion exception above, is rethrown as a
                // plain Exception whose message is the original message, a newline and the
                // original stack trace. The original exception type is lost, so callers can only
                // catch Exception.
                throw new Exception(ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the rows of child that belong to parent through a nested relation. When no
        /// relation links the two tables, every row of child is returned.
        /// </summary>
        private static IEnumerable<DataRow> ChildRowsOf(DataRow parent, DataTable child)
        {
            // Only relations in which the parent row's table is the parent side are searched, and
            // ChildTable is compared by reference. The first relation whose child table matches is
            // used. DataSet.ReadXml with schema inference creates such nested relations for nested
            // elements.
            foreach (DataRelation rel in parent.Table.ChildRelations)
                if (rel.ChildTable == child)
                    return parent.GetChildRows(rel);
            // Without a relation, every child row is returned. A DataSet holding several parents
            // therefore gives each parent all of the child rows.
            return child.Rows.Cast<DataRow>();
        }
        #endregion
    }
}
