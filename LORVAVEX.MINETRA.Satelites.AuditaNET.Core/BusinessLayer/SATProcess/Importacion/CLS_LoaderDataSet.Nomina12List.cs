/*
 * Turns each payroll complement element found in a deserialized invoice into a typed NominaEntity
 * graph. The single method walks Complemento.Any and keeps only elements whose qualified name is
 * "nomina12:Nomina". For each one it copies the root attributes, then uses GetElementsByTagName to
 * reach the issuer, receiver, perceptions, deductions, other payments and disability sections.
 * Every section is built the same way: create an entity, switch on the lower-cased attribute name,
 * convert the value, and attach the entity to its parent. Text values are copied as written, while
 * numbers and dates go through Convert with the current culture. Any failure aborts the whole call
 * and is rethrown as a plain Exception that carries the original message and stack trace.
 */
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cfd32 = CFDlibSerializer.Entities.Cfd32;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.SATProcess.Importacion
{
    public partial class CLS_LoaderDataSet
    {
        /// <summary>
        /// Returns null when the complement has no child elements. Returns an empty list when it
        /// has children but none is named nomina12:Nomina. Otherwise it returns one entity per
        /// matching element, in the order of Any. Comprobante and its Complemento must be non-null;
        /// a null there throws NullReferenceException, which the catch below rewraps.
        /// </summary>
        private List<CFDLib.Entities.Complementos.Nomina12.NominaEntity> CreateNomina12Object_List(string FileName, Cfd32.Comprobante Comprobante)
        {
            try
            {
                // The list is created before the null checks, but those checks return null rather
                // than this empty list, so callers must handle both null and an empty list.
                List<CFDLib.Entities.Complementos.Nomina12.NominaEntity> _NominaList = new List<CFDLib.Entities.Complementos.Nomina12.NominaEntity>();

                // Any is tested for null before Count is read, since reading Count on a null list
                // would throw.
                if (Comprobante.Complemento.Any == null)
                    return null;

                // An empty Any list is treated like a missing one and also yields null, not an
                // empty list.
                if (Comprobante.Complemento.Any.Count == 0)
                    return null;

                // The foreach casts each item to XmlElement and visits items in their stored
                // order, so the result list keeps that order. For example, Any holding another
                // complement element followed by one nomina12:Nomina gives a list of one entity.
                foreach (XmlElement XmlChildNode in Comprobante.Complemento.Any)
                {
                    // The match is on the qualified name, with the prefix included and compared
                    // case-sensitively. An element that binds a different prefix to the same
                    // namespace, or one spelled "Nomina12:Nomina", is skipped.
                    if (XmlChildNode.Name != "nomina12:Nomina") continue;

                    // Each matching element gets its own fresh entity. Root attributes that are
                    // absent leave their properties at whatever value the new entity starts with.
                    CFDLib.Entities.Complementos.Nomina12.NominaEntity _Nomina = new CFDLib.Entities.Complementos.Nomina12.NominaEntity();
                    foreach (XmlAttribute RootAttr in XmlChildNode.Attributes)
                    {
                        // Attribute names are lower-cased before matching, so "TotalPercepciones"
                        // and "totalpercepciones" reach the same case. Names not listed, such as
                        // namespace declarations, fall through with no effect. ToLower uses the
                        // current culture, so under casing rules that do not lower 'I' to 'i',
                        // names like "FechaInicialPago" would not match.
                        switch (RootAttr.Name.ToLower())
                        {
                            case "version":
                                // Version and TipoNomina are copied as raw strings, with no check
                                // against allowed values.
                                _Nomina.Version = RootAttr.Value;
                                break;
                            case "tiponomina":
                                _Nomina.TipoNomina = RootAttr.Value;
                                break;
                            case "totalpercepciones":
                                // Convert.ToDecimal(string) parses with the current culture.
                                // "1500.50" becomes 1500.50m where '.' is the decimal separator.
                                // An empty or non-numeric value throws FormatException, which ends
                                // the whole call through the catch below.
                                _Nomina.TotalPercepciones = Convert.ToDecimal(RootAttr.Value);
                                break;
                            case "totaldeducciones":
                                _Nomina.TotalDeducciones = Convert.ToDecimal(RootAttr.Value);
                                break;
                            case "totalotrospagos":
                                _Nomina.TotalOtrosPagos = Convert.ToDecimal(RootAttr.Value);
                                break;
                            case "numdiaspagados":
                                // NumDiasPagados is parsed as a decimal, so fractional day counts
                                // such as "15.5" are accepted.
                                _Nomina.NumDiasPagados = Convert.ToDecimal(RootAttr.Value);
                                break;
                            case "fechainicialpago":
                                // Convert.ToDateTime also uses the current culture. A date-only
                                // value in yyyy-MM-dd form yields midnight of that day, and an
                                // unparseable value throws FormatException.
                                _Nomina.FechaInicialPago = Convert.ToDateTime(RootAttr.Value);
                                break;
                            case "fechafinalpago":
                                _Nomina.FechaFinalPago = Convert.ToDateTime(RootAttr.Value);
                                break;
                            case "fechapago":
                                _Nomina.FechaPago = Convert.ToDateTime(RootAttr.Value);
                                break;
                        }
                    }

                    // GetElementsByTagName searches every descendant of the Nomina element, not
                    // only its direct children, and matches the same qualified name. Any
                    // nomina12:Emisor anywhere below the root is therefore picked up.
                    foreach (XmlElement _XmlEmisorElement in XmlChildNode.GetElementsByTagName("nomina12:Emisor"))
                    {
                        if (_XmlEmisorElement.Name != "nomina12:Emisor") continue;
                        // If several Emisor elements are found, each builds a new entity, and the
                        // assignment after the loop keeps only the last one.
                        CFDLib.Entities.Complementos.Nomina12.EmisorEntity _Emisor = new CFDLib.Entities.Complementos.Nomina12.EmisorEntity();

                        foreach (XmlAttribute _XmlChildAttr in _XmlEmisorElement.Attributes)
                        {
                            switch (_XmlChildAttr.Name.ToLower())
                            {
                                // Curp, RfcPatronOrigen and RegistroPatronal are copied verbatim,
                                // with no format or length check here.
                                case "curp":
                                    _Emisor.Curp = _XmlChildAttr.Value;
                                    break;
                                case "rfcpatronorigen":
                                    _Emisor.RfcPatronOrigen = _XmlChildAttr.Value;
                                    break;
                                case "registropatronal":
                                    _Emisor.RegistroPatronal = _XmlChildAttr.Value;
                                    break;
                            }
                        }

                        // EntidadSNCF is searched only beneath this Emisor, so an EntidadSNCF
                        // elsewhere in the Nomina is never read into this issuer.
                        foreach (XmlElement _XmlEntidadSNCFElement in _XmlEmisorElement.GetElementsByTagName("nomina12:EntidadSNCF"))
                        {
                            if (_XmlEntidadSNCFElement.Name != "nomina12:EntidadSNCF") continue;

                            // A temporary entity collects the two attributes so they can be copied
                            // into the issuer's own EntidadSNCF afterwards.
                            CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity _AdditionalEntity = new CFDLib.Entities.Complementos.Nomina12.EntidadSNCFEntity();
                            foreach (XmlAttribute _XmlEntidadSNCFAttr in _XmlEntidadSNCFElement.Attributes)
                            {
                                switch (_XmlEntidadSNCFAttr.Name.ToLower())
                                {
                                    case "origenrecurso":
                                        _AdditionalEntity.OrigenRecurso = _XmlEntidadSNCFAttr.Value;
                                        break;
                                    case "montorecursopropio":
                                        // MontoRecursoPropio is parsed like the other amounts. If
                                        // the attribute is absent, the temporary entity's starting
                                        // value is what gets copied.
                                        _AdditionalEntity.MontoRecursoPropio = Convert.ToDecimal(_XmlEntidadSNCFAttr.Value);
                                        break;
                                }
                            }

                            // The values are copied field by field into the EntidadSNCF object
                            // that _Emisor already holds, rather than assigning _AdditionalEntity.
                            // This requires the issuer entity to expose a non-null EntidadSNCF.
                            // With several EntidadSNCF elements, the last one's values remain.
                            _Emisor.EntidadSNCF.OrigenRecurso = _AdditionalEntity.OrigenRecurso;
                            _Emisor.EntidadSNCF.MontoRecursoPropio = _AdditionalEntity.MontoRecursoPropio;
                        }

                        // Assigned after the nested loop so the issuer is attached with its
                        // EntidadSNCF already filled. With no Emisor element, _Nomina.Emisor is
                        // never assigned here.
                        _Nomina.Emisor = _Emisor;
                    }

                    // The receiver section uses the same descendant search, and the last
                    // nomina12:Receptor found replaces any earlier one.
                    foreach (XmlElement _XmlReceptorElement in XmlChildNode.GetElementsByTagName("nomina12:Receptor"))
                    {
                        if (_XmlReceptorElement.Name != "nomina12:Receptor") continue;
                        CFDLib.Entities.Complementos.Nomina12.ReceptorEntity _Receptor = new CFDLib.Entities.Complementos.Nomina12.ReceptorEntity();

                        foreach (XmlAttribute _XmlChildAttr in _XmlReceptorElement.Attributes)
                        {
                            switch (_XmlChildAttr.Name.ToLower())
                            {
                                case "curp":
                                    _Receptor.Curp = _XmlChildAttr.Value;
                                    break;
                                case "numseguridadsocial":
                                    _Receptor.NumSeguridadSocial = _XmlChildAttr.Value;
                                    break;
                                case "fechainiciorellaboral":
                                    // FechaInicioRelLaboral is the only receiver field parsed as a
                                    // date. Apart from the two salary amounts, every other
                                    // receiver field stays a string.
                                    _Receptor.FechaInicioRelLaboral = Convert.ToDateTime(_XmlChildAttr.Value);
                                    break;
                                // The case label contains "ü", so the attribute must be spelled
                                // with that character. An attribute written "Antiguedad" without
                                // the diaeresis falls through and leaves the property unset.
                                case "antigüedad":
                                    _Receptor.Antigüedad = _XmlChildAttr.Value;
                                    break;
                                case "tipocontrato":
                                    _Receptor.TipoContrato = _XmlChildAttr.Value;
                                    break;
                                case "sindicalizado":
                                    // Sindicalizado is kept as raw text rather than converted to a
                                    // bool, so whatever text the XML holds is stored.
                                    _Receptor.Sindicalizado = _XmlChildAttr.Value;
                                    break;
                                case "tipojornada":
                                    _Receptor.TipoJornada = _XmlChildAttr.Value;
                                    break;
                                case "tiporegimen":
                                    _Receptor.TipoRegimen = _XmlChildAttr.Value;
                                    break;
                                case "numempleado":
                                    _Receptor.NumEmpleado = _XmlChildAttr.Value;
                                    break;
                                case "departamento":
                                    _Receptor.Departamento = _XmlChildAttr.Value;
                                    break;
                                case "puesto":
                                    _Receptor.Puesto = _XmlChildAttr.Value;
                                    break;
                                case "riesgopuesto":
                                    _Receptor.RiesgoPuesto = _XmlChildAttr.Value;
                                    break;
                                case "periodicidadpago":
                                    _Receptor.PeriodicidadPago = _XmlChildAttr.Value;
                                    break;
                                case "banco":
                                    _Receptor.Banco = _XmlChildAttr.Value;
                                    break;
                                case "cuentabancaria":
                                    _Receptor.CuentaBancaria = _XmlChildAttr.Value;
                                    break;
                                case "salariobasecotapor":
                                    // Both salary amounts use the same culture-dependent decimal
                                    // parse as the root totals.
                                    _Receptor.SalarioBaseCotApor = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                                case "salariodiariointegrado":
                                    _Receptor.SalarioDiarioIntegrado = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                                case "claveentfed":
                                    _Receptor.ClaveEntFed = _XmlChildAttr.Value;
                                    break;
                            }
                        }

                        // The subcontracting list is created per receiver and always assigned
                        // below. SubContrataciones is therefore an empty list, not left at its
                        // starting value, when the receiver has no SubContratacion children.
                        List<CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity> _SubContratacionList = new List<CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity>();
                        foreach (XmlElement _XmlSubContratacionElement in _XmlReceptorElement.GetElementsByTagName("nomina12:SubContratacion"))
                        {
                            if (_XmlSubContratacionElement.Name != "nomina12:SubContratacion") continue;

                            CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity _SubContratacion = new CFDLib.Entities.Complementos.Nomina12.SubContratacionEntity();
                            foreach (XmlAttribute _XmlSubContratacionAttr in _XmlSubContratacionElement.Attributes)
                            {
                                switch (_XmlSubContratacionAttr.Name.ToLower())
                                {
                                    case "rfclabora":
                                        _SubContratacion.RfcLabora = _XmlSubContratacionAttr.Value;
                                        break;
                                    case "porcentajetiempo":
                                        // PorcentajeTiempo is stored as the number written; for
                                        // example, "50.00" becomes 50.00m.
                                        _SubContratacion.PorcentajeTiempo = Convert.ToDecimal(_XmlSubContratacionAttr.Value);
                                        break;
                                }
                            }

                            _SubContratacionList.Add(_SubContratacion);
                        }

                        // Assigned after the loop so every subcontracting entry is present before
                        // the receiver is attached to the Nomina.
                        _Receptor.SubContrataciones = _SubContratacionList;
                        _Nomina.Receptor = _Receptor;
                    }

                    foreach (XmlElement _XmlPercepcionesElement in XmlChildNode.GetElementsByTagName("nomina12:Percepciones"))
                    {
                        if (_XmlPercepcionesElement.Name != "nomina12:Percepciones") continue;
                        CFDLib.Entities.Complementos.Nomina12.PercepcionesEntity _Percepciones = new CFDLib.Entities.Complementos.Nomina12.PercepcionesEntity();
                        // The inner list is created before the loop so the Add calls below have a
                        // target. With no Percepcion children it stays empty.
                        _Percepciones.Percepciones = new List<CFDLib.Entities.Complementos.Nomina12.PercepcionEntity>();

                        foreach (XmlAttribute _XmlChildAttr in _XmlPercepcionesElement.Attributes)
                        {
                            switch (_XmlChildAttr.Name.ToLower())
                            {
                                case "totalsueldos":
                                    // Section totals are taken from the attributes as given, not
                                    // recomputed from the individual Percepcion entries.
                                    _Percepciones.TotalSueldos = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                                case "totalseparacionindemnizacion":
                                    _Percepciones.TotalSeparacionIndemnizacion = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                                case "totaljubilacionpensionretiro":
                                    _Percepciones.TotalJubilacionPensionRetiro = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                                case "totalgravado":
                                    _Percepciones.TotalGravado = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                                case "totalexento":
                                    _Percepciones.TotalExento = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                            }
                        }

                        // Each Percepcion found under this Percepciones element becomes one entry
                        // in its list, in document order; two Percepcion children give a list of
                        // two.
                        foreach (XmlElement _XmlPercepcionElement in _XmlPercepcionesElement.GetElementsByTagName("nomina12:Percepcion"))
                        {
                            if (_XmlPercepcionElement.Name != "nomina12:Percepcion") continue;

                            CFDLib.Entities.Complementos.Nomina12.PercepcionEntity _Percepcion = new CFDLib.Entities.Complementos.Nomina12.PercepcionEntity();
                            // HorasExtra is always initialized, so a perception without overtime
                            // rows carries an empty list.
                            _Percepcion.HorasExtra = new List<CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity>();

                            foreach (XmlAttribute _XmlPercepcionAttr in _XmlPercepcionElement.Attributes)
                            {
                                switch (_XmlPercepcionAttr.Name.ToLower())
                                {
                                    case "tipopercepcion":
                                        _Percepcion.TipoPercepcion = _XmlPercepcionAttr.Value;
                                        break;
                                    case "clave":
                                        // Clave and Concepto stay free text; of a perception's
                                        // fields, only the two amounts are converted.
                                        _Percepcion.Clave = _XmlPercepcionAttr.Value;
                                        break;
                                    case "concepto":
                                        _Percepcion.Concepto = _XmlPercepcionAttr.Value;
                                        break;
                                    case "importegravado":
                                        _Percepcion.ImporteGravado = Convert.ToDecimal(_XmlPercepcionAttr.Value);
                                        break;
                                    case "importeexento":
                                        _Percepcion.ImporteExento = Convert.ToDecimal(_XmlPercepcionAttr.Value);
                                        break;
                                }
                            }

                            // AccionesOTitulos is a single object per perception. If more than one
                            // such element is present, the last one replaces the earlier ones.
                            foreach (XmlElement _XmlAccionesOTitulosElement in _XmlPercepcionElement.GetElementsByTagName("nomina12:AccionesOTitulos"))
                            {
                                if (_XmlAccionesOTitulosElement.Name != "nomina12:AccionesOTitulos") continue;

                                CFDLib.Entities.Complementos.Nomina12.AccionesOTitulosEntity _AccionesOTitulos = new CFDLib.Entities.Complementos.Nomina12.AccionesOTitulosEntity();
                                foreach (XmlAttribute _XmlAccionesOTitulosAttr in _XmlAccionesOTitulosElement.Attributes)
                                {
                                    switch (_XmlAccionesOTitulosAttr.Name.ToLower())
                                    {
                                        case "valormercado":
                                            _AccionesOTitulos.ValorMercado = Convert.ToDecimal(_XmlAccionesOTitulosAttr.Value);
                                            break;
                                        case "precioalotorgarse":
                                            _AccionesOTitulos.PrecioAlOtorgarse = Convert.ToDecimal(_XmlAccionesOTitulosAttr.Value);
                                            break;
                                    }
                                }

                                _Percepcion.AccionesOTitulos = _AccionesOTitulos;
                            }

                            // Overtime rows accumulate, in order, into the list created above, one
                            // entry per nomina12:HorasExtra element.
                            foreach (XmlElement _XmlHorasExtraElement in _XmlPercepcionElement.GetElementsByTagName("nomina12:HorasExtra"))
                            {
                                if (_XmlHorasExtraElement.Name != "nomina12:HorasExtra") continue;

                                CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity _HorasExtra = new CFDLib.Entities.Complementos.Nomina12.HorasExtraEntity();
                                foreach (XmlAttribute _XmlHorasExtraAttr in _XmlHorasExtraElement.Attributes)
                                {
                                    switch (_XmlHorasExtraAttr.Name.ToLower())
                                    {
                                        case "dias":
                                            // Dias and HorasExtra use Convert.ToInt32, so "3"
                                            // gives 3 while a decimal-looking "3.0" throws
                                            // FormatException. ImportePagado is parsed as a
                                            // decimal.
                                            _HorasExtra.Dias = Convert.ToInt32(_XmlHorasExtraAttr.Value);
                                            break;
                                        case "tipohoras":
                                            _HorasExtra.TipoHoras = _XmlHorasExtraAttr.Value;
                                            break;
                                        case "horasextra":
                                            _HorasExtra.HorasExtra = Convert.ToInt32(_XmlHorasExtraAttr.Value);
                                            break;
                                        case "importepagado":
                                            _HorasExtra.ImportePagado = Convert.ToDecimal(_XmlHorasExtraAttr.Value);
                                            break;
                                    }
                                }

                                _Percepcion.HorasExtra.Add(_HorasExtra);
                            }

                            // The perception is added only after its overtime rows and share
                            // details are filled, so the list entry is complete.
                            _Percepciones.Percepciones.Add(_Percepcion);
                        }

                        // JubilacionPensionRetiro and SeparacionIndemnizacion are searched under
                        // the Percepciones element, not under an individual Percepcion. Each
                        // yields at most one object on the section, and the last one found wins.
                        foreach (XmlElement _XmlJubilacionPensionRetiroElement in _XmlPercepcionesElement.GetElementsByTagName("nomina12:JubilacionPensionRetiro"))
                        {
                            if (_XmlJubilacionPensionRetiroElement.Name != "nomina12:JubilacionPensionRetiro") continue;

                            CFDLib.Entities.Complementos.Nomina12.JubilacionPensionRetiroEntity _JubilacionPensionRetiro = new CFDLib.Entities.Complementos.Nomina12.JubilacionPensionRetiroEntity();
                            foreach (XmlAttribute _XmlJubilacionPensionRetiroAttr in _XmlJubilacionPensionRetiroElement.Attributes)
                            {
                                switch (_XmlJubilacionPensionRetiroAttr.Name.ToLower())
                                {
                                    case "totalunaexhibicion":
                                        // Any of the five amounts that is not present keeps the
                                        // entity's starting value.
                                        _JubilacionPensionRetiro.TotalUnaExhibicion = Convert.ToDecimal(_XmlJubilacionPensionRetiroAttr.Value);
                                        break;
                                    case "totalparcialidad":
                                        _JubilacionPensionRetiro.TotalParcialidad = Convert.ToDecimal(_XmlJubilacionPensionRetiroAttr.Value);
                                        break;
                                    case "montodiario":
                                        _JubilacionPensionRetiro.MontoDiario = Convert.ToDecimal(_XmlJubilacionPensionRetiroAttr.Value);
                                        break;
                                    case "ingresoacumulable":
                                        _JubilacionPensionRetiro.IngresoAcumulable = Convert.ToDecimal(_XmlJubilacionPensionRetiroAttr.Value);
                                        break;
                                    case "ingresonoacumulable":
                                        _JubilacionPensionRetiro.IngresoNoAcumulable = Convert.ToDecimal(_XmlJubilacionPensionRetiroAttr.Value);
                                        break;
                                }
                            }

                            _Percepciones.JubilacionPensionRetiro = _JubilacionPensionRetiro;
                        }

                        foreach (XmlElement _XmlSeparacionIndemnizacionElement in _XmlPercepcionesElement.GetElementsByTagName("nomina12:SeparacionIndemnizacion"))
                        {
                            if (_XmlSeparacionIndemnizacionElement.Name != "nomina12:SeparacionIndemnizacion") continue;

                            CFDLib.Entities.Complementos.Nomina12.SeparacionIndemnizacionEntity _SeparacionIndemnizacion = new CFDLib.Entities.Complementos.Nomina12.SeparacionIndemnizacionEntity();
                            foreach (XmlAttribute _XmlSeparacionIndemnizacionAttr in _XmlSeparacionIndemnizacionElement.Attributes)
                            {
                                switch (_XmlSeparacionIndemnizacionAttr.Name.ToLower())
                                {
                                    case "totalpagado":
                                        _SeparacionIndemnizacion.TotalPagado = Convert.ToDecimal(_XmlSeparacionIndemnizacionAttr.Value);
                                        break;
                                    // The label holds an "ñ", so only an attribute spelled with
                                    // that character is read. NumAñosServicio is parsed as an
                                    // integer, so "10" works and "10.5" throws.
                                    case "numañosservicio":
                                        _SeparacionIndemnizacion.NumAñosServicio = Convert.ToInt32(_XmlSeparacionIndemnizacionAttr.Value);
                                        break;
                                    case "ultimosueldomensord":
                                        _SeparacionIndemnizacion.UltimoSueldoMensOrd = Convert.ToDecimal(_XmlSeparacionIndemnizacionAttr.Value);
                                        break;
                                    case "ingresoacumulable":
                                        _SeparacionIndemnizacion.IngresoAcumulable = Convert.ToDecimal(_XmlSeparacionIndemnizacionAttr.Value);
                                        break;
                                    case "ingresonoacumulable":
                                        _SeparacionIndemnizacion.IngresoNoAcumulable = Convert.ToDecimal(_XmlSeparacionIndemnizacionAttr.Value);
                                        break;
                                }
                            }

                            _Percepciones.SeparacionIndemnizacion = _SeparacionIndemnizacion;
                        }

                        // Like the issuer and receiver, the perceptions section is assigned only
                        // when found. If it is absent, the Nomina keeps its starting value for
                        // Percepciones.
                        _Nomina.Percepciones = _Percepciones;
                    }

                    foreach (XmlElement _XmlDeduccionesElement in XmlChildNode.GetElementsByTagName("nomina12:Deducciones"))
                    {
                        if (_XmlDeduccionesElement.Name != "nomina12:Deducciones") continue;
                        CFDLib.Entities.Complementos.Nomina12.DeduccionesEntity _Deducciones = new CFDLib.Entities.Complementos.Nomina12.DeduccionesEntity();
                        // Created before its loop for the same reason as the perception list, so
                        // Add always has a target and an element without Deduccion rows yields an
                        // empty list.
                        _Deducciones.Deducciones = new List<CFDLib.Entities.Complementos.Nomina12.DeduccionEntity>();

                        foreach (XmlAttribute _XmlChildAttr in _XmlDeduccionesElement.Attributes)
                        {
                            switch (_XmlChildAttr.Name.ToLower())
                            {
                                case "totalotrasdeducciones":
                                    // Both deduction totals are read as given, not summed from the
                                    // Deduccion rows.
                                    _Deducciones.TotalOtrasDeducciones = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                                case "totalimpuestosretenidos":
                                    _Deducciones.TotalImpuestosRetenidos = Convert.ToDecimal(_XmlChildAttr.Value);
                                    break;
                            }
                        }

                        // Each nomina12:Deduccion below this element adds one entry, in document
                        // order.
                        foreach (XmlElement _XmlDeduccionElement in _XmlDeduccionesElement.GetElementsByTagName("nomina12:Deduccion"))
                        {
                            if (_XmlDeduccionElement.Name != "nomina12:Deduccion") continue;

                            CFDLib.Entities.Complementos.Nomina12.DeduccionEntity _Deduccion = new CFDLib.Entities.Complementos.Nomina12.DeduccionEntity();

                            foreach (XmlAttribute _XmlDeduccionAttr in _XmlDeduccionElement.Attributes)
                            {
                                switch (_XmlDeduccionAttr.Name.ToLower())
                                {
                                    case "tipodeduccion":
                                        _Deduccion.TipoDeduccion = _XmlDeduccionAttr.Value;
                                        break;
                                    case "clave":
                                        _Deduccion.Clave = _XmlDeduccionAttr.Value;
                                        break;
                                    case "concepto":
                                        _Deduccion.Concepto = _XmlDeduccionAttr.Value;
                                        break;
                                    case "importe":
                                        // Importe is the only converted field of a deduction, and
                                        // a blank value throws and aborts the whole method.
                                        _Deduccion.Importe = Convert.ToDecimal(_XmlDeduccionAttr.Value);
                                        break;
                                }
                            }

                            _Deducciones.Deducciones.Add(_Deduccion);
                        }

                        _Nomina.Deducciones = _Deducciones;
                    }

                    // The OtrosPagos element's own attributes are not read; only its OtroPago
                    // children are. If the container appears more than once, the last list
                    // replaces the earlier one.
                    foreach (XmlElement _XmlOtrosPagosElement in XmlChildNode.GetElementsByTagName("nomina12:OtrosPagos"))
                    {
                        if (_XmlOtrosPagosElement.Name != "nomina12:OtrosPagos") continue;
                        // The list exists only when a nomina12:OtrosPagos element is present, so
                        // without it _Nomina.OtrosPagos is never set here.
                        List<CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity> _OtroPagoList = new List<CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity>();

                        foreach (XmlElement _XmlOtroPagoElement in _XmlOtrosPagosElement.GetElementsByTagName("nomina12:OtroPago"))
                        {
                            if (_XmlOtroPagoElement.Name != "nomina12:OtroPago") continue;

                            CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity _OtroPago = new CFDLib.Entities.Complementos.Nomina12.OtroPagoEntity();
                            foreach (XmlAttribute _XmlOtroPagoAttr in _XmlOtroPagoElement.Attributes)
                            {
                                switch (_XmlOtroPagoAttr.Name.ToLower())
                                {
                                    case "tipootropago":
                                        _OtroPago.TipoOtroPago = _XmlOtroPagoAttr.Value;
                                        break;
                                    case "clave":
                                        _OtroPago.Clave = _XmlOtroPagoAttr.Value;
                                        break;
                                    case "concepto":
                                        _OtroPago.Concepto = _XmlOtroPagoAttr.Value;
                                        break;
                                    case "importe":
                                        _OtroPago.Importe = Convert.ToDecimal(_XmlOtroPagoAttr.Value);
                                        break;
                                }
                            }

                            // SubsidioAlEmpleo and CompensacionSaldosAFavor are searched only
                            // beneath this OtroPago, so each attaches to the payment that contains
                            // it.
                            foreach (XmlElement _XmlSubsidioAlEmpleoElement in _XmlOtroPagoElement.GetElementsByTagName("nomina12:SubsidioAlEmpleo"))
                            {
                                if (_XmlSubsidioAlEmpleoElement.Name != "nomina12:SubsidioAlEmpleo") continue;

                                CFDLib.Entities.Complementos.Nomina12.SubsidioAlEmpleoEntity _SubsidioAlEmpleo = new CFDLib.Entities.Complementos.Nomina12.SubsidioAlEmpleoEntity();
                                foreach (XmlAttribute _XmlSubsidioAlEmpleoAttr in _XmlSubsidioAlEmpleoElement.Attributes)
                                {
                                    switch (_XmlSubsidioAlEmpleoAttr.Name.ToLower())
                                    {
                                        case "subsidiocausado":
                                            // SubsidioCausado is the only attribute read from this
                                            // element; any others fall through.
                                            _SubsidioAlEmpleo.SubsidioCausado = Convert.ToDecimal(_XmlSubsidioAlEmpleoAttr.Value);
                                            break;
                                    }
                                }

                                _OtroPago.SubsidioAlEmpleo = _SubsidioAlEmpleo;
                            }

                            foreach (XmlElement _XmlCompSaldosAFavorElement in _XmlOtroPagoElement.GetElementsByTagName("nomina12:CompensacionSaldosAFavor"))
                            {
                                if (_XmlCompSaldosAFavorElement.Name != "nomina12:CompensacionSaldosAFavor") continue;

                                CFDLib.Entities.Complementos.Nomina12.CompensacionSaldosAFavorEntity _CompensacionSaldosAFavor = new CFDLib.Entities.Complementos.Nomina12.CompensacionSaldosAFavorEntity();
                                foreach (XmlAttribute _XmlCompSaldosAFavorAttr in _XmlCompSaldosAFavorElement.Attributes)
                                {
                                    switch (_XmlCompSaldosAFavorAttr.Name.ToLower())
                                    {
                                        case "saldoafavor":
                                            _CompensacionSaldosAFavor.SaldoAFavor = Convert.ToDecimal(_XmlCompSaldosAFavorAttr.Value);
                                            break;
                                        // The label holds an "ñ" and the value goes through
                                        // ToInt32, so a four-digit year string becomes that
                                        // integer. RemanenteSalFav is parsed as a decimal.
                                        case "año":
                                            _CompensacionSaldosAFavor.Año = Convert.ToInt32(_XmlCompSaldosAFavorAttr.Value);
                                            break;
                                        case "remanentesalfav":
                                            _CompensacionSaldosAFavor.RemanenteSalFav = Convert.ToDecimal(_XmlCompSaldosAFavorAttr.Value);
                                            break;
                                    }
                                }

                                _OtroPago.CompensacionSaldosAFavor = _CompensacionSaldosAFavor;
                            }

                            // Added after its optional sub-elements are attached, so each payment
                            // carries them when they are present.
                            _OtroPagoList.Add(_OtroPago);
                        }

                        _Nomina.OtrosPagos = _OtroPagoList;
                    }

                    // Incapacidades follows the same container-then-items pattern as OtrosPagos.
                    // Without the container, Incapacidades is never assigned here.
                    foreach (XmlElement _XmlIncapacidadesElement in XmlChildNode.GetElementsByTagName("nomina12:Incapacidades"))
                    {
                        if (_XmlIncapacidadesElement.Name != "nomina12:Incapacidades") continue;
                        List<CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity> _IncapacidadList = new List<CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity>();

                        foreach (XmlElement _XmlIncapacidadElement in _XmlIncapacidadesElement.GetElementsByTagName("nomina12:Incapacidad"))
                        {
                            if (_XmlIncapacidadElement.Name != "nomina12:Incapacidad") continue;
                            CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity _Incapacidad = new CFDLib.Entities.Complementos.Nomina12.IncapacidadEntity();

                            foreach (XmlAttribute _XmlIncapacidadAttr in _XmlIncapacidadElement.Attributes)
                            {
                                switch (_XmlIncapacidadAttr.Name.ToLower())
                                {
                                    case "diasincapacidad":
                                        // DiasIncapacidad is an integer parse, so "3" gives 3.
                                        // ImporteMonetario is parsed as a decimal, and
                                        // TipoIncapacidad stays text.
                                        _Incapacidad.DiasIncapacidad = Convert.ToInt32(_XmlIncapacidadAttr.Value);
                                        break;
                                    case "tipoincapacidad":
                                        _Incapacidad.TipoIncapacidad = _XmlIncapacidadAttr.Value;
                                        break;
                                    case "importemonetario":
                                        _Incapacidad.ImporteMonetario = Convert.ToDecimal(_XmlIncapacidadAttr.Value);
                                        break;
                                }
                            }

                            _IncapacidadList.Add(_Incapacidad);
                        }

                        // The list is assigned after all its rows are read; a repeated
                        // Incapacidades container replaces the earlier list.
                        _Nomina.Incapacidades = _IncapacidadList;
                    }

                    // The entity is added after every section has been processed, so each element
                    // in the result is fully populated. The sections are searched independently,
                    // so their order in the XML does not affect the outcome.
                    _NominaList.Add(_Nomina);
                }

                // Reached only if every matching element converted without error. A single failure
                // anywhere means no list is returned at all, not even a partial one.
                return _NominaList;
            }
            catch (Exception oEx)
            {
                // Every failure is rewrapped, including FormatException from a bad attribute value
                // and NullReferenceException from a missing Complemento. The new base Exception's
                // message is the original message, a newline, then the original stack trace. The
                // original exception type is not kept and no InnerException is set, so callers can
                // only catch Exception.
                throw new Exception(oEx.Message + "\n" + oEx.StackTrace);
            }
        }

    }
}
