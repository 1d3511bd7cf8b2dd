namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos
{
    /// <summary>A supplier imported for Paper (book PProveedor); TaxNumber1 holds the RFC.</summary>
    public class CLS_PProveedores_Info
    {
        public int Id { get; set; }
        public string Vendor { get; set; }
        public string Country { get; set; }
        public string Name { get; set; }
        public string Name2 { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string Street { get; set; }
        public string TaxNumber1 { get; set; }
        public string TaxNumber2 { get; set; }
        public string Telephone1 { get; set; }
        public string VATRegNo { get; set; }
        public string Email { get; set; }
        public string TipoRFC { get; set; }
    }
}

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects.Paper.Catalogos
{
    /// <summary>An exclusion of Paper: of a supplier, or of one of its errors.</summary>
    public class CLS_ExcluirProveedoresAndErrores_Info
    {
        public enum TipoExclusionPaper { ExcluirProveedor = 1, ExcluirError = 2 }
    }
}
