using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

namespace LORVAVEX.MINETRA.Satelites.Guardata.Core.BusinessLayer
{
    /// <summary>A catalogue book (Nombre, Descripcion) offered as a help list to report questions.</summary>
    public abstract class CLS_CatalogoAyuda
    {
        protected abstract string BookName { get; }
        protected abstract string HelpName { get; }

        /// <summary>Id of the book's help, created when missing; 0 when the book is not installed.</summary>
        public int GetOrCreateHelp()
        {
            CLS_MAESTRA maestra = new CLS_MAESTRA();
            string table = maestra.GetHeaderTableName(BookName);
            if (string.IsNullOrEmpty(table)) return 0;
            CLS_HELP help = new CLS_HELP();
            CLS_TabEstInfo info = help.FindBy(new CLS_TabEstInfo { Description = HelpName }).FirstOrDefault();
            if (info != null) return info.Id;
            info = new CLS_TabEstInfo { Description = HelpName, Field1 = "Nombre", Field2 = "Descripcion", Header1 = "Nombre", Header2 = "Descripcion",
                Code = string.Format("AF4-{0}", maestra.GetBookIdbyTableName(table)), TableName = table };
            return help.Insert(info);
        }
    }

    /// <summary>Origins of the receipts (book gOrigen: Clientes, Proveedores, Recibos de Nómina).</summary>
    public class CLS_gOrigen : CLS_CatalogoAyuda
    {
        protected override string BookName { get { return "gOrigen"; } }
        protected override string HelpName { get { return "AYUDA-OrigenComprobante"; } }
    }

    /// <summary>Receipt types (book gTipoComprobante).</summary>
    public class CLS_gTipoComprobante : CLS_CatalogoAyuda
    {
        protected override string BookName { get { return "gTipoComprobante"; } }
        protected override string HelpName { get { return "AYUDA-TipoComprobante"; } }
    }
}
