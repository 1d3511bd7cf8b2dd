/*
 * Shows a book's document headers in a grid and lets the user save edited rows or delete the
 * focused one. On Load, BookId is looked up in dbCONF_BLOQ joined with dbMAESTRA to get the book
 * name and its header and detail table names. The header rows then come from CLS_BookDataset,
 * filtered to DocumentNumber when OnlyOneDocument is set. Load and both ribbon buttons go through
 * Run, so BookId, DocumentNumber and OnlyOneDocument must be set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBook.BusinessLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;

namespace LORVAVEX.MINETRA.WinForms.eBook
{
    /// <summary>
    /// The documents (header rows) of a book: edits and saves them, or deletes the focused one.
    /// OnlyOneDocument limits the screen to DocumentNumber.
    /// </summary>
    public class xEBC110014 : eBookGeneralRibbonForm
    {
        public int BookId { get; set; }
        public int DocumentNumber { get; set; }
        public bool OnlyOneDocument { get; set; }
        public BarButtonItem SaveDocumentBarButtonItem = new BarButtonItem { Caption = "Guardar" };
        public BarButtonItem DeleteDocumentBarButtonItem = new BarButtonItem { Caption = "Eliminar" };
        readonly GridControl m_Grid = new GridControl { Dock = DockStyle.Fill };
        readonly GridView m_View;
        /// <summary>
        /// Set by LoadDocuments; Save and Delete read them.
        /// </summary>
        string m_BookName, m_HeaderTable, m_DetailTable;
        DataTable m_Documents;

        public xEBC110014()
        {
            Name = "xEBC110014"; Text = "Documentos"; Width = 800; Height = 500;
            var group = new RibbonPageGroup { Text = "Documento" };
            group.ItemLinks.Add(SaveDocumentBarButtonItem);
            group.ItemLinks.Add(DeleteDocumentBarButtonItem);
            var page = new RibbonPage { Text = "Documentos" };
            page.Groups.Add(group);
            RibbonControl.Items.AddRange(new BarItem[] { SaveDocumentBarButtonItem, DeleteDocumentBarButtonItem });
            RibbonControl.Pages.Add(page);
            m_View = new GridView(m_Grid);
            ClientPanel.Controls.Add(m_Grid);
            SaveDocumentBarButtonItem.ItemClick += (s, e) => Run(Save);
            DeleteDocumentBarButtonItem.ItemClick += (s, e) => Run(Delete);
            Load += (s, e) => Run(LoadDocuments);
        }

        void Run(Action action)
        {
            // The inherited bEnableEvents flag drops, not queues, an action that starts while
            // another runs. The finally block sets the flag again even when the action throws, and
            // the error is shown as a message.
            if (!bEnableEvents) return;
            bEnableEvents = false;
            try { action(); }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk); }
            finally { bEnableEvents = true; }
        }

        void LoadDocuments()
        {
            FormNameBarStaticItem.Caption = Name;
            DataTable book = Query("SELECT B.DES_BLOQ AS Name, M.TAB_ENC AS HeaderTable, M.TAB_DET AS DetailTable FROM dbCONF_BLOQ B " +
                "LEFT JOIN dbMAESTRA M ON M.CVE_BLOQ = B.CVE_BLOQ WHERE B.CVE_BLOQ = @Id", "@Id", BookId);
            if (book.Rows.Count == 0) throw new Exception(string.Format("No existe el libro {0}.", BookId));
            m_BookName = book.Rows[0]["Name"].ToString();
            m_HeaderTable = book.Rows[0]["HeaderTable"].ToString();
            m_DetailTable = book.Rows[0]["DetailTable"].ToString();
            // Appends the book name to the caption, e.g. "Documentos - Ventas".
            Text = string.Format("{0} - {1}", Text, m_BookName);
            m_Documents = new CLS_BookDataset(m_BookName, OnlyOneDocument ? "NUM_DOC = " + DocumentNumber : "").HeaderTable;
            m_Grid.DataSource = m_Documents;
        }

        /// <summary>Writes every changed document back to its book.</summary>
        void Save()
        {
            // Only rows in the Modified state are written, one UpdateinBook call per row.
            foreach (DataRow row in m_Documents.Rows.Cast<DataRow>().Where(r => r.RowState == DataRowState.Modified))
            {
                // Every column except NUM_DOC and auto-increment columns is sent as a field value;
                // NUM_DOC picks the document to update.
                var fields = m_Documents.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "NUM_DOC" && !c.AutoIncrement)
                    .Select(c => new CLS_FieldValues(c.ColumnName, row[c])).ToList();
                Functions.UpdateinBook(m_BookName, fields, null, Convert.ToInt32(row["NUM_DOC"]), LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString);
            }
            // Resets every row to Unchanged so the next Save skips them. An exception in the loop
            // skips this, so the rows stay marked Modified.
            m_Documents.AcceptChanges();
            SetProgramMessage("Documentos guardados.");
        }

        void Delete()
        {
            var row = (m_View.GetFocusedRow() as DataRowView)?.Row;
            if (row == null) return;
            if (MessageBox.Show("¿Desea eliminar el documento seleccionado?", "Pregunta", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            int numDoc = Convert.ToInt32(row["NUM_DOC"]);
            // Detail rows go first; this step is skipped when the book has no detail table.
            if (!string.IsNullOrEmpty(m_DetailTable)) Query($"DELETE FROM [{m_DetailTable}] WHERE NUM_DOC = @NUM_DOC", "@NUM_DOC", numDoc);
            Query($"DELETE FROM [{m_HeaderTable}] WHERE NUM_DOC = @NUM_DOC", "@NUM_DOC", numDoc);
            m_Documents.Rows.Remove(row);
            // Accepting right after Remove keeps the row from staying in the table as Deleted.
            m_Documents.AcceptChanges();
            m_Grid.RefreshDataSource();
        }

        /// <summary>
        /// Runs one parameterized command through a SqlDataAdapter. For the DELETE statements, Fill
        /// still executes the command and just returns an empty table.
        /// </summary>
        static DataTable Query(string Sql, string Parameter, object Value)
        {
            var table = new DataTable();
            using (var da = new SqlDataAdapter(Sql, LORVAVEX.PROCNASA.GLOBAL.CONFIG.SystemConnectionString))
            {
                da.SelectCommand.Parameters.AddWithValue(Parameter, Value);
                da.Fill(table);
            }
            return table;
        }
    }
}
