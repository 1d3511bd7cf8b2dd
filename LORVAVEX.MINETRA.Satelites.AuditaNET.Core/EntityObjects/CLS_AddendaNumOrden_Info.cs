/*
 * Carries an order number and UUID per document; FieldNames maps Id to NUM_DOC, numOrden to
 * numOrdenSAT and UUID to UUIDSAT.
 */
namespace LORVAVEX.MINETRA.Satelites.AuditaNET.Core.EntityObjects
{
    public class CLS_AddendaNumOrden_Info
    {
        public int Id { get; set; }
        public string numOrden { get; set; }
        public string UUID { get; set; }

        #region FIELDS
        public class FieldNames
        {
            public const string Id = "NUM_DOC";
            public const string numOrden = "numOrdenSAT";
            public const string UUID = "UUIDSAT";
        }
        #endregion
    }

}
