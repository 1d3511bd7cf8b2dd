/*
 * Classifies CFDI vouchers against the company and its consolidation list, logs each processed
 * file, and maps a payroll complement into a NominaEntity graph, all inside the partial loader
 * class. GetOrigen compares the issuer and recipient RFCs with the entries in _CompConInfos and
 * with LoaderSettings.RFCCompany, and labels the voucher as payroll, customer or supplier.
 * Load_gBitacora adds one log row and one summary row per call, taking the UUID and origin from
 * the last gMaestra row, so that row must already be added. The payroll mapper reads header,
 * deduction, disability and other-payment data from a DataSet built from the XML. It then reads
 * issuer, employee and perception details straight from the complement's XmlElement nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using static LORVAVEX.PROCNASA.GLOBAL;

using CFDlibSerializer.Entities.Cfd32;
using CFDlibSerializer.Entities.Cfd33;
using CFDlibSerializer.Entities.Cfd40;
using CFDLib.Entities.Complementos.Nomina12;
using System.Xml;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects;
using System.Xml.Linq;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Returns true when the issuer RFC, trimmed on both sides, matches an entry of the
        /// consolidation list or the company RFC from LoaderSettings. A match in the list wins at
        /// once. Otherwise string.Compare does a case-sensitive, culture-aware comparison, so 'ABC'
        /// and 'abc' count as different.
        /// </summary>
        private bool IsFacturak(string rfcEmisor) {
            // A null or empty list skips straight to the company RFC check.
            if(_CompConInfos != null && _CompConInfos.Count>0)
            {
                // Find returns the first entry whose trimmed RFC equals the trimmed issuer RFC
                // under ordinal string equality, or null when none does.
                CLS_CompConInfo complemento = _CompConInfos.Find(x => x.RFC.Trim() == rfcEmisor.Trim());
                if (complemento != null)
                    return true;
            }
            return string.Compare(LoaderSettings.RFCCompany.Trim(), rfcEmisor.Trim()) == 0;
        }
        /// <summary>
        /// Same test as IsFacturak, but for the recipient RFC. No Count guard is needed here,
        /// because Find on an empty list just returns null and control reaches the company RFC
        /// comparison.
        /// </summary>
        private bool IsValidaNet(string rfcReceptor) {
            if (_CompConInfos != null) {
                CLS_CompConInfo complemento = _CompConInfos.Find(x => x.RFC.Trim() == rfcReceptor.Trim());
                if (complemento != null)
                    return true;  // si existe el Cliente en los complementos de consolidación
            }
            return string.Compare(LoaderSettings.RFCCompany.Trim(), rfcReceptor.Trim()) == 0; // no existe en complementos
        }
        /// <summary>
        /// Classifies a voucher with this precedence: payroll first, then customer, then supplier.
        /// Example: issuer equal to the company RFC and any other recipient, with no rows in a
        /// Nomina table, gives 'Clientes'. The same pair with one Nomina row gives 'Recibos de
        /// Nómina'. If both RFCs match and there is no payroll data, 'Clientes' still wins because
        /// the issuer test is checked first.
        /// </summary>
        public string GetOrigen(string rfcEmisor, string rfcReceptor, DataSet xmlDataSet)
        {
            try
            {
                // The RFCs are trimmed here and again inside the helpers; the second trim changes
                // nothing.
                bool IsFactura = IsFacturak(rfcEmisor.Trim());
                bool IsProveedor = IsValidaNet(rfcReceptor.Trim());
                if (IsFactura || IsProveedor)
                {
                    // The payroll label only needs a Nomina table with at least one row. A null
                    // DataSet or a missing table falls through to the customer and supplier tests.
                    if(xmlDataSet != null && xmlDataSet.Tables.Contains("Nomina") && xmlDataSet.Tables["Nomina"].Rows.Count > 0)
                        return "Recibos de Nómina";

                }
                if (IsFactura)
                    return "Clientes";
                if (IsProveedor)
                    return "Proveedores";
                // Reached only when neither RFC belongs to the company or its consolidation list;
                // the exception message says the voucher was neither issued by nor for this
                // company.
                throw new Exception("Este comprobante no fue emitido por, ni para esta empresa");
            }
            catch (Exception exo)
            {
                throw exo;
            }
        }

        /// <summary>
        /// Replaces the two DateTime extremes with the current local time. No DateTime can be below
        /// MinValue or above MaxValue, so the test only fires for exactly those values. For
        /// example, an unset default(DateTime) becomes DateTime.Now, while any real date passes
        /// through unchanged.
        /// </summary>
        public DateTime ValidDate(DateTime date)
        {
            if(date <= DateTime.MinValue || date >= DateTime.MaxValue)
            {
                return DateTime.Now;
            }
            return date;
        }
        /// <summary>
        /// Appends one gBitacora log row and one ResumeImport summary row for the file at
        /// XmlFilePath. A null or empty ErrorMssgCFDI means success, and the rows then carry the
        /// UUID, NUM_DOC and Origen of the latest gMaestra row. A non-empty message marks failure:
        /// it becomes the Message and Resultado text, Origen and IdgMaestra are not set on the log
        /// row, and the summary takes its UUID from UUIDActive with IdMaestra 0.
        /// </summary>
        private void Load_gBitacora(string XmlFilePath,  string ErrorMssgCFDI)
        {
            
            try
            {
                // These defaults reach the log row only on success with an empty gMaestra table;
                // IdgMaestra is then logged as 0.
                string Origen = "Desconocido";
                string uuId = string.Empty;
                int IdgMaestra = 0;
                if(data.Tables["gMaestra"].Rows.Count > 0)
                {
                    // The most recently added gMaestra row is taken as the one for this file, so
                    // callers must add it before calling this method.
                    uuId = data.Tables["gMaestra"].Rows[data.Tables["gMaestra"].Rows.Count -1]["UUID"].ToString();
                    // Keeps the first 36 characters, the length of a UUID in its hyphenated text
                    // form.
                    uuId = uuId.Substring(0, 36);
                    // Single quotes are doubled because the UUID is embedded in a DataView
                    // row-filter expression, where a bare quote would end the string literal. The
                    // filter selects every current gMaestra row with that UUID, sorted by UUID.
                    DataView dv = new DataView(data.Tables["gMaestra"], string.Format("UUID='{0}'", uuId.Replace("'", "''")),"UUID",DataViewRowState.CurrentRows);
                    // NUM_DOC and Origen come from the first matching row. Each ToTable call
                    // builds a fresh table from the filtered view.
                    IdgMaestra = Convert.ToInt32(dv.ToTable().Rows[0]["NUM_DOC"]);
                    Origen = dv.ToTable().Rows[0]["Origen"].ToString();
                }
                // Numbering is the current row count plus one; for example, 4 existing log rows
                // give NUM_DOC 5. This relies on log rows only ever being appended.
                long NUM_DOC = data.Tables["gBitacora"].Rows.Count + 1;
                DataRow drow = data.Tables["gBitacora"].NewRow();
                // Header and audit columns for a new record: no block, no parent, no last-change
                // data yet, and CONT_ENC set to 1.
                drow["CVE_ENC"] = 0;
                drow["CVE_BLOQ"] = DBNull.Value;
                drow["NUM_DOC"] = NUM_DOC;
                drow["FHA_ALTA"] = DateTime.Now;
                drow["FHA_CAMBIO"] = DBNull.Value;
                // gUsuario.Login fills both the USUARIO and the gUsuario columns.
                drow["USUARIO"] = gUsuario.Login;
                drow["ULTIMOUSR"] = DBNull.Value;
                drow["ACTUALIZADO"] = DBNull.Value;
                drow["NUMDOCPADRE"] = 0;
                drow["BLQPADRE"] = 0;
                drow["CONT_ENC"] = 1;
                drow["gUsuario"] = gUsuario.Login;
                drow["FileName"] = Path.GetFileName(XmlFilePath);
                drow["FullFileName"] = XmlFilePath;
                // Origin and the gMaestra link are written only on success; on failure those
                // columns keep whatever default the gBitacora table gives them.
                if(string.IsNullOrEmpty(ErrorMssgCFDI))
                    drow["Origen"] = Origen;
                drow["Message"] = string.IsNullOrEmpty(ErrorMssgCFDI)?"OK": ErrorMssgCFDI;
                // XML stores the file name without its extension. For example, a path ending in
                // 'A1.xml' gives FileName 'A1.xml' and XML 'A1'.
                drow["XML"] = Path.GetFileNameWithoutExtension(XmlFilePath);
                drow["Evento"] = "Importación";
                drow["FechaImportacion"] = DateTime.Now;
                drow["FechaDeEvento"] = DateTime.Now;
                if (string.IsNullOrEmpty(ErrorMssgCFDI))
                    drow["IdgMaestra"] = IdgMaestra;
                drow["SolicitudId"] = LoaderSettings.SolicitudId;
                // NewRow only builds a detached row with the table's schema; Rows.Add is what puts
                // it into gBitacora.
                drow.Table.Rows.Add(drow);

                DataRow drowResume = data.Tables["ResumeImport"].NewRow();
                // On failure the UUID comes from UUIDActive rather than from gMaestra, and
                // IdMaestra is 0.
                drowResume["UUID"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? uuId : UUIDActive;
                drowResume["IdMaestra"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? IdgMaestra : 0;
                drowResume["Resultado"] = string.IsNullOrEmpty(ErrorMssgCFDI) ? "OK" : ErrorMssgCFDI;
                drowResume["FileName"] = Path.GetFileName(XmlFilePath);
                drowResume.Table.Rows.Add(drowResume);

            }
            catch (Exception exp)
            {
                // Any failure, such as a missing table or column or a UUID with no matching row,
                // is rethrown as a plain Exception carrying only the original message.
                throw new Exception(exp.Message);
            }
        }
        
        /// <summary>
        /// Adapter for CFDI 3.2 vouchers, whose serializer exposes the RFC as lower-case 'rfc'; it
        /// forwards the issuer and recipient RFCs to GetOrigen.
        /// </summary>
        private string GetOrigen_32(CFDlibSerializer.Entities.Cfd32.Comprobante comprobante, System.Data.DataSet xmlDataSet)
        {
            return GetOrigen(comprobante.Emisor.rfc, comprobante.Receptor.rfc, xmlDataSet);
        }

        /// <summary>
        /// Same adapter for CFDI 4.0 vouchers, whose serializer names the property 'Rfc'.
        /// </summary>
        private string GetOrigen_40(CFDlibSerializer.Entities.Cfd40.Comprobante comprobante, System.Data.DataSet xmlDataSet)
        {
            return GetOrigen(comprobante.Emisor.Rfc, comprobante.Receptor.Rfc, xmlDataSet);
        }

        /// <summary>
        /// Maps the payroll complement of a CFDI 4.0 voucher into a NominaEntity. Tabular data
        /// (header, deductions, disabilities, other payments) comes from Ds. Issuer, employee and
        /// perception data come from the XmlElement nodes in Comprobante.Complemento.Any. Each
        /// optional column or table is tested before it is read, and DBNull numbers are skipped, so
        /// those properties keep the entity's defaults.
        /// </summary>
        private NominaEntity CreateNomina12Object4_0(System.Data.DataSet Ds, CFDlibSerializer.Entities.Cfd40.Comprobante Comprobante)
        {
            try
            {
                NominaEntity nomina12Comp = new NominaEntity();

                // Without at least one Nomina row the method returns null, not an empty entity.
                if (Ds != null && Ds.Tables.Contains("Nomina") && Ds.Tables["Nomina"].Rows.Count > 0)
                {

                    // n is an alias for nomina12Comp, used only for the header fields.
                    NominaEntity n = nomina12Comp;
                    if (Ds.Tables["Nomina"].Columns.Contains("Version"))
                        n.Version = Ds.Tables["Nomina"].Rows[0]["Version"].ToString();
                    if (Ds.Tables["Nomina"].Columns.Contains("TipoNomina"))
                        n.TipoNomina = Ds.Tables["Nomina"].Rows[0]["TipoNomina"].ToString();
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalPercepciones"))
                    {
                        if (Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"] != DBNull.Value)
                        {
                            // Numbers go through ToString and Convert.ToDecimal, which parses with
                            // the current culture's number format.
                            n.TotalPercepciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalPercepciones"].ToString());
                        }
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalDeducciones"))
                    {
                        if (Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"] != DBNull.Value)
                        {
                            n.TotalDeducciones = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalDeducciones"].ToString());
                        }
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("TotalOtrosPagos"))
                    {
                        if (Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"] != DBNull.Value)
                            n.TotalOtrosPagos = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["TotalOtrosPagos"].ToString());
                    }
                    if (Ds.Tables["Nomina"].Columns.Contains("NumDiasPagados"))
                    {
                        if (Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"] != DBNull.Value)
                            n.NumDiasPagados = Convert.ToDecimal(Ds.Tables["Nomina"].Rows[0]["NumDiasPagados"].ToString());
                    }
                    // Dates are parsed from the column text with DateTime.Parse.
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaInicialPago"))
                        n.FechaInicialPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaInicialPago"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaFinalPago"))
                        n.FechaFinalPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaFinalPago"].ToString());
                    if (Ds.Tables["Nomina"].Columns.Contains("FechaPago"))
                        n.FechaPago = DateTime.Parse(Ds.Tables["Nomina"].Rows[0]["FechaPago"].ToString());

                    // A Deducciones table with rows creates the totals object even when both total
                    // columns are absent.
                    if (Ds.Tables.Contains("Deducciones") && Ds.Tables["Deducciones"].Rows.Count > 0)
                    {
                        nomina12Comp.Deducciones = new DeduccionesEntity();
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalImpuestosRetenidos"))
                        {
                            if (Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"] != DBNull.Value)
                                nomina12Comp.Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalImpuestosRetenidos"].ToString());
                        }
                        if (Ds.Tables["Deducciones"].Columns.Contains("TotalOtrasDeducciones"))
                        {
                            if (Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"] != DBNull.Value)
                                nomina12Comp.Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(Ds.Tables["Deducciones"].Rows[0]["TotalOtrasDeducciones"].ToString());
                        }

                        // Every Deduccion row becomes one list entry, in table order. When
                        // Deducciones has rows but no Deduccion rows exist, the method throws an
                        // exception saying the file has no deduction node, and the outer catch
                        // wraps it.
                        if (Ds.Tables.Contains("Deduccion") && Ds.Tables["Deduccion"].Rows.Count > 0)
                        {
                            nomina12Comp.Deducciones.Deducciones = new List<DeduccionEntity>();
                            foreach (DataRow drow in Ds.Tables["Deduccion"].Rows)
                            {
                                DeduccionEntity Deduccion = new DeduccionEntity();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Clave"))
                                    Deduccion.Clave = drow["Clave"].ToString();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Concepto"))
                                    Deduccion.Concepto = drow["Concepto"].ToString();
                                if (Ds.Tables["Deduccion"].Columns.Contains("Importe"))
                                {
                                    if (drow["Importe"] != DBNull.Value)
                                        Deduccion.Importe = Convert.ToDecimal(drow["Importe"].ToString());
                                }
                                if (Ds.Tables["Deduccion"].Columns.Contains("TipoDeduccion"))
                                    Deduccion.TipoDeduccion = drow["TipoDeduccion"].ToString();
                                nomina12Comp.Deducciones.Deducciones.Add(Deduccion);
                            }
                        }
                        else
                            throw new Exception("Este archivo no tiene nodo deduccion.");
                    }

                    // Both tables must exist, but only Incapacidad rows are read; the
                    // Incapacidades table contributes no values. With no Incapacidad rows, the
                    // list stays unset.
                    if (Ds.Tables.Contains("Incapacidades") && Ds.Tables.Contains("Incapacidad"))
                    {
                        if (Ds.Tables["Incapacidad"].Rows.Count > 0)
                        {
                            nomina12Comp.Incapacidades = new List<IncapacidadEntity>();
                            foreach (DataRow drow in Ds.Tables["Incapacidad"].Rows)
                            {
                                // Each Incapacidad row becomes one entry. Absent or DBNull amounts
                                // and days keep the entity's defaults.
                                IncapacidadEntity Incapacidad = new IncapacidadEntity();

                                if (Ds.Tables["Incapacidad"].Columns.Contains("ImporteMonetario"))
                                {
                                    if (drow["ImporteMonetario"] != DBNull.Value)
                                        Incapacidad.ImporteMonetario = Convert.ToDecimal(drow["ImporteMonetario"].ToString());
                                }
                                if (Ds.Tables["Incapacidad"].Columns.Contains("DiasIncapacidad"))
                                {
                                    if (drow["DiasIncapacidad"] != DBNull.Value)
                                        Incapacidad.DiasIncapacidad = Convert.ToInt32(drow["DiasIncapacidad"].ToString());
                                }

                                if (Ds.Tables["Incapacidad"].Columns.Contains("TipoIncapacidad"))
                                    Incapacidad.TipoIncapacidad = drow["TipoIncapacidad"].ToString();

                                nomina12Comp.Incapacidades.Add(Incapacidad);
                            }
                        }
                    }

                    // Other payments are built from the OtroPago table, each with the rows nested
                    // under it.
                    if (Ds.Tables.Contains("OtrosPagos") && Ds.Tables.Contains("OtroPago") && Ds.Tables["OtroPago"].Rows.Count > 0)
                    {
                        nomina12Comp.OtrosPagos = new List<OtroPagoEntity>();
                        foreach (DataRow drow in Ds.Tables["OtroPago"].Rows)
                        {
                            // Text fields are copied as they are; Importe is skipped when it is
                            // DBNull.
                            OtroPagoEntity otroPago = new OtroPagoEntity();
                            if (Ds.Tables["OtroPago"].Columns.Contains("TipoOtroPago"))
                                otroPago.TipoOtroPago = drow["TipoOtroPago"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Clave"))
                                otroPago.Clave = drow["Clave"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Concepto"))
                                otroPago.Concepto = drow["Concepto"].ToString();
                            if (Ds.Tables["OtroPago"].Columns.Contains("Importe"))
                            {
                                if (drow["Importe"] != DBNull.Value)
                                    otroPago.Importe = Convert.ToDecimal(drow["Importe"].ToString());
                            }

                            // Each payment gets the last SubsidioAlEmpleo row nested under it.
                            if (Ds.Tables.Contains("SubsidioAlEmpleo"))
                            {
                                // Because the assignment sits inside the loop, a later row
                                // overwrites an earlier one. When no row is yielded,
                                // SubsidioAlEmpleo stays unset.
                                foreach (DataRow rSubsidio in ChildRowsOf(drow, Ds.Tables["SubsidioAlEmpleo"]))
                                {
                                    SubsidioAlEmpleoEntity SubsidioAlEmpleo = new SubsidioAlEmpleoEntity();
                                    if (Ds.Tables["SubsidioAlEmpleo"].Columns.Contains("SubsidioCausado"))
                                    {
                                        if (rSubsidio["SubsidioCausado"] != DBNull.Value)
                                            SubsidioAlEmpleo.SubsidioCausado = Convert.ToDecimal(rSubsidio["SubsidioCausado"].ToString());
                                    }

                                    otroPago.SubsidioAlEmpleo = SubsidioAlEmpleo;
                                }
                            }

                            // The same applies to the balance compensation: each payment ends up
                            // with the last CompensacionSaldosAFavor row nested under it.
                            if (Ds.Tables.Contains("CompensacionSaldosAFavor"))
                            {
                                foreach (DataRow rCompensacion in ChildRowsOf(drow, Ds.Tables["CompensacionSaldosAFavor"]))
                                {
                                    CompensacionSaldosAFavorEntity CompensacionSaldosAFavor = new CompensacionSaldosAFavorEntity();
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("SaldoAFavor"))
                                    {
                                        if (rCompensacion["SaldoAFavor"] != DBNull.Value)
                                            CompensacionSaldosAFavor.SaldoAFavor = Convert.ToDecimal(rCompensacion["SaldoAFavor"].ToString());
                                    }
                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("Año"))
                                        CompensacionSaldosAFavor.Año = int.Parse(rCompensacion["Año"].ToString());

                                    if (Ds.Tables["CompensacionSaldosAFavor"].Columns.Contains("RemanenteSalFav"))
                                    {
                                        if (rCompensacion["RemanenteSalFav"] != DBNull.Value)
                                            CompensacionSaldosAFavor.RemanenteSalFav = Convert.ToDecimal(rCompensacion["RemanenteSalFav"].ToString());
                                    }
                                    otroPago.CompensacionSaldosAFavor = CompensacionSaldosAFavor;
                                }
                            }

                            // The payment is added once per OtroPago row, after its nested data is
                            // attached.
                            nomina12Comp.OtrosPagos.Add(otroPago);
                        }
                    }

                    // This phase reads the complement XML directly and does not use the DataSet
                    // read above.
                    if (Comprobante.Complemento.Any != null && Comprobante.Complemento.Any.Length > 0)
                    {
                        foreach (XmlElement element in Comprobante.Complemento.Any)
                        {
                            // The match is on the qualified name with the 'nomina12' prefix, so
                            // only elements written with that exact prefix are mapped. If several
                            // such elements exist, each one overwrites the Emisor, Receptor and
                            // Percepciones set by the previous one.
                            if (element.Name == "nomina12:Nomina")
                            {
                                // GetElementsByTagName searches all descendants of the Nomina
                                // element, and only the first Emisor found is used.
                                if (element.GetElementsByTagName("nomina12:Emisor").Count > 0)
                                {
                                    nomina12Comp.Emisor = new EmisorEntity();
                                    XmlNode nodoEmisor = element.GetElementsByTagName("nomina12:Emisor").Item(0);
                                    // The Emisor node's markup is re-read as an XML fragment into
                                    // a fresh DataSet, so ReadXml infers tables from its
                                    // attributes and child elements.
                                    XmlTextReader DSreader = new XmlTextReader(nodoEmisor.OuterXml, XmlNodeType.Element, null);
                                    DataSet DsRecep = new DataSet();
                                    DsRecep.ReadXml(DSreader);
                                    // The first inferred table is read as the issuer's attributes.
                                    // With several rows, the last row's values remain; a column
                                    // missing from the table leaves that property unset.
                                    if (DsRecep.Tables.Count > 0)
                                    {
                                        DataTable tempTable = new DataTable();
                                        tempTable = DsRecep.Tables[0];
                                        foreach (DataRow drow in tempTable.Rows)
                                        {
                                            if (tempTable.Columns.Contains("RfcPatronOrigen"))
                                                nomina12Comp.Emisor.RfcPatronOrigen = drow["RfcPatronOrigen"].ToString();
                                            if (tempTable.Columns.Contains("Curp"))
                                                nomina12Comp.Emisor.Curp = drow["Curp"].ToString();
                                            if (tempTable.Columns.Contains("RegistroPatronal"))
                                                nomina12Comp.Emisor.RegistroPatronal = drow["RegistroPatronal"].ToString();
                                        }
                                    }

                                    // EntidadSNCF is created empty first, so it exists even when
                                    // the table has no rows. With rows, each row replaces it and
                                    // the last one remains.
                                    if (DsRecep.Tables.Contains("EntidadSNCF"))
                                    {
                                        nomina12Comp.Emisor.EntidadSNCF = new EntidadSNCFEntity();
                                        foreach (DataRow drow in DsRecep.Tables["EntidadSNCF"].Rows)
                                        {
                                            EntidadSNCFEntity EntidadSNCF = new EntidadSNCFEntity();
                                            if (DsRecep.Tables["EntidadSNCF"].Columns.Contains("OrigenRecurso"))
                                                EntidadSNCF.OrigenRecurso = drow["OrigenRecurso"].ToString();
                                            if (DsRecep.Tables["EntidadSNCF"].Columns.Contains("MontoRecursoPropio"))
                                            {
                                                if (drow["MontoRecursoPropio"] != DBNull.Value)
                                                    EntidadSNCF.MontoRecursoPropio = Convert.ToDecimal(drow["MontoRecursoPropio"].ToString());
                                            }
                                            nomina12Comp.Emisor.EntidadSNCF = EntidadSNCF;
                                        }
                                    }
                                }
                                // Receptor follows the same fragment-to-DataSet path as Emisor,
                                // starting from the first nomina12:Receptor descendant.
                                if (element.GetElementsByTagName("nomina12:Receptor").Count > 0)
                                {
                                    nomina12Comp.Receptor = new ReceptorEntity();
                                    XmlNode nodoRecep = element.GetElementsByTagName("nomina12:Receptor").Item(0);
                                    XmlTextReader DSreader = new XmlTextReader(nodoRecep.OuterXml, XmlNodeType.Element, null);
                                    DataSet DsRecep = new DataSet();
                                    DsRecep.ReadXml(DSreader);

                                    DataTable tempTable = new DataTable();
                                    tempTable = DsRecep.Tables[0];

                                    // Each column is copied only when present, and with several
                                    // rows the last row's values remain. Antigüedad stays text,
                                    // while FechaInicioRelLaboral is parsed with DateTime.Parse.
                                    foreach (DataRow drow in tempTable.Rows)
                                    {
                                        if (tempTable.Columns.Contains("ClaveEntFed"))
                                            nomina12Comp.Receptor.ClaveEntFed = drow["ClaveEntFed"].ToString();
                                        if (tempTable.Columns.Contains("SalarioDiarioIntegrado"))
                                        {
                                            if (drow["SalarioDiarioIntegrado"] != DBNull.Value)
                                                nomina12Comp.Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(drow["SalarioDiarioIntegrado"].ToString());
                                        }
                                        if (tempTable.Columns.Contains("SalarioBaseCotApor"))
                                        {
                                            if (drow["SalarioBaseCotApor"] != DBNull.Value)
                                                nomina12Comp.Receptor.SalarioBaseCotApor = Convert.ToDecimal(drow["SalarioBaseCotApor"].ToString());
                                        }
                                        if (tempTable.Columns.Contains("Banco"))
                                            nomina12Comp.Receptor.Banco = drow["Banco"].ToString();
                                        if (tempTable.Columns.Contains("PeriodicidadPago"))
                                            nomina12Comp.Receptor.PeriodicidadPago = drow["PeriodicidadPago"].ToString();
                                        if (tempTable.Columns.Contains("RiesgoPuesto"))
                                            nomina12Comp.Receptor.RiesgoPuesto = drow["RiesgoPuesto"].ToString();
                                        if (tempTable.Columns.Contains("Puesto"))
                                            nomina12Comp.Receptor.Puesto = drow["Puesto"].ToString();
                                        if (tempTable.Columns.Contains("Departamento"))
                                            nomina12Comp.Receptor.Departamento = drow["Departamento"].ToString();
                                        if (tempTable.Columns.Contains("NumEmpleado"))
                                            nomina12Comp.Receptor.NumEmpleado = drow["NumEmpleado"].ToString();
                                        if (tempTable.Columns.Contains("TipoRegimen"))
                                            nomina12Comp.Receptor.TipoRegimen = drow["TipoRegimen"].ToString();
                                        if (tempTable.Columns.Contains("TipoJornada"))
                                            nomina12Comp.Receptor.TipoJornada = drow["TipoJornada"].ToString();
                                        if (tempTable.Columns.Contains("Sindicalizado"))
                                            nomina12Comp.Receptor.Sindicalizado = drow["Sindicalizado"].ToString();
                                        if (tempTable.Columns.Contains("TipoContrato"))
                                            nomina12Comp.Receptor.TipoContrato = drow["TipoContrato"].ToString();
                                        if (tempTable.Columns.Contains("Antigüedad"))
                                        {
                                            nomina12Comp.Receptor.Antigüedad = drow["Antigüedad"].ToString();
                                        }
                                        if (tempTable.Columns.Contains("FechaInicioRelLaboral"))
                                            nomina12Comp.Receptor.FechaInicioRelLaboral = DateTime.Parse(drow["FechaInicioRelLaboral"].ToString());
                                        if (tempTable.Columns.Contains("NumSeguridadSocial"))
                                            nomina12Comp.Receptor.NumSeguridadSocial = drow["NumSeguridadSocial"].ToString();
                                        if (tempTable.Columns.Contains("Curp"))
                                            nomina12Comp.Receptor.Curp = drow["Curp"].ToString();
                                        if (tempTable.Columns.Contains("CuentaBancaria"))
                                            nomina12Comp.Receptor.CuentaBancaria = drow["CuentaBancaria"].ToString();
                                    }

                                    // Unlike EntidadSNCF, every SubContratacion row is kept,
                                    // giving one list entry per row.
                                    if (DsRecep.Tables.Contains("SubContratacion"))
                                    {
                                        nomina12Comp.Receptor.SubContrataciones = new List<SubContratacionEntity>();
                                        foreach (DataRow drow in DsRecep.Tables["SubContratacion"].Rows)
                                        {
                                            SubContratacionEntity SubContratacion = new SubContratacionEntity();

                                            if (DsRecep.Tables["SubContratacion"].Columns.Contains("RfcLabora"))
                                                SubContratacion.RfcLabora = drow["RfcLabora"].ToString();
                                            if (DsRecep.Tables["SubContratacion"].Columns.Contains("PorcentajeTiempo"))
                                            {
                                                if (drow["PorcentajeTiempo"] != DBNull.Value)
                                                    SubContratacion.PorcentajeTiempo = Convert.ToDecimal(drow["PorcentajeTiempo"].ToString());
                                            }

                                            nomina12Comp.Receptor.SubContrataciones.Add(SubContratacion);
                                        }
                                    }
                                }

                                // Percepciones skips the DataSet round trip and reads attributes
                                // directly, matching them by name. Unknown attributes are ignored,
                                // and absent ones keep the defaults.
                                if (element.GetElementsByTagName("nomina12:Percepciones").Count > 0)
                                {
                                    nomina12Comp.Percepciones = new PercepcionesEntity();
                                    XmlNode nodoPercepcion = element.GetElementsByTagName("nomina12:Percepciones").Item(0);
                                    // Example: TotalSueldos='1000.00', TotalGravado='800.00' and
                                    // TotalExento='200.00' set those three totals.
                                    // Convert.ToDecimal parses with the current culture.
                                    foreach (XmlAttribute atri in nodoPercepcion.Attributes)
                                    {
                                        switch (atri.Name)
                                        {
                                            case "TotalExento":
                                                nomina12Comp.Percepciones.TotalExento = Convert.ToDecimal(atri.Value);
                                                break;
                                            case "TotalGravado":
                                                nomina12Comp.Percepciones.TotalGravado = Convert.ToDecimal(atri.Value);
                                                break;
                                            case "TotalSueldos":
                                                nomina12Comp.Percepciones.TotalSueldos = Convert.ToDecimal(atri.Value);
                                                break;
                                        }
                                    }

                                    // The list is created even when no Percepcion element exists,
                                    // so it is empty rather than null.
                                    nomina12Comp.Percepciones.Percepciones = new List<PercepcionEntity>();
                                    // The search covers all descendants of the Nomina element, not
                                    // only the children of the first Percepciones node. It matches
                                    // the exact tag name, so Percepciones itself is not included.
                                    foreach (XmlNode element2 in element.GetElementsByTagName("nomina12:Percepcion"))
                                    {
                                        PercepcionEntity percepcion = new PercepcionEntity();
                                        foreach (XmlAttribute atri in element2.Attributes)
                                        {
                                            switch (atri.Name)
                                            {
                                                case "Clave":
                                                    percepcion.Clave = atri.Value;
                                                    break;
                                                case "Concepto":
                                                    percepcion.Concepto = atri.Value;
                                                    break;
                                                case "ImporteExento":
                                                    percepcion.ImporteExento = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "ImporteGravado":
                                                    percepcion.ImporteGravado = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "TipoPercepcion":
                                                    percepcion.TipoPercepcion = atri.Value;
                                                    break;
                                            }
                                        }

                                        // HorasExtra only looks at the direct children of this
                                        // Percepcion, and the list is assigned even when it is
                                        // empty.
                                        List<HorasExtraEntity> HorasExtra = new List<HorasExtraEntity>();
                                        foreach (XmlNode childNode in element2.ChildNodes)
                                        {
                                            if (childNode.Name.ToString() == "nomina12:HorasExtra")
                                            {
                                                HorasExtraEntity HorasExtraAtt = new HorasExtraEntity();
                                                foreach (XmlAttribute atri in childNode.Attributes)
                                                {
                                                    switch (atri.Name)
                                                    {
                                                        case "TipoHoras":
                                                            HorasExtraAtt.TipoHoras = atri.Value;
                                                            break;
                                                        case "Dias":
                                                            // Dias and HorasExtra are parsed as Int32, and
                                                            // ImportePagado as decimal.
                                                            HorasExtraAtt.Dias = Convert.ToInt32(atri.Value);
                                                            break;
                                                        case "HorasExtra":
                                                            HorasExtraAtt.HorasExtra = Convert.ToInt32(atri.Value);
                                                            break;
                                                        case "ImportePagado":
                                                            HorasExtraAtt.ImportePagado = Convert.ToDecimal(atri.Value);
                                                            break;
                                                    }
                                                }
                                                HorasExtra.Add(HorasExtraAtt);
                                            }
                                        }
                                        percepcion.HorasExtra = HorasExtra;

                                        // A second pass over the same children finds
                                        // AccionesOTitulos; if more than one appears, the last one
                                        // is kept.
                                        foreach (XmlNode childNode in element2.ChildNodes)
                                        {
                                            if (childNode.Name.ToString() == "nomina12:AccionesOTitulos")
                                            {
                                                AccionesOTitulosEntity accionesTitulos = new AccionesOTitulosEntity();
                                                foreach (XmlAttribute atri in childNode.Attributes)
                                                {
                                                    switch (atri.Name)
                                                    {
                                                        case "ValorMercado":
                                                            accionesTitulos.ValorMercado = Convert.ToDecimal(atri.Value);
                                                            break;
                                                        case "PrecioAlOtorgarse":
                                                            accionesTitulos.PrecioAlOtorgarse = Convert.ToDecimal(atri.Value);
                                                            break;
                                                    }
                                                }
                                                percepcion.AccionesOTitulos = accionesTitulos;
                                            }
                                        }

                                        nomina12Comp.Percepciones.Percepciones.Add(percepcion);
                                    }

                                    // This search also runs over all descendants of the Nomina
                                    // element. With several matches the last one overwrites the
                                    // earlier ones; with none, the property stays unset.
                                    foreach (XmlNode element2 in element.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
                                    {
                                        JubilacionPensionRetiroEntity jubilacion = new JubilacionPensionRetiroEntity();
                                        foreach (XmlAttribute atri in element2.Attributes)
                                        {
                                            switch (atri.Name)
                                            {
                                                case "TotalUnaExhibicion":
                                                    jubilacion.TotalUnaExhibicion = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "TotalParcialidad":
                                                    jubilacion.TotalParcialidad = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "MontoDiario":
                                                    jubilacion.MontoDiario = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoAcumulable":
                                                    jubilacion.IngresoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoNoAcumulable":
                                                    jubilacion.IngresoNoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                            }
                                        }

                                        nomina12Comp.Percepciones.JubilacionPensionRetiro = jubilacion;
                                    }

                                    // SeparacionIndemnizacion follows the same rule: one entity
                                    // per match, with the last one kept. NumAñosServicio is parsed
                                    // as Int32.
                                    foreach (XmlNode element2 in element.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
                                    {
                                        SeparacionIndemnizacionEntity separacion = new SeparacionIndemnizacionEntity();
                                        foreach (XmlAttribute atri in element2.Attributes)
                                        {
                                            switch (atri.Name)
                                            {
                                                case "NumAñosServicio":
                                                    separacion.NumAñosServicio = Convert.ToInt32(atri.Value);
                                                    break;
                                                case "TotalPagado":
                                                    separacion.TotalPagado = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "UltimoSueldoMensOrd":
                                                    separacion.UltimoSueldoMensOrd = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoAcumulable":
                                                    separacion.IngresoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                                case "IngresoNoAcumulable":
                                                    separacion.IngresoNoAcumulable = Convert.ToDecimal(atri.Value);
                                                    break;
                                            }
                                        }

                                        nomina12Comp.Percepciones.SeparacionIndemnizacion = separacion;
                                    }
                                }
                            }
                        }
                    }
                    // Returned whether or not any complement XML matched, so the DataSet-derived
                    // parts are filled in whenever Nomina rows exist.
                    return nomina12Comp;
                }
                return null;
            }
            catch (Exception exp)
            {
                // Every failure surfaces as a plain Exception whose message joins the original
                // message and stack trace, so callers cannot catch it by its original type.
                throw new Exception(exp.Message + "\n" + exp.StackTrace);
            }
        }
        
        /// <summary>
        /// Returns the Id of the 'Sin clasificar' grouping for the given origin and voucher type,
        /// or 0 when none matches. The cached _Agrupaciones list is used when it is loaded, and
        /// _AgrupacionesSAT_BAL is asked only when that list is null. A loaded list without the
        /// entry gives 0 and does not fall back. Example: origen 'Clientes' with a matching cached
        /// entry whose Id is 12 returns 12.
        /// </summary>
        public int GetAgrupacionId(string origen, string tipoComprobante) {
            
            if(_Agrupaciones != null)
            {
                // All three fields are compared with ordinal equality and no trimming, so the name
                // must be exactly 'Sin clasificar'.
                CLS_AgrupacionesInfo info = _Agrupaciones.Find(x => x.Origen == origen && x.TipoComprobante == tipoComprobante && x.Nombre =="Sin clasificar");
                return info != null ? info.Id : 0;
            }
            else
            {
                CLS_AgrupacionesInfo info = _AgrupacionesSAT_BAL.GetAgrupacionSinClasificar(origen, tipoComprobante);
                return info != null ? info.Id : 0;
            }
            
        }
        /// <summary>
        /// Adapter for CFDI 3.3 vouchers that forwards the issuer and recipient RFCs to GetOrigen.
        /// </summary>
        private string GetOrigen_33(CFDlibSerializer.Entities.Cfd33.Comprobante comprobante, System.Data.DataSet xmlDataSet)
        {
            return GetOrigen(comprobante.Emisor.Rfc, comprobante.Receptor.Rfc, xmlDataSet);
        }
    }
}
