/*
 * Loads the ImportacionBrinoTix table of the configuration file in the current folder into a grid,
 * and on Guardar writes the grid's rows back over the same file. A missing or empty file starts an
 * empty table.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BraviLin.BusinessLayer;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using NASA.CONSOFT.WinForms;

namespace BrinoTix.Forms
{
    /// <summary>
    /// Multi-company settings: the ImportacionBrinoTix rows of the configuration file that
    /// CLS_Comprobantes_BAL reads, in the current folder, edited in a grid and saved back.
    /// </summary>
    public class xFUC100010 : eBookGeneralRibbonForm
    {
        private System.ComponentModel.IContainer components;
        private BarButtonItem SaveBarButtonItem;
        private RibbonPage ribbonPage1;
        private RibbonPageGroup ribbonPageGroup1;
        private DataGridView EmpresasDataGridView;
        private readonly DataSet Empresas = new DataSet();
        /// <summary>
        /// Fixed when the form is built, so a later change of current folder does not move the
        /// file.
        /// </summary>
        private readonly string ConfigFile = Path.Combine(Environment.CurrentDirectory, CLS_Comprobantes_BAL.FileConfigTeltanor);

        public xFUC100010()
        {
            InitializeComponent();
            // The business layer leaves an empty file behind when there was none.
            if (File.Exists(ConfigFile) && new FileInfo(ConfigFile).Length > 0)
                Empresas.ReadXml(ConfigFile);
            // Columns already in the file keep their order; the four named ones are appended only
            // where missing.
            DataTable table = Empresas.Tables["ImportacionBrinoTix"] ?? Empresas.Tables.Add("ImportacionBrinoTix");
            foreach (string column in new[] { "RFC", "ProjectId", "RutaFolder", "RutaFacturas" })
                if (!table.Columns.Contains(column))
                    table.Columns.Add(column);
            EmpresasDataGridView.DataSource = table;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void SaveBarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Commits the cell being edited so its value is in Cells below.
            EmpresasDataGridView.EndEdit();
            // What the grid shows, the row being added too; a row without data would stop the options that read the file.
            DataSet saved = Empresas.Clone();
            foreach (DataGridViewRow row in EmpresasDataGridView.Rows)
            {
                // Cells come in column index order, which Rows.Add maps to the table's columns by
                // position.
                object[] values = row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value).ToArray();
                // DBNull and other non-string values count as empty, since as string gives null; a
                // row of only blanks and nulls is skipped.
                if (!row.IsNewRow && values.Any(value => !string.IsNullOrWhiteSpace(value as string)))
                    saved.Tables["ImportacionBrinoTix"].Rows.Add(values);
            }
            saved.WriteXml(ConfigFile);
            SetProgramMessage("Configuración guardada");
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ribbonPage1 = new RibbonPage();
            this.ribbonPageGroup1 = new RibbonPageGroup();
            this.SaveBarButtonItem = new BarButtonItem();
            this.EmpresasDataGridView = new DataGridView();
            this.RibbonControl.Items.Add(this.SaveBarButtonItem);
            this.RibbonControl.Pages.Add(this.ribbonPage1);
            this.RibbonControl.Size = new System.Drawing.Size(800, 60);
            this.ribbonPage1.Groups.Add(this.ribbonPageGroup1);
            this.ribbonPage1.Text = "Configuración";
            this.ribbonPageGroup1.ItemLinks.Add(this.SaveBarButtonItem);
            this.ribbonPageGroup1.Text = "Empresas";
            this.SaveBarButtonItem.Caption = "Guardar";
            this.SaveBarButtonItem.ItemClick += SaveBarButtonItem_ItemClick;
            this.EmpresasDataGridView.Dock = DockStyle.Fill;
            this.ClientPanel.Controls.Add(this.EmpresasDataGridView);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 400);
            this.Name = "xFUC100010";
            this.Text = "Configuración multiempresa";
        }
    }
}
