/*
 * Maps each field of the foreign trade complement to the column that stores it, through read-only
 * properties that each return one fixed string. In the complement, goods and description classes
 * every column is the property name with SAT appended, for example Incoterm gives IncotermSAT. The
 * classes hold no state, so any two instances give the same names. Their members are instance
 * properties, so a caller needs an instance rather than the class name to read a column.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Complementos.ComercioExterior
{
    // Column names of the foreign trade complement in the books ComercioExteriorSAT, ComercioExteriorMercanciaSAT and
    // MercanciaDescripcionEspecificaSAT; the parties and addresses share the first book, so their columns carry the party as prefix.
    public class CLS_ComercioExteriorSATFieldNames
    {
        public string CertificadoOrigen => "CertificadoOrigenSAT";
        public string ClaveDePedimento => "ClaveDePedimentoSAT";
        public string Incoterm => "IncotermSAT";
        public string MotivoTraslado => "MotivoTrasladoSAT";
        public string NumCertificadoOrigen => "NumCertificadoOrigenSAT";
        public string NumeroExportadorConfiable => "NumeroExportadorConfiableSAT";
        public string Observaciones => "ObservacionesSAT";
        /// <summary>
        /// The three operation columns differ only in their middle word, so take care to pick the
        /// right one when matching rows.
        /// </summary>
        public string OperacionBookId => "OperacionBookIdSAT";
        public string OperacionGenericId => "OperacionGenericIdSAT";
        /// <summary>
        /// The same string is returned by OperacionId in the goods and specific-description
        /// classes, so a change here should be made in all three to keep them equal.
        /// </summary>
        public string OperacionId => "OperacionIdSAT";
        public string Subdivision => "SubdivisionSAT";
        public string TipoCambioUSD => "TipoCambioUSDSAT";
        public string TipoOperacion => "TipoOperacionSAT";
        public string TotalUSD => "TotalUSDSAT";
        public string Version => "VersionSAT";
    }
    /// <summary>
    /// Column names of one goods line. Each is the property name with SAT appended, for example
    /// ValorDolares gives ValorDolaresSAT.
    /// </summary>
    public class CLS_MercanciaSATFieldNames
    {
        public string CantidadAduana => "CantidadAduanaSAT";
        public string FraccionArancelaria => "FraccionArancelariaSAT";
        public string NoIdentificacion => "NoIdentificacionSAT";
        public string OperacionId => "OperacionIdSAT";
        public string UnidadAduana => "UnidadAduanaSAT";
        public string ValorDolares => "ValorDolaresSAT";
        public string ValorUnitarioAduana => "ValorUnitarioAduanaSAT";
    }
    /// <summary>
    /// Column names of the specific description of a good; OperacionId is its only column shared
    /// with the other two books.
    /// </summary>
    public class CLS_DescripcionEspecificaSATFieldNames
    {
        public string Marca => "MarcaSAT";
        public string Modelo => "ModeloSAT";
        public string NumeroSerie => "NumeroSerieSAT";
        public string OperacionId => "OperacionIdSAT";
        public string SubModelo => "SubModeloSAT";
    }
    /// <summary>
    /// PropietarioNumRegIdTrib already carries the party in its property name, while
    /// ResidenciaFiscal gets the Propietario prefix only in the returned string.
    /// </summary>
    public class CLS_PropietarioSATFieldNames
    {
        public string PropietarioNumRegIdTrib => "PropietarioNumRegIdTribSAT";
        public string ResidenciaFiscal => "PropietarioResidenciaFiscalSAT";
    }
    /// <summary>
    /// Only the CURP column of the issuer is named here; its address columns are in the issuer
    /// address class below.
    /// </summary>
    public class CLS_EmisorSATFieldNames
    {
        public string Curp => "EmisorCurpSAT";
    }
    /// <summary>
    /// Curp here returns ReceptorCurpSAT and not the issuer's EmisorCurpSAT, so the same property
    /// name gives a different column depending on the class used.
    /// </summary>
    public class CLS_ReceptorSATFieldNames
    {
        public string Curp => "ReceptorCurpSAT";
        public string NumRegIdTrib => "ReceptorNumRegIdTribSAT";
    }
    public class CLS_DestinatarioSATFieldNames
    {
        public string Curp => "DestinatarioCurpSAT";
        public string Nombre => "DestinatarioNombreSAT";
        public string NumRegIdTrib => "DestinatarioNumRegIdTribSAT";
        public string Rfc => "DestinatarioRfcSAT";
    }
    /// <summary>
    /// The three address classes have the same ten property names and differ only in the party word
    /// of each string. Code can therefore read, for example, Calle from whichever party's class it
    /// needs and get DomicilioEmisorCalleSAT, DomicilioReceptorCalleSAT or
    /// DomicilioDestinatarioCalleSAT.
    /// </summary>
    public class CLS_DomicilioEmisorSATFieldNames
    {
        public string Calle => "DomicilioEmisorCalleSAT";
        public string CodigoPostal => "DomicilioEmisorCodigoPostalSAT";
        public string Colonia => "DomicilioEmisorColoniaSAT";
        public string Estado => "DomicilioEmisorEstadoSAT";
        public string Localidad => "DomicilioEmisorLocalidadSAT";
        public string Municipio => "DomicilioEmisorMunicipioSAT";
        public string NumeroExterior => "DomicilioEmisorNumeroExteriorSAT";
        public string NumeroInterior => "DomicilioEmisorNumeroInteriorSAT";
        public string Pais => "DomicilioEmisorPaisSAT";
        public string Referencia => "DomicilioEmisorReferenciaSAT";
    }
    public class CLS_DomicilioReceptorSATFieldNames
    {
        public string Calle => "DomicilioReceptorCalleSAT";
        public string CodigoPostal => "DomicilioReceptorCodigoPostalSAT";
        public string Colonia => "DomicilioReceptorColoniaSAT";
        public string Estado => "DomicilioReceptorEstadoSAT";
        public string Localidad => "DomicilioReceptorLocalidadSAT";
        public string Municipio => "DomicilioReceptorMunicipioSAT";
        public string NumeroExterior => "DomicilioReceptorNumeroExteriorSAT";
        public string NumeroInterior => "DomicilioReceptorNumeroInteriorSAT";
        public string Pais => "DomicilioReceptorPaisSAT";
        public string Referencia => "DomicilioReceptorReferenciaSAT";
    }
    /// <summary>
    /// Same members as the issuer and receiver address classes, with Destinatario as the party word
    /// in every string.
    /// </summary>
    public class CLS_DomicilioDestinatarioSATFieldNames
    {
        public string Calle => "DomicilioDestinatarioCalleSAT";
        public string CodigoPostal => "DomicilioDestinatarioCodigoPostalSAT";
        public string Colonia => "DomicilioDestinatarioColoniaSAT";
        public string Estado => "DomicilioDestinatarioEstadoSAT";
        public string Localidad => "DomicilioDestinatarioLocalidadSAT";
        public string Municipio => "DomicilioDestinatarioMunicipioSAT";
        public string NumeroExterior => "DomicilioDestinatarioNumeroExteriorSAT";
        public string NumeroInterior => "DomicilioDestinatarioNumeroInteriorSAT";
        public string Pais => "DomicilioDestinatarioPaisSAT";
        public string Referencia => "DomicilioDestinatarioReferenciaSAT";
    }
}
