/*
 * Models the foreign-trade complement as a tree of plain classes: the root carries the operation
 * data and totals and owns an issuer, owner, receiver, recipient and a list of goods, each good
 * with its own list of specific descriptions. Every child object and list is created by an
 * initializer, so a fresh instance can be filled path by path, such as Receptor.Domicilio.Pais,
 * without null checks; assigning null to a child removes that guarantee.
 */
using System.Collections.Generic;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.EntityObjects.Complementos
{
    /// <summary>Complemento de comercio exterior (cce11:ComercioExterior).</summary>
    public class CLS_ComercioExterior
    {
        public int Id { get; set; }
        /// <summary>
        /// CertificadoOrigen and Subdivision are nullable, so an absent value stays null and is
        /// distinct from 0.
        /// </summary>
        public int? CertificadoOrigen { get; set; }
        public int? Subdivision { get; set; }
        public string Version { get; set; }
        public string MotivoTraslado { get; set; }
        public string TipoOperacion { get; set; }
        public string ClaveDePedimento { get; set; }
        public string NumCertificadoOrigen { get; set; }
        public string NumeroExportadorConfiable { get; set; }
        public string Incoterm { get; set; }
        public string Observaciones { get; set; }
        /// <summary>
        /// TipoCambioUSD and TotalUSD are plain decimals and read 0 when never set, the same as a
        /// real zero.
        /// </summary>
        public decimal TipoCambioUSD { get; set; }
        public decimal TotalUSD { get; set; }
        public CLS_Emisor Emisor { get; set; } = new CLS_Emisor();
        public CLS_Propietario Propietario { get; set; } = new CLS_Propietario();
        public CLS_Receptor Receptor { get; set; } = new CLS_Receptor();
        public CLS_Destinatario Destinatario { get; set; } = new CLS_Destinatario();
        public List<CLS_Mercancia> Mercancias { get; set; } = new List<CLS_Mercancia>();
    }

    /// <summary>cce11:Domicilio.</summary>
    public class CLS_Domicilio
    {
        /// <summary>
        /// Shared address shape; Emisor, Receptor and Destinatario each create their own instance,
        /// so changing one address leaves the others as they are.
        /// </summary>
        public string Calle { get; set; }
        public string NumeroExterior { get; set; }
        public string NumeroInterior { get; set; }
        public string Colonia { get; set; }
        public string Localidad { get; set; }
        public string Referencia { get; set; }
        public string Municipio { get; set; }
        public string Estado { get; set; }
        public string Pais { get; set; }
        public string CodigoPostal { get; set; }
    }

    /// <summary>cce11:Emisor.</summary>
    public class CLS_Emisor
    {
        public string Curp { get; set; }
        public CLS_Domicilio Domicilio { get; set; } = new CLS_Domicilio();
    }

    /// <summary>cce11:Receptor.</summary>
    public class CLS_Receptor
    {
        public string Curp { get; set; }
        public string NumRegIdTrib { get; set; }
        public CLS_Domicilio Domicilio { get; set; } = new CLS_Domicilio();
    }

    /// <summary>cce11:Destinatario.</summary>
    public class CLS_Destinatario
    {
        public string Curp { get; set; }
        public string Rfc { get; set; }
        public string NumRegIdTrib { get; set; }
        public string Nombre { get; set; }
        public CLS_Domicilio Domicilio { get; set; } = new CLS_Domicilio();
    }

    /// <summary>cce11:Propietario.</summary>
    public class CLS_Propietario
    {
        /// <summary>
        /// Unlike the other parties, the owner has no address and no Curp, only its registration
        /// number and fiscal residence.
        /// </summary>
        public string NumRegIdTrib { get; set; }
        public string ResidenciaFiscal { get; set; }
    }

    /// <summary>cce11:Mercancia.</summary>
    public class CLS_Mercancia
    {
        public string NoIdentificacion { get; set; }
        public string FraccionArancelaria { get; set; }
        public string UnidadAduana { get; set; }
        /// <summary>
        /// CantidadAduana, ValorUnitarioAduana and ValorDolares are stored independently; nothing
        /// here computes or checks one from the others.
        /// </summary>
        public decimal CantidadAduana { get; set; }
        public decimal ValorUnitarioAduana { get; set; }
        public decimal ValorDolares { get; set; }
        /// <summary>
        /// Starts empty, so a good without specific descriptions iterates as an empty list rather
        /// than null.
        /// </summary>
        public List<CLS_DescripcionEspecifica> DescripcionesEspecificas { get; set; } = new List<CLS_DescripcionEspecifica>();
    }

    /// <summary>cce11:DescripcionesEspecificas.</summary>
    public class CLS_DescripcionEspecifica
    {
        public string Marca { get; set; }
        public string Modelo { get; set; }
        public string SubModelo { get; set; }
        public string NumeroSerie { get; set; }
    }
}
