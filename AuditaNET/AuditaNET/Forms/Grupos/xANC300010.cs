/*
 * A dialog that creates a group. It inserts the trimmed name into the group-names book and takes
 * the returned id as the group id. It then inserts one row per entry of gMaestraList, linking that
 * entry's ID to the new group id. The caller must set CurrentSettings and gMaestraList before
 * Aceptar is pressed; CurrentSatellite, MesProceso and AnioProceso only shape the title.
 * Validation and insert failures are thrown and shown in a message box, and the dialog stays open.
 */
using System;
using VeldeTix.EntityObjects;
using System.Collections.Generic;
using System.Windows.Forms;
using LORVAVEX.MINETRA.CoreFoundation.Common.DataLayer;
using LORVAVEX.MINETRA.CoreFoundation.eBOOK.DataLayer;
using LORVAVEX.MINETRA.Satelites.Guardata.Core.DataLayer;
using LORVAVEX.MINETRA.WinForms;

namespace AuditaNET.Forms.Grupos
{
    /// <summary>Creates a named group (book of group names) holding the documents of gMaestraList (book of group receipts).</summary>
    public partial class xANC300010 : eBookGeneralRibbonForm
    {
        public xANC300010()
        {
            InitializeComponent();
        }
        public xANC110012.SatelliteType CurrentSatellite { get; set; }
        public xANC110012.GeneralSettings CurrentSettings { get; set; }
        public List<CLS_gMaestraInfo> gMaestraList { get; set; }
        public int MesProceso { get; set; }
        public int AnioProceso { get; set; }

        private void xANC300010_Load(object sender, EventArgs e)
        {
            this.FormNameBarStaticItem.Caption = this.Name;
            // Appends " SAT" only for the AuditaNET satellite, then month and year in parentheses;
            // with MesProceso 3 the title ends in "(3/" followed by AnioProceso.
            this.Text = string.Format("{0}{1} ({2}/{3})", this.Text, CurrentSatellite == xANC110012.SatelliteType.AuditaNET ? " SAT" : "", MesProceso, AnioProceso);
        }

        private void CancelSimpleButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void AceptSimpleButton_Click(object sender, EventArgs e)
        {
            // bEnableEvents stops a second click from re-entering while the inserts run; the
            // finally block restores it on every path.
            if (!bEnableEvents) return;
            bEnableEvents = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                string nombre = this.NombreTextEdit.Text.Trim();
                // Throwing sends the message through the catch below, so the dialog stays open
                // with focus on the name box.
                if (nombre.Length == 0) { this.NombreTextEdit.Focus(); throw new Exception("Debe establecer el nombre del Grupo."); }
                CLS_GruposNombresDAL nombresDAL = CurrentSettings.GruposNombresBAL.GruposNombresDAL;
                int idGrupo = Functions.InsertinBook(nombresDAL.BookName, new List<CLS_FieldValues> { new CLS_FieldValues(nombresDAL.FieldName.Nombre, nombre) }, null, nombresDAL.ConnectionString);
                // A returned id of zero or less is treated as the book not being installed, so no
                // member rows are written.
                if (idGrupo <= 0) throw new Exception("No se pudo crear el Grupo: el libro " + nombresDAL.BookName + " no está instalado.");
                CLS_GruposComprobantesDAL gruposDAL = CurrentSettings.GruposBAL.GruposDAL;
                // Null entries are skipped; each inserted row pairs the entry's ID with the new
                // group id, both as INT fields.
                foreach (CLS_gMaestraInfo tx in gMaestraList)
                    if (tx != null)
                        Functions.InsertinBook(gruposDAL.BookName, new List<CLS_FieldValues> {
                            new CLS_FieldValues(gruposDAL.FieldName.gMaestraID, tx.ID, ModEnums.FieldType.INT),
                            new CLS_FieldValues(gruposDAL.FieldName.idGrupo, idGrupo, ModEnums.FieldType.INT) }, null, gruposDAL.ConnectionString);
                MessageBox.Show("El Grupo ha sido creado correctamente.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // OK is set only after every insert has returned, so an exception anywhere leaves
                // the result unset.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception eox)
            {
                MessageBox.Show(eox.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                bEnableEvents = true;
                this.Cursor = Cursors.Default;
            }
        }
    }
}
