namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>Column names of the book gCFDIRelacionadoSAT: the Guardata names with the SAT suffix.</summary>
    public class CLS_gCFDIRelacionadoFieldsName : Guardata.Core.EntityObjects.CLS_gCFDIRelacionadoInfo.FieldNames
    {
        public override string Id { get { return "NUM_DOC"; } }
        public override string IdgMaestra { get { return "IdgMaestraSAT"; } }
        public override string UUID { get { return "UUIDSAT"; } }
        public override string TipoRelacion { get { return "TipoRelacionSAT"; } }
        public override string UUIDRelacionado { get { return "CfdiRelacionadoUUIDSAT"; } }
    }
}

namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    /// <summary>A CFDI related to a SAT CFDI (book gCFDIRelacionadoSAT).</summary>
    public class CLS_gCFDIRelacionado_SATInfo : Guardata.Core.EntityObjects.CLS_gCFDIRelacionadoInfo { }
}
