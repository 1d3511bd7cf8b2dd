/*
 * Holds one company branch as plain settable properties with no logic: an integer key, a name and
 * RFC, the postal address split into street, exterior and interior number, colony, reference,
 * locality, municipality, state, country and postal code, and then a phone and the place of issue.
 * Every text field starts null until set.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>A branch of the company (book Aud_Sucursales).</summary>
    public class CLS_SucursalInfo
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string RFC { get; set; }
        public string Calle { get; set; }
        public string NoExterior { get; set; }
        public string NoInterior { get; set; }
        public string Colonia { get; set; }
        public string Referencia { get; set; }
        public string Localidad { get; set; }
        public string Municipio { get; set; }
        public string Estado { get; set; }
        public string Pais { get; set; }
        public string CodigoPostal { get; set; }
        public string Telefono { get; set; }
        public string LugarExpedicion { get; set; }
    }
}
