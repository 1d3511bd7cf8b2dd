using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.BusinessLayer.Paper
{
    /// <summary>
    /// Log of the changes and exclusions made by hand to the SAP records of Paper (book
    /// Bitacora_UpdateAndExclude_Paper: Fecha, Accion, CfdiNumRegistroSAP, PaymentNumRegistroSAP, UUID, Usuario, Detalle).
    /// </summary>
    public class CLS_Bitacora_UpdateAndExclude_PaperBAL : CLS_PaperBook
    {
        public override string BookName => "Bitacora_UpdateAndExclude_Paper";
        protected override string Description => "Bitácora de modificaciones y exclusiones de registros SAP de Paper.";
        protected override string[] Fields => new[] { "Fecha:FECHA", "Accion:TEXTO:20", "CfdiNumRegistroSAP:TEXTO:50", "PaymentNumRegistroSAP:TEXTO:50",
            "UUID:TEXTO:50", "Usuario:TEXTO:50", "Detalle:TEXTO:8000" };

        /// <summary>Whether the tables the log reports read are installed: the log itself, the suppliers and their contacts.</summary>
        public bool GetSubsetBitacoraExclusiones() { return Exists(BookName); }
        public bool GetSubsetBitacoraModificaciones() { return Exists(BookName); }
        public bool GetSubsetProveedoresPaper() { return Exists(Catalogos.CLS_PProveedores_BAL.BookName); }
        public bool GetSubsetContactosPaper() { return Exists(new CLS_PDirectorio_BAL().BookName); }

        /// <summary>
        /// Query of the log for one action, filtered by the report's prompts: the dates only when
        /// @FXFECHAS is 'S', each number or UUID only when given.
        /// </summary>
        string Script(string accion)
        {
            return string.Format(@"SELECT Fecha, Accion, CfdiNumRegistroSAP, PaymentNumRegistroSAP, UUID, Usuario, Detalle FROM [{0}]
WHERE NUM_DOC > 0 AND Accion = '{1}'
  AND (ISNULL(@FXFECHAS, 'N') <> 'S' OR CAST(Fecha AS DATE) BETWEEN CAST(@FHAINI AS DATE) AND CAST(@FHAFIN AS DATE))
  AND (ISNULL(@CFDINUM, '') = '' OR CfdiNumRegistroSAP = @CFDINUM)
  AND (ISNULL(@PAYMENTNUM, '') = '' OR PaymentNumRegistroSAP = @PAYMENTNUM)
  AND (ISNULL(@UUID, '') = '' OR UUID = @UUID)
ORDER BY Fecha DESC", new CLS_MAESTRA().GetHeaderTableName(BookName), accion);
        }

        public string ScriptsBitacoraModificaciones() { return Script("MODIFICACION"); }
        public string ScriptsBitacoraExclusiones() { return Script("EXCLUSION"); }
    }
}
