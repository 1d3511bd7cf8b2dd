// Column names of the SAT copies of the Guardata books: the Guardata name with the suffix SAT; the key is NUM_DOC.
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.Pagos
{
    /// <summary>
    /// Overrides the Guardata payment-complement field names so that code written against the base
    /// FieldNames type reaches the SAT copy's columns instead. Here only Id, IdgMaestra and Version
    /// are redirected, and any member without an override keeps the base class's name.
    /// </summary>
    public class CLS_ComplementosPagosSATFieldsName : Guardata.Core.EntityObjects.CLS_ComplementosPagosInfo.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        /// <summary>
        /// IdgMaestraSAT is also the name the voucher header class below gives its IdgMaestra, so
        /// both classes use one column name for it.
        /// </summary>
        public override string IdgMaestra { get { return "IdgMaestraSAT"; } }
        public override string Version { get { return "VersionSAT"; } }
    }
    /// <summary>
    /// Payment fields of the SAT copy. FechaPagoSAT and OperacionIdSAT also appear as literal text
    /// in the SQL of CLS_Paper_DAL.CorregirDocumentosRelacionados, so renaming one here does not
    /// change that query.
    /// </summary>
    public class CLS_PagoSATFieldsName : Guardata.Core.EntityObjects.CLS_Pago.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        /// <summary>
        /// OperacionId becomes OperacionIdSAT, the same name the related-document class gives its
        /// own OperacionId below.
        /// </summary>
        public override string OperacionId { get { return "OperacionIdSAT"; } }
        /// <summary>
        /// FechaPagoSAT is the date the duplicate cleanup filters on by YEAR and MONTH when a
        /// period is given.
        /// </summary>
        public override string FechaPago { get { return "FechaPagoSAT"; } }
        public override string FormaDePagoP { get { return "FormaDePagoPSAT"; } }
        public override string MonedaP { get { return "MonedaPSAT"; } }
        public override string TipoCambioP { get { return "TipoCambioPSAT"; } }
        public override string Monto { get { return "MontoSAT"; } }
        public override string NumOperacion { get { return "NumOperacionSAT"; } }
        public override string RfcEmisorCtaOrd { get { return "RfcEmisorCtaOrdSAT"; } }
        public override string NomBancoOrdExt { get { return "NomBancoOrdExtSAT"; } }
        public override string CtaOrdenante { get { return "CtaOrdenanteSAT"; } }
        public override string RfcEmisorCtaBen { get { return "RfcEmisorCtaBenSAT"; } }
        public override string CtaBeneficiario { get { return "CtaBeneficiarioSAT"; } }
        public override string TipoCadPago { get { return "TipoCadPagoSAT"; } }
        public override string CertPago { get { return "CertPagoSAT"; } }
        public override string CadPago { get { return "CadPagoSAT"; } }
        public override string SelloPago { get { return "SelloPagoSAT"; } }
        /// <summary>
        /// Each override returns a constant literal, so these names are fixed strings that can be
        /// placed straight into SQL text.
        /// </summary>
        public override string RFC { get { return "RFCSAT"; } }
    }
    /// <summary>
    /// Field names of the documents related to each SAT payment.
    /// </summary>
    public class CLS_DoctoRelacionadoSATFieldsName : Guardata.Core.EntityObjects.CLS_DoctoRelacionado.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        /// <summary>
        /// The cleanup joins this column to NUM_DOC of the payment table, so each related-document
        /// row points at its payment's key.
        /// </summary>
        public override string OperacionId { get { return "OperacionIdSAT"; } }
        public override string IdDocumento { get { return "IdDocumentoSAT"; } }
        public override string Serie { get { return "SerieSAT"; } }
        public override string Folio { get { return "FolioSAT"; } }
        public override string MonedaDR { get { return "MonedaDRSAT"; } }
        public override string TipoCambioDR { get { return "TipoCambioDRSAT"; } }
        public override string MetodoDePagoDR { get { return "MetodoDePagoDRSAT"; } }
        /// <summary>
        /// Together with OperacionIdSAT and IdDocumentoSAT, this installment number forms the match
        /// the cleanup uses to find repeated rows. There a null and an empty installment count as
        /// equal through ISNULL, and the row with the lowest NUM_DOC is kept.
        /// </summary>
        public override string NumParcialidad { get { return "NumParcialidadSAT"; } }
        public override string ImpSaldoAnt { get { return "ImpSaldoAntSAT"; } }
        public override string ImpPagado { get { return "ImpPagadoSAT"; } }
        public override string ImpSaldoInsoluto { get { return "ImpSaldoInsolutoSAT"; } }
    }
    /// <summary>
    /// Tax totals of the SAT copy; only the two totals and the key are renamed.
    /// </summary>
    public class CLS_ImpuestosSATFieldsName : Guardata.Core.EntityObjects.CLS_Impuestos.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string TotalImpuestosRetenidos { get { return "TotalImpuestosRetenidosSAT"; } }
        public override string TotalImpuestosTrasladados { get { return "TotalImpuestosTrasladadosSAT"; } }
    }
    /// <summary>
    /// Withheld taxes: Impuesto and Importe get the suffix as ImpuestoSAT and ImporteSAT.
    /// </summary>
    public class CLS_RetencionSATFieldsName : Guardata.Core.EntityObjects.CLS_Retencion.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string Impuesto { get { return "ImpuestoSAT"; } }
        public override string Importe { get { return "ImporteSAT"; } }
    }
    /// <summary>
    /// Transferred taxes use the same ImpuestoSAT and ImporteSAT names as the withheld ones, plus
    /// TipoFactorSAT and TasaOCuotaSAT.
    /// </summary>
    public class CLS_TrasladoSATFieldsName : Guardata.Core.EntityObjects.CLS_Traslado.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string Impuesto { get { return "ImpuestoSAT"; } }
        public override string TipoFactor { get { return "TipoFactorSAT"; } }
        public override string TasaOCuota { get { return "TasaOCuotaSAT"; } }
        public override string Importe { get { return "ImporteSAT"; } }
    }
}
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>
    /// Voucher group links, declared in the EntityObjects namespace rather than in
    /// Complementos.Pagos like the classes above; gMaestraID and idGrupo keep their casing and gain
    /// the suffix.
    /// </summary>
    public class CLS_GruposComprobantesSATFieldNames : Guardata.Core.EntityObjects.CLS_GruposComprobantesInfo.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string gMaestraID { get { return "gMaestraIDSAT"; } }
        public override string idGrupo { get { return "idGrupoSAT"; } }
    }
    /// <summary>
    /// Group names of the SAT copy: Nombre and Descripcion become NombreSAT and DescripcionSAT.
    /// </summary>
    public class CLS_GruposNombresSATFieldNames : Guardata.Core.EntityObjects.CLS_GruposNombresInfo.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string Nombre { get { return "NombreSAT"; } }
        public override string Descripcion { get { return "DescripcionSAT"; } }
    }
    /// <summary>
    /// Voucher header fields of the SAT copy, the largest set here: dates, amounts, stamp data,
    /// related CFDI, and issuer and receiver data each become the base name plus SAT.
    /// </summary>
    public class CLS_gComprobanteSATFieldNames : Guardata.Core.EntityObjects.CLS_gComprobanteInfo.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string IdgMaestra { get { return "IdgMaestraSAT"; } }
        public override string InvoiceDate { get { return "InvoiceDateSAT"; } }
        public override string FechaTimbrado { get { return "FechaTimbradoSAT"; } }
        /// <summary>
        /// Descuento, Iva, Subtotal and Total map one to one to their suffixed columns.
        /// </summary>
        public override string Descuento { get { return "DescuentoSAT"; } }
        public override string Iva { get { return "IvaSAT"; } }
        public override string Subtotal { get { return "SubtotalSAT"; } }
        public override string Total { get { return "TotalSAT"; } }
        public override string Serie { get { return "SerieSAT"; } }
        public override string Folio { get { return "FolioSAT"; } }
        public override string FormaDePago { get { return "FormaDePagoSAT"; } }
        public override string CondicionesDePago { get { return "CondicionesDePagoSAT"; } }
        public override string UUID { get { return "UUIDSAT"; } }
        public override string SelloCFD { get { return "SelloCFDSAT"; } }
        /// <summary>
        /// The suffix is added even when the base name already ends in SAT: SelloSAT gives
        /// SelloSATSAT, NoCertificadoSAT gives NoCertificadoSATSAT, and PeriodicidadSAT below gives
        /// PeriodicidadSATSAT.
        /// </summary>
        public override string SelloSAT { get { return "SelloSATSAT"; } }
        public override string NoCertificadoSAT { get { return "NoCertificadoSATSAT"; } }
        public override string CfdiRelacionadoTipoRelacion { get { return "CfdiRelacionadoTipoRelacionSAT"; } }
        public override string CfdiRelacionadoUUID { get { return "CfdiRelacionadoUUIDSAT"; } }
        public override string EmisorRFC { get { return "EmisorRFCSAT"; } }
        public override string EmisorRazonSocial { get { return "EmisorRazonSocialSAT"; } }
        /// <summary>
        /// Issuer address fields follow the same rule one by one, from EmisorCalleSAT to
        /// EmisorCodigoPostalSAT.
        /// </summary>
        public override string EmisorCalle { get { return "EmisorCalleSAT"; } }
        public override string EmisorNoExterior { get { return "EmisorNoExteriorSAT"; } }
        public override string EmisorColonia { get { return "EmisorColoniaSAT"; } }
        public override string EmisorMunicipio { get { return "EmisorMunicipioSAT"; } }
        public override string EmisorEstado { get { return "EmisorEstadoSAT"; } }
        public override string EmisorPais { get { return "EmisorPaisSAT"; } }
        public override string EmisorCodigoPostal { get { return "EmisorCodigoPostalSAT"; } }
        public override string EmisorFacAtrAdquerente { get { return "EmisorFacAtrAdquerenteSAT"; } }
        public override string ReceptorRFC { get { return "ReceptorRFCSAT"; } }
        public override string ReceptorRazonSocial { get { return "ReceptorRazonSocialSAT"; } }
        public override string ReceptorCalle { get { return "ReceptorCalleSAT"; } }
        public override string ReceptorNoExterior { get { return "ReceptorNoExteriorSAT"; } }
        public override string ReceptorColonia { get { return "ReceptorColoniaSAT"; } }
        public override string ReceptorMunicipio { get { return "ReceptorMunicipioSAT"; } }
        public override string ReceptorEstado { get { return "ReceptorEstadoSAT"; } }
        public override string ReceptorPais { get { return "ReceptorPaisSAT"; } }
        public override string ReceptorCodigoPostal { get { return "ReceptorCodigoPostalSAT"; } }
        public override string ReceptorResidenciafiscal { get { return "ReceptorResidenciafiscalSAT"; } }
        public override string ReceptorNumRegIdTrib { get { return "ReceptorNumRegIdTribSAT"; } }
        public override string ReceptorUsoCFDI { get { return "ReceptorUsoCFDISAT"; } }
        public override string DomicilioFiscalReceptor { get { return "DomicilioFiscalReceptorSAT"; } }
        public override string RegimenFiscalReceptor { get { return "RegimenFiscalReceptorSAT"; } }
        public override string Exportacion { get { return "ExportacionSAT"; } }
        public override string PeriodicidadSAT { get { return "PeriodicidadSATSAT"; } }
        public override string Meses { get { return "MesesSAT"; } }
    }
    /// <summary>
    /// Voucher line items of the SAT copy: quantity, description, amounts, identification, unit and
    /// product keys and tax object each take the suffix.
    /// </summary>
    public class CLS_gComprobanteDetalleSATFieldNames : Guardata.Core.EntityObjects.CLS_gComprobanteDetalleInfo.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string Cantidad { get { return "CantidadSAT"; } }
        public override string Descripcion { get { return "DescripcionSAT"; } }
        public override string Importe { get { return "ImporteSAT"; } }
        public override string NoIdentificacion { get { return "NoIdentificacionSAT"; } }
        public override string Unidad { get { return "UnidadSAT"; } }
        public override string ValorUnitario { get { return "ValorUnitarioSAT"; } }
        public override string ClaveProdServ { get { return "ClaveProdServSAT"; } }
        public override string ClaveUnidad { get { return "ClaveUnidadSAT"; } }
        public override string ObjetoImp { get { return "ObjetoImpSAT"; } }
    }
}
