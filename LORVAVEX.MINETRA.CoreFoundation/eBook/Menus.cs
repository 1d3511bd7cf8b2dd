/*
 * Defines the records behind book subsets, menu options and ribbon elements, and thin classes that
 * keep each record type in its own table through CLS_Store. CLS_SubSet uses EBOOK_SUBSETS,
 * CLS_MENU uses EBOOK_MENU and CLS_RibbonConfiguration uses EBOOK_RIBBON; the ribbon class also
 * reads menu options through CLS_MENU's store. Saving a record with Id 0 inserts it and writes the
 * new Id back onto it, while a positive Id updates the existing row. CLS_Image turns a picture
 * into bytes for the Image column, and CLS_Book_Document loads the detail rows of one document
 * number of a book.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using LORVAVEX.MINETRA.CoreFoundation.eBook.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects;
using LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.EntityObjects.InternalBooks
{
    /// <summary>A grid view (subset) over a book.</summary>
    public class CLS_SubsetInfo
    {
        /// <summary>
        /// Stored as an INT column, so Book is saved as 0 and Query as 1, following C# default enum
        /// numbering.
        /// </summary>
        public enum eSubSetSourceType { Book, Query }
        /// <summary>
        /// Key of the row; 0 until the first Save, which writes the identity value back here.
        /// </summary>
        public int Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public eSubSetSourceType SourceType { get; set; }
        public int SourceId { get; set; }
        public bool AllowNew { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowDelete { get; set; }
        public bool MultiSelect { get; set; }
        public bool DisplayEmailButton { get; set; }
        public bool DisplayExcelButton { get; set; }
        public bool DisplayPreviewButton { get; set; }
    }

    /// <summary>An option of the program menu.</summary>
    public class CLS_MenuInfo
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string OptionName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// CreateMenuItem always sets "MENU" here; the CreateMenuOption overloads store whatever
        /// type the caller passes.
        /// </summary>
        public string OptionType { get; set; }
        public string Executable { get; set; }
        public string Command { get; set; }
        public int SubsetId { get; set; }
        /// <summary>
        /// Kept in a VARBINARY(MAX) column; a null image is stored as NULL.
        /// </summary>
        public byte[] Image { get; set; }
        public string ProgramCode { get; set; }
    }

    /// <summary>An element of the ribbon: ItemType 0 page, 1 group, 2 button of a menu option.</summary>
    public class CLS_RibbonConfigurationInfo
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
        public int ParentId { get; set; }
        public int Order { get; set; }
        public int ItemType { get; set; }
        public int MenuOptionId { get; set; }
        public string ProgramCode { get; set; }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer.InternalBooks
{
    public class CLS_SubSet
    {
        /// <summary>
        /// Each access builds a new store, and its constructor checks the table and creates it when
        /// missing, so the table exists before the first query runs.
        /// </summary>
        private CLS_Store<CLS_SubsetInfo> Store { get { return new CLS_Store<CLS_SubsetInfo>("EBOOK_SUBSETS", null); } }
        /// <summary>The subset with that code, or null.</summary>
        public CLS_SubsetInfo GetSubSetConfiguration(string Code) { return Store.FindBy(new CLS_SubsetInfo { Code = Code }).FirstOrDefault(); }
        /// <summary>
        /// Inserts when Info.Id is 0, otherwise updates that row; returns the Id either way.
        /// </summary>
        public int Save(CLS_SubsetInfo Info) { return Store.Save(Info); }
    }

    /// <summary>Program menu options (EBOOK_MENU).</summary>
    public class CLS_MENU
    {
        /// <summary>
        /// Internal and static so CLS_RibbonConfiguration can read the menu table without an
        /// instance of this class.
        /// </summary>
        internal static CLS_Store<CLS_MenuInfo> Store { get { return new CLS_Store<CLS_MenuInfo>("EBOOK_MENU", null); } }
        /// <summary>The options equal to the filter's set values, or null when there is none.</summary>
        public List<CLS_MenuInfo> FindBy(CLS_MenuInfo Filter)
        {
            List<CLS_MenuInfo> l = Store.FindBy(Filter);
            // An empty result becomes null, so callers must test for null rather than for a count
            // of zero.
            return l.Count == 0 ? null : l;
        }
        public int CreateMenuItem(int ParentId, string OptionName, string Description, string ProgramCode)
        {
            // The new record has Id 0, so Save inserts it; Executable, Command and Image are
            // stored as NULL and SubsetId as 0.
            return Store.Save(new CLS_MenuInfo { ParentId = ParentId, OptionName = OptionName, Description = Description, OptionType = "MENU", ProgramCode = ProgramCode });
        }
        public int CreateMenuOption(int ParentId, string OptionName, string Description, string OptionType, string Executable, string Command, byte[] Image, string Help, string ProgramCode, string Key)
        {
            // Option that runs an executable or command; SubsetId is left 0.
            return Store.Save(new CLS_MenuInfo { ParentId = ParentId, OptionName = OptionName, Description = Description, OptionType = OptionType, Executable = Executable, Command = Command, Image = Image, ProgramCode = ProgramCode });
        }
        public int CreateMenuOption(int ParentId, string OptionName, string Description, string OptionType, int SubsetId, byte[] Image, string Help, string ProgramCode, string Key)
        {
            // Option that opens a subset; Executable and Command are left null and stored as NULL.
            return Store.Save(new CLS_MenuInfo { ParentId = ParentId, OptionName = OptionName, Description = Description, OptionType = OptionType, SubsetId = SubsetId, Image = Image, ProgramCode = ProgramCode });
        }
    }

    /// <summary>The ribbon of the programs (EBOOK_RIBBON).</summary>
    public class CLS_RibbonConfiguration
    {
        private CLS_Store<CLS_RibbonConfigurationInfo> Store { get { return new CLS_Store<CLS_RibbonConfigurationInfo>("EBOOK_RIBBON", null); } }
        /// <summary>Id, Description, ProgramCode, ParentId of every element.</summary>
        public DataTable GetSimpleTable() { return Store.Table("Id, Descripcion AS Description, ProgramCode, ParentId"); }
        /// <summary>Id, Rutina, Opcion (name) of every menu option.</summary>
        public DataTable GetOptionMenu() { return CLS_MENU.Store.Table("Id, OptionName AS Rutina, OptionName AS Opcion"); }
        /// <summary>
        /// Resetting Id to 0 makes Save insert a new row even when the caller passes an element
        /// that already has an Id; the new Id is returned and also set on Info.
        /// </summary>
        public int InsertParent(CLS_RibbonConfigurationInfo Info) { Info.Id = 0; return Store.Save(Info); }
        /// <summary>
        /// Same insert as InsertParent; parent and child differ only in the ParentId and ItemType
        /// the caller sets.
        /// </summary>
        public int InsertChild(CLS_RibbonConfigurationInfo Info) { Info.Id = 0; return Store.Save(Info); }
    }

    public static class CLS_Image
    {
        public static byte[] ConvertImageToByteArray(Image Picture, ImageFormat Format)
        {
            // No picture gives null, which the store writes as NULL.
            if (Picture == null) return null;
            // The picture is encoded into memory in the given format, and the buffer's bytes are
            // returned.
            using (MemoryStream ms = new MemoryStream()) { Picture.Save(ms, Format); return ms.ToArray(); }
        }
    }
}

namespace LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer
{
    /// <summary>One document (NUM_DOC) of a book: its detail rows in dtDet.</summary>
    public class CLS_Book_Document
    {
        private readonly CLS_BookInfo m_Book;
        /// <summary>
        /// Null until SetNumDocto is called; each call replaces it with a new table.
        /// </summary>
        public DataTable dtDet { get; private set; }
        public CLS_Book_Document(CLS_BookInfo Book) { m_Book = Book; }
        public void SetNumDocto(int NumDocto)
        {
            // The filter is built by concatenation; for example, NumDocto 15 gives "NUM_DOC = 15".
            dtDet = new CLS_BookDataset(m_Book.Name, "NUM_DOC = " + NumDocto).DetailTable;
        }
    }
}
