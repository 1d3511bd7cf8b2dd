/*
 * Generates T-SQL script text that replaces stored complement and addenda data for an invoice: a
 * foreign-trade complement with its goods and their specific descriptions, an order-number
 * addenda, a meal-voucher complement with detail rows, and a fuel account statement. Each builder
 * follows the same pattern: delete rows already stored for the same key, read the active folio for
 * a named block from dbconf_bloq, insert using that folio as NUM_DOC, then increment the folio.
 * Values are spliced into the text as quoted literals after SqlText doubles their single quotes.
 * Nothing is executed here; the caller runs the returned string. The foreign-trade script uses
 * @IdMaestra without declaring it, so the batch it is run in must declare and set that variable.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using static LORVAVEX.PROCNASA.GLOBAL;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.ComercioExterior;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.DataLayer
{
    public partial class CLS_gMaestraSAT_DAL : LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer.CLS_gMaestraDAL
    {
        /// <summary>
        /// Turns any value into text for a quoted SQL literal by doubling each single quote, so
        /// O'Brien becomes O''Brien and the surrounding quotes stay balanced. A null value returns
        /// null, and string.Concat and + treat null as empty, so a null property ends up as '' in
        /// the script rather than SQL NULL.
        /// </summary>
        private static string SqlText(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        public string BuildComplementoComercioExterior(List<CLS_ComercioExteriorSATInfo> ComplementoComercioExteriorList, string ComercioExteriorTableName, string ComercioExtMercanciaTableName, string MercanciaDescEspecificaTableName)
        {
            StringBuilder SQLInsert = new StringBuilder();
            // Goods statements are collected here and appended after all header statements, so
            // they run after @IdComercioExt has been set by the header's folio read.
            StringBuilder SQLInsertMercancias = new StringBuilder();

            try
            {

                // An empty list returns before any statement is built, so the caller gets empty
                // text and no deletes run for @IdMaestra.
                if (ComplementoComercioExteriorList.Count <= 0)
                    return string.Empty;

                foreach (CLS_ComercioExteriorSATInfo ComplementoComercioExteriorInfo in ComplementoComercioExteriorList)
                {
                    // These FieldNames objects only supply column names. The column list built
                    // from them must stay in the same order as the value list built below, because
                    // INSERT matches columns and values by position.
                    CLS_ComercioExteriorSATFieldNames ComplementoComercioExteriorFieldNames = new CLS_ComercioExteriorSATFieldNames();
                    CLS_MercanciaSATFieldNames ComplementoComercioExteriorMercanciaFieldNames = new CLS_MercanciaSATFieldNames();
                    CLS_DescripcionEspecificaSATFieldNames DescripcionEspecificaFieldNames = new CLS_DescripcionEspecificaSATFieldNames();
                    CLS_PropietarioSATFieldNames PropietarioFieldNames = new CLS_PropietarioSATFieldNames();
                    CLS_EmisorSATFieldNames EmisorFieldNames = new CLS_EmisorSATFieldNames();
                    CLS_DomicilioEmisorSATFieldNames DomicilioEmisorFieldNames = new CLS_DomicilioEmisorSATFieldNames();
                    CLS_ReceptorSATFieldNames ReceptorFieldNames = new CLS_ReceptorSATFieldNames();
                    CLS_DomicilioReceptorSATFieldNames DomicilioReceptorFieldNames = new CLS_DomicilioReceptorSATFieldNames();
                    CLS_DestinatarioSATFieldNames DestinatarioFieldNames = new CLS_DestinatarioSATFieldNames();
                    CLS_DomicilioDestinatarioSATFieldNames DomicilioDestinatarioFieldNames = new CLS_DomicilioDestinatarioSATFieldNames();
                    #region ComercioExterior
                    // These variables hold the block key and the folio read from dbconf_bloq. The
                    // folio becomes NUM_DOC of the new header, and the goods later reference it as
                    // their parent id.
                    SQLInsert.AppendLine("declare @BookId_ComercioExt numeric(9,0)");
                    SQLInsert.AppendLine("declare @IdComercioExt numeric(9,0)");

                    // Deletes run from the deepest child upward. Descriptions are found through
                    // goods, and goods are found through the header row for @IdMaestra. Removing
                    // the header first would leave these subqueries with nothing to match.
                    SQLInsert.AppendLine("delete " + MercanciaDescEspecificaTableName + " where " + DescripcionEspecificaFieldNames.OperacionId + " in (Select DEM.NUM_DOC from " + ComercioExteriorTableName + " as [M] left outer join " + ComercioExtMercanciaTableName + " as [DEM] on M.NUM_DOC = DEM.OperacionIdSAT Where M.OperacionIdSAT = @IdMaestra);");
                    SQLInsert.AppendLine("delete " + ComercioExtMercanciaTableName + " where " + ComplementoComercioExteriorMercanciaFieldNames.OperacionId + " = (Select NUM_DOC from " + ComercioExteriorTableName + " Where " + ComplementoComercioExteriorMercanciaFieldNames.OperacionId + " = @IdMaestra);");
                    SQLInsert.AppendLine("delete " + ComercioExteriorTableName + " where " + ComplementoComercioExteriorFieldNames.OperacionId + " = @IdMaestra;");

                    // Reads the active ComercioExteriorSAT block. For example, if FOL_ACT is 41,
                    // the header is inserted with NUM_DOC 41, and the update after the insert
                    // moves the counter to 42 for the next caller.
                    SQLInsert.AppendLine("select @BookId_ComercioExt = cve_bloq, @IdComercioExt = FOL_ACT from dbconf_bloq where des_bloq = 'ComercioExteriorSAT' and estatus = 'A';");

                    // The five fixed columns are block key, folio, creation time, user initials
                    // and a header counter written as 1.
                    SQLInsert.AppendLine("Insert into " + ComercioExteriorTableName + "(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,");

                    SQLInsert.AppendLine(string.Concat(ComplementoComercioExteriorFieldNames.Version, ",", ComplementoComercioExteriorFieldNames.MotivoTraslado, ",",
                                                            ComplementoComercioExteriorFieldNames.TipoOperacion, ",", ComplementoComercioExteriorFieldNames.ClaveDePedimento, ",", ComplementoComercioExteriorFieldNames.CertificadoOrigen, ",", ComplementoComercioExteriorFieldNames.NumCertificadoOrigen, ","));

                    SQLInsert.AppendLine(string.Concat(ComplementoComercioExteriorFieldNames.NumeroExportadorConfiable, ",", ComplementoComercioExteriorFieldNames.Incoterm, ",",
                                                        ComplementoComercioExteriorFieldNames.Subdivision, ",", ComplementoComercioExteriorFieldNames.Observaciones, ",", ComplementoComercioExteriorFieldNames.TipoCambioUSD, ",", ComplementoComercioExteriorFieldNames.TotalUSD, ","));

                    SQLInsert.AppendLine(string.Concat(PropietarioFieldNames.PropietarioNumRegIdTrib, ",", PropietarioFieldNames.ResidenciaFiscal, ","));

                    SQLInsert.AppendLine(string.Concat(DestinatarioFieldNames.NumRegIdTrib, ",", DestinatarioFieldNames.Rfc, ",",
                                            DestinatarioFieldNames.Curp, ",", DestinatarioFieldNames.Nombre, ","));

                    SQLInsert.AppendLine(string.Concat(DomicilioDestinatarioFieldNames.Calle, ",", DomicilioDestinatarioFieldNames.NumeroExterior, ",",
                                                       DomicilioDestinatarioFieldNames.NumeroInterior, ",", DomicilioDestinatarioFieldNames.Colonia, ",", DomicilioDestinatarioFieldNames.Localidad, ","));
                    SQLInsert.AppendLine(string.Concat(DomicilioDestinatarioFieldNames.Referencia, ",", DomicilioDestinatarioFieldNames.Municipio, ",", DomicilioDestinatarioFieldNames.Estado, ",",
                                                       DomicilioDestinatarioFieldNames.Pais, ",", DomicilioDestinatarioFieldNames.CodigoPostal, ","));

                    SQLInsert.AppendLine(string.Concat(EmisorFieldNames.Curp, ","));
                    SQLInsert.AppendLine(string.Concat(DomicilioEmisorFieldNames.Calle, ",", DomicilioEmisorFieldNames.NumeroExterior, ",",
                                                DomicilioEmisorFieldNames.NumeroInterior, ",", DomicilioEmisorFieldNames.Colonia, ",", DomicilioEmisorFieldNames.Localidad, ","));
                    SQLInsert.AppendLine(string.Concat(DomicilioEmisorFieldNames.Referencia, ",", DomicilioEmisorFieldNames.Municipio, ",", DomicilioEmisorFieldNames.Estado, ",",
                                                      DomicilioEmisorFieldNames.Pais, ",", DomicilioEmisorFieldNames.CodigoPostal, ","));

                    SQLInsert.AppendLine(string.Concat(ReceptorFieldNames.NumRegIdTrib, ","));
                    SQLInsert.AppendLine(string.Concat(DomicilioReceptorFieldNames.Calle, ",", DomicilioReceptorFieldNames.NumeroExterior, ",",
                                                       DomicilioReceptorFieldNames.NumeroInterior, ",", DomicilioReceptorFieldNames.Colonia, ",", DomicilioReceptorFieldNames.Localidad, ","));
                    SQLInsert.AppendLine(string.Concat(DomicilioReceptorFieldNames.Referencia, ",", DomicilioReceptorFieldNames.Municipio, ",", DomicilioReceptorFieldNames.Estado, ",",
                                                       DomicilioReceptorFieldNames.Pais, ",", DomicilioReceptorFieldNames.CodigoPostal, ","));

                    // The last three columns link the header to the main record: OperacionId gets
                    // @IdMaestra and the other two are written as 0.
                    SQLInsert.AppendLine(string.Concat(ComplementoComercioExteriorFieldNames.OperacionId, ",",
                                                       ComplementoComercioExteriorFieldNames.OperacionBookId, ",",
                                                       ComplementoComercioExteriorFieldNames.OperacionGenericId, ") "));
                    // Valores de maestra ---------------
                    SQLInsert.AppendLine(string.Concat(" values(@BookId_ComercioExt, @IdComercioExt,getdate(),'", SqlText(gUsuario.Iniciales), "',1,"));
                    // Nullable numeric properties such as CertificadoOrigen are written unquoted
                    // and replaced by 0 when null. Text properties are wrapped in quotes.
                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Version), "','", SqlText(ComplementoComercioExteriorList[0].MotivoTraslado), "','",
                                                    SqlText(ComplementoComercioExteriorList[0].TipoOperacion), "','", SqlText(ComplementoComercioExteriorList[0].ClaveDePedimento), "',", ComplementoComercioExteriorList[0].CertificadoOrigen != null ? ComplementoComercioExteriorList[0].CertificadoOrigen : 0, ",'", SqlText(ComplementoComercioExteriorList[0].NumCertificadoOrigen), "',"));

                    // Subdivision, TipoCambioUSD and TotalUSD follow the same rule: they are
                    // written unquoted, and 0 is used when they are null.
                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].NumeroExportadorConfiable), "','", SqlText(ComplementoComercioExteriorList[0].Incoterm), "',", ComplementoComercioExteriorList[0].Subdivision != null ? ComplementoComercioExteriorList[0].Subdivision : 0, ",'", SqlText(ComplementoComercioExteriorList[0].Observaciones), "',", ComplementoComercioExteriorList[0].TipoCambioUSD != null ? ComplementoComercioExteriorList[0].TipoCambioUSD : 0, ",", ComplementoComercioExteriorList[0].TotalUSD != null ? ComplementoComercioExteriorList[0].TotalUSD : 0, ","));

                    // Propietario, Destinatario, Emisor, Receptor and their Domicilio objects are
                    // dereferenced directly, so a null in any of them throws
                    // NullReferenceException, which the catch rethrows.
                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Propietario.NumRegIdTrib), "','", SqlText(ComplementoComercioExteriorList[0].Propietario.ResidenciaFiscal), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Destinatario.NumRegIdTrib), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Rfc), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Curp), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Nombre), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.Calle), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.NumeroExterior), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.NumeroInterior), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.Colonia), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.Localidad), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.Referencia), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.Municipio), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.Estado), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.Pais), "','", SqlText(ComplementoComercioExteriorList[0].Destinatario.Domicilio.CodigoPostal), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Emisor.Curp), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.Calle), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.NumeroExterior), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.NumeroInterior), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.Colonia), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.Localidad), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.Referencia), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.Municipio), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.Estado), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.Pais), "','", SqlText(ComplementoComercioExteriorList[0].Emisor.Domicilio.CodigoPostal), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Receptor.NumRegIdTrib), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.Calle), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.NumeroExterior), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.NumeroInterior), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.Colonia), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.Localidad), "',"));

                    SQLInsert.Append(string.Concat("'", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.Referencia), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.Municipio), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.Estado), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.Pais), "','", SqlText(ComplementoComercioExteriorList[0].Receptor.Domicilio.CodigoPostal), "',"));

                    SQLInsert.Append(string.Concat("@IdMaestra", ",", 0, ",", 0, ")"));
                    // The header folio is advanced only after the insert, so the insert used the
                    // value read before the increment.
                    SQLInsert.AppendLine("Update dbConf_Bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_ComercioExt");


                    #endregion
                    //Mercancias --------------------------------------------------------------
                    #region ComercioExteriorMercancia
                    //Debido a que las mercancias son 1 o mas, no puedo hacer la insersion en el mismo StringBuilder
                    if (ComplementoComercioExteriorList[0].Mercancias.Count > 0)
                    {
                        // All four variables are declared once, ahead of the goods loop, and are
                        // reassigned for each good and each description.
                        SQLInsertMercancias.AppendLine("declare @BookId_ComercioExtMercancia numeric(9,0)");
                        SQLInsertMercancias.AppendLine("declare @IdComercioExtMercancia numeric(9,0)");
                        SQLInsertMercancias.AppendLine("declare @BookId_MercanciaDescEspecifica numeric(9,0)");
                        SQLInsertMercancias.AppendLine("declare @IdMercanciaDescEspecifica numeric(9,0)");

                        foreach (CLS_MercanciaSATInfo Mercancia in ComplementoComercioExteriorList[0].Mercancias)
                        {
                            // Each good rereads FOL_ACT, which the previous good's update has
                            // already advanced. Consecutive goods therefore get consecutive
                            // NUM_DOC values, for example 7, 8 and 9.
                            SQLInsertMercancias.AppendLine("select @BookId_ComercioExtMercancia = cve_bloq, @IdComercioExtMercancia = FOL_ACT from dbconf_bloq where des_bloq = 'ComercioExteriorMercanciaSAT' and estatus = 'A';");

                            SQLInsertMercancias.AppendLine("Insert into " + ComercioExtMercanciaTableName + "(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,");

                            SQLInsertMercancias.AppendLine(string.Concat(ComplementoComercioExteriorMercanciaFieldNames.NoIdentificacion, ",", ComplementoComercioExteriorMercanciaFieldNames.FraccionArancelaria, ",",
                                                                         ComplementoComercioExteriorMercanciaFieldNames.UnidadAduana, ","));

                            SQLInsertMercancias.Append(string.Concat(ComplementoComercioExteriorMercanciaFieldNames.CantidadAduana, ",", ComplementoComercioExteriorMercanciaFieldNames.ValorUnitarioAduana, ",",
                                                                ComplementoComercioExteriorMercanciaFieldNames.ValorDolares, ",", ComplementoComercioExteriorMercanciaFieldNames.OperacionId, ")"));
                            //Valores
                            SQLInsertMercancias.AppendLine(string.Concat(" values(@BookId_ComercioExtMercancia, @IdComercioExtMercancia,getdate(),'", SqlText(gUsuario.Iniciales), "',1,"));

                            // Identification, tariff fraction and customs unit are quoted text.
                            // The numeric values on the next line are not.
                            SQLInsertMercancias.Append(string.Concat("'", SqlText(Mercancia.NoIdentificacion), "','", SqlText(Mercancia.FraccionArancelaria), "','", SqlText(Mercancia.UnidadAduana), "',"));

                            // Quantities and values are concatenated unquoted as they are. The
                            // parent link is @IdComercioExt, the NUM_DOC the header received.
                            SQLInsertMercancias.Append(string.Concat(Mercancia.CantidadAduana, ",", Mercancia.ValorUnitarioAduana, ",", Mercancia.ValorDolares, ",", "@IdComercioExt", ")"));

                            SQLInsertMercancias.AppendLine("Update dbConf_Bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_ComercioExtMercancia");

                            // Descriptions are emitted right after their good, so
                            // @IdComercioExtMercancia still holds that good's NUM_DOC. The update
                            // just before changes the table row, not the variable.
                            if (Mercancia.DescripcionesEspecificas.Count > 0)
                            {
                                foreach (LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.ComercioExterior.CLS_DescipcionEspecificaSATInfo DescripcionEspecifica in Mercancia.DescripcionesEspecificas)
                                {
                                    // Each description takes its own folio from the
                                    // MercanciaDescripcionEspecificaSAT block, using the same
                                    // read, insert and increment sequence.
                                    SQLInsertMercancias.AppendLine("select @BookId_MercanciaDescEspecifica = cve_bloq, @IdMercanciaDescEspecifica = FOL_ACT from dbconf_bloq where des_bloq = 'MercanciaDescripcionEspecificaSAT' and estatus = 'A';");

                                    SQLInsertMercancias.Append(string.Concat("Insert into ", MercanciaDescEspecificaTableName, "(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,"));

                                    SQLInsertMercancias.AppendLine(string.Concat(DescripcionEspecificaFieldNames.Marca, ",", DescripcionEspecificaFieldNames.Modelo, ",", DescripcionEspecificaFieldNames.SubModelo, ",", DescripcionEspecificaFieldNames.NumeroSerie, ",", DescripcionEspecificaFieldNames.OperacionId,") "));

                                    SQLInsertMercancias.Append(string.Concat(" values(@BookId_MercanciaDescEspecifica, @IdMercanciaDescEspecifica,getdate(),'", SqlText(gUsuario.Iniciales), "',1,"));
                                    // The description's OperacionId is set to
                                    // @IdComercioExtMercancia, which ties it to the good inserted
                                    // just before it.
                                    SQLInsertMercancias.AppendLine("'" + SqlText(DescripcionEspecifica.Marca) + "','" + SqlText(DescripcionEspecifica.Modelo) + "','" + SqlText(DescripcionEspecifica.SubModelo) + "','" + SqlText(DescripcionEspecifica.NumeroSerie) + "'," + "@IdComercioExtMercancia" + ")");

                                    SQLInsertMercancias.AppendLine("Update dbConf_Bloq set fol_act = fol_act + 1 where cve_bloq = @BookId_MercanciaDescEspecifica");
                                }


                            }
                        }
                    }
                    else
                        throw new Exception("El complemento no tiene mercancias!");
                    #endregion
                }
                
                // The goods text is attached once, after the loop, so every goods statement
                // follows the header statements. A complement whose first element has no goods
                // throws instead, and the catch rethrows it, so the caller receives an exception
                // rather than a script.
                SQLInsert.AppendLine(string.Format("{0}", SQLInsertMercancias.ToString()));
            }
            catch (Exception)
            {
                // throw; preserves the original stack trace for the caller.
                throw;
            }

            return SQLInsert.ToString();
        }

        /// <summary>
        /// Builds a script that replaces the order-number addenda row, keyed by both UUID and order
        /// number, and takes NUM_DOC from the AddendaNumOrdenSAT block. Instead of propagating an
        /// exception, it returns a one-line SQL comment describing the failure.
        /// </summary>
        public string BuildAddendanumOrden(CLS_AddendaNumOrden_Info AddendanumOrden,string TableAddendanumOrden)
        {
            StringBuilder SQLInsert = new StringBuilder();
            try
            {
                SQLInsert.AppendLine("declare @BookId_numOrden numeric(9,0)");
                SQLInsert.AppendLine("declare @IdnumOrden numeric(9,0)");

                // Deleting by the same UUID and order-number pair first means that running the
                // script twice leaves one row, not two.
                SQLInsert.AppendLine("delete " + TableAddendanumOrden + " where UUIDSAT = '" + SqlText(AddendanumOrden.UUID) + "' and numOrdenSAT = '" + SqlText(AddendanumOrden.numOrden) + "';");
                SQLInsert.AppendLine("Select @BookId_numOrden = cve_bloq, @IdnumOrden = FOL_ACT from dbConf_Bloq where Des_Bloq = 'AddendaNumOrdenSAT' and Estatus = 'A';");

                SQLInsert.AppendLine("Insert into " + TableAddendanumOrden + "(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC, numOrdenSAT, UUIDSAT)");

                // User initials come from gUsuario, which is reached through the static using of
                // GLOBAL. Like every other value, they pass through SqlText.
                SQLInsert.AppendLine("Values(@BookId_numOrden, @IdnumOrden, getdate(), '"+ SqlText(gUsuario.Iniciales)+ "', 1, '"+ SqlText(AddendanumOrden.numOrden)+ "', '"+ SqlText(AddendanumOrden.UUID)+"');");
                SQLInsert.AppendLine("Update dbConf_Bloq set FOL_ACT = (FOL_ACT + 1) where cve_bloq = @BookId_numOrden;");
            }
            catch (Exception ex)
            {
                // Clear drops any statements appended before the failure, so a half-built script
                // is not returned.
                SQLInsert.Clear();
                // Picks the message in this order: a null addenda object, then a blank table name,
                // otherwise the exception's message. The leading -- makes the returned text a SQL
                // comment.
                SQLInsert.AppendLine("--" + (AddendanumOrden == null ? "No encontre las propiedades del campo NumOrden" : string.IsNullOrWhiteSpace(TableAddendanumOrden) ? "No encontre el nombre del book deonde guardar el campo NumOrden." : "Error: " + ex.Message));
            }
            return SQLInsert.ToString();
        }

        /// <summary>
        /// Builds a script that replaces a meal-voucher complement and its detail rows by UUID. The
        /// header and every detail row use the same block key and NUM_DOC, and the
        /// ValesDeDespensaSAT folio is advanced once at the end, after all details.
        /// </summary>
        public string BuildComplementoValesDeDespensa(CLS_ValesDeDespensa_Info ValesDeDespensa,string TableValesDeDespensa, string TableValesDeDespensaDET)
        {
            StringBuilder SQLInsert = new StringBuilder();
            try
            {
                SQLInsert.AppendLine("declare @BookId_VDD numeric(9,0)");
                SQLInsert.AppendLine("declare @IdValesDeDespensa numeric(9,0)");
                SQLInsert.AppendLine("declare @NUM_DOCDET numeric(9,0)");

                // Captures the NUM_DOC of the header already stored for this UUID before that
                // header is deleted, because the old detail rows are found by that number.
                SQLInsert.AppendLine("Select @NUM_DOCDET = NUM_DOC from " + TableValesDeDespensa + " Where UUIDSAT = '" + SqlText(ValesDeDespensa.UUID) + "' And NUM_DOC > 0;");

                SQLInsert.AppendLine("delete " + TableValesDeDespensa + " where UUIDSAT = '" + SqlText(ValesDeDespensa.UUID) + "' And NUM_DOC > 0;");
                SQLInsert.AppendLine("Select @BookId_VDD = cve_bloq, @IdValesDeDespensa = FOL_ACT from dbConf_Bloq where Des_Bloq = 'ValesDeDespensaSAT' and Estatus = 'A';");

                SQLInsert.AppendLine("Insert into " + TableValesDeDespensa + "(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC, versionSAT, tipoOperacionSAT, registroPatronalSAT, numeroDeCuentaSAT, totalSAT, UUIDSAT)");
                // Every value, including total, is written as a quoted string literal. Conversion
                // to each column's type is left to the database.
                SQLInsert.AppendLine(string.Format("Values(@BookId_VDD, @IdValesDeDespensa, getdate(), '{0}', 1, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}');", SqlText(gUsuario.Iniciales), SqlText(ValesDeDespensa.version), SqlText(ValesDeDespensa.tipoOperacion), SqlText(ValesDeDespensa.registroPatronal), SqlText(ValesDeDespensa.numeroDeCuenta), SqlText(ValesDeDespensa.total), SqlText(ValesDeDespensa.UUID)));


                // Old details are deleted after the new header insert but before the new details
                // are inserted, using the captured old NUM_DOC, so only the previous set is
                // targeted.
                SQLInsert.AppendLine("delete " + TableValesDeDespensaDET + " where NUM_DOC = @NUM_DOCDET;");
                // An empty Detalles list produces a header with no detail rows. CONT_DET is
                // written as 1 for every detail.
                foreach (CLS_ValesDeDespensaDET_Info valesDespensa in ValesDeDespensa.Detalles)
                {
                    SQLInsert.AppendLine("Insert into " + TableValesDeDespensaDET + "(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_DET, identificadorSAT, fechaSAT, rfcSAT, curpSAT, nombreSAT, numSeguridadSocialSAT, importeSAT)");
                    // fecha goes through Convert.ToDateTime and is written as year-month-day with
                    // a 24-hour hour that is not zero-padded. A value that cannot be converted
                    // throws, and the catch rethrows it.
                    SQLInsert.AppendLine(string.Format("Values(@BookId_VDD, @IdValesDeDespensa, getdate(), '{0}', 1, '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}');", SqlText(gUsuario.Iniciales), SqlText(valesDespensa.identificador), Convert.ToDateTime(valesDespensa.fecha).ToString("yyyy-MM-dd H:mm:ss"), SqlText(valesDespensa.rfc), SqlText(valesDespensa.curp), SqlText(valesDespensa.nombre), SqlText(valesDespensa.numSeguridadSocial), SqlText(valesDespensa.importe)));
                }
                SQLInsert.AppendLine("Update dbConf_Bloq set FOL_ACT = (FOL_ACT + 1) where cve_bloq = @BookId_VDD;");
            }
            catch (Exception)
            {
                throw;
            }

            return SQLInsert.ToString();
        }

        /// <summary>
        /// Builds a script that replaces the fuel account statement row stored for a UUID, with
        /// NUM_DOC taken from the EstadoDeCuentaCombustibleSAT block. Only the header table is
        /// written, and SubTotal and Total go in as quoted text through SqlText.
        /// </summary>
        public string BuildEstadoDeCuentaCombustible(CLS_EstadoDeCuentaCombustibleInfo EstadoDeCuentaCombustible, string TableEstadoDeCuentaCombustible)
        {
            StringBuilder SQLInsert = new StringBuilder();
            try
            {
                SQLInsert.AppendLine("declare @BookId_VDD numeric(9,0)");
                SQLInsert.AppendLine("declare @IdEstadoDeCuentaCombustible numeric(9,0)");
                SQLInsert.AppendLine("declare @NUM_DOCDET numeric(9,0)");

                SQLInsert.AppendLine("Select @NUM_DOCDET = NUM_DOC from " + TableEstadoDeCuentaCombustible + " Where UUID = '" + SqlText(EstadoDeCuentaCombustible.UUID) + "' And NUM_DOC > 0;");

                // The NUM_DOC > 0 condition limits the delete to rows whose NUM_DOC is positive,
                // matching the lookup on the line above.
                SQLInsert.AppendLine("delete " + TableEstadoDeCuentaCombustible + " where UUID = '" + SqlText(EstadoDeCuentaCombustible.UUID) + "' And NUM_DOC > 0;");
                SQLInsert.AppendLine("Select @BookId_VDD = cve_bloq, @IdEstadoDeCuentaCombustible = FOL_ACT from dbConf_Bloq where Des_Bloq = 'EstadoDeCuentaCombustibleSAT' and Estatus = 'A';");

                SQLInsert.AppendLine("Insert into " + TableEstadoDeCuentaCombustible + "(CVE_BLOQ,  NUM_DOC, FHA_ALTA, USUARIO, CONT_ENC,  TipoOperacion, NumeroDeCuenta, SubTotal,Total, UUID)");
                SQLInsert.AppendLine(string.Format("Values(@BookId_VDD, @IdEstadoDeCuentaCombustible, getdate(), '{0}', 1, '{1}', '{2}','{3}', '{4}', '{5}');", SqlText(gUsuario.Iniciales), SqlText(EstadoDeCuentaCombustible.TipoOperacion), SqlText(EstadoDeCuentaCombustible.NumeroDeCuenta), SqlText(EstadoDeCuentaCombustible.SubTotal), SqlText(EstadoDeCuentaCombustible.Total), SqlText(EstadoDeCuentaCombustible.UUID)));

                // As in the other builders, the folio advances only after the insert has used the
                // value read at the start.
                SQLInsert.AppendLine("Update dbConf_Bloq set FOL_ACT = (FOL_ACT + 1) where cve_bloq = @BookId_VDD;");
            }
            catch (Exception)
            {

            }

            return SQLInsert.ToString();
        }
    }
}
