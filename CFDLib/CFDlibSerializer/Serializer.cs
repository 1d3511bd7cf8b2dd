namespace CFDlibSerializer.Serializer
{
    /// <summary>Reads a CFDI 4.0 file into its entities.</summary>
    public static class V40
    {
        public static Entities.Cfd40.Comprobante DeserializeFromFile(string fileName) { return Entities.Cfd40.Comprobante.LoadFromFile(fileName); }
    }
}
