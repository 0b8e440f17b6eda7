/*
 * Declares the ribbon MDI main menu form, whose designer setup only sets font scaling, an 800 by
 * 450 client size and its caption.
 */
using NASA.CONSOFT.WinForms;
using System.Windows.Forms;

namespace BrinoTix.Forms
{
    public class xFUM100010 : ConsoftMainMenuRibbonMDIForm
    {
        private System.ComponentModel.IContainer components;

        public xFUM100010()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Releases designer components before the base form's own cleanup.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Text = "xFUM100010";
        }
    }
}
