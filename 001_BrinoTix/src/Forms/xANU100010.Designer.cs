namespace BrinoTix.Forms {
    partial class xANU100010 {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private DevExpress.XtraBars.BarButtonItem ProcessBarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private System.Windows.Forms.Label FechaInicialLabel;
        private System.Windows.Forms.DateTimePicker FechaInicialDateTimePicker;
        private System.Windows.Forms.Label FechaFinalLabel;
        private System.Windows.Forms.DateTimePicker FechaFinalDateTimePicker;

        #endregion
        private void InitializeComponent() {
            ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            ProcessBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            FechaInicialLabel = new System.Windows.Forms.Label();
            FechaInicialDateTimePicker = new System.Windows.Forms.DateTimePicker();
            FechaFinalLabel = new System.Windows.Forms.Label();
            FechaFinalDateTimePicker = new System.Windows.Forms.DateTimePicker();
            ((System.ComponentModel.ISupportInitialize)RibbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ClientPanel).BeginInit();
            ClientPanel.SuspendLayout();
            SuspendLayout();
            // 
            // RibbonControl
            // 
            RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] { ProcessBarButtonItem });
            RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] { ribbonPage1 });
            RibbonControl.Size = new System.Drawing.Size(600, 60);
            // 
            // ribbonPage1
            // 
            ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] { ribbonPageGroup1 });
            ribbonPage1.Name = "ribbonPage1";
            ribbonPage1.Text = "Operaciones";
            // 
            // ribbonPageGroup1
            // 
            ribbonPageGroup1.ItemLinks.Add(ProcessBarButtonItem);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.Text = "Faltantes";
            // 
            // ProcessBarButtonItem
            // 
            ProcessBarButtonItem.Caption = "Procesar";
            ProcessBarButtonItem.Id = 10;
            ProcessBarButtonItem.Name = "ProcessBarButtonItem";
            ProcessBarButtonItem.ItemClick += ProcessBarButtonItem_ItemClick;
            // 
            // ClientPanel
            // 
            ClientPanel.Controls.AddRange(new System.Windows.Forms.Control[] { FechaInicialLabel, FechaInicialDateTimePicker, FechaFinalLabel, FechaFinalDateTimePicker });
            // 
            // FechaInicialLabel
            // 
            FechaInicialLabel.Location = new System.Drawing.Point(12, 15);
            FechaInicialLabel.Size = new System.Drawing.Size(90, 20);
            FechaInicialLabel.Text = "Fecha inicial";
            // 
            // FechaInicialDateTimePicker
            // 
            FechaInicialDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            FechaInicialDateTimePicker.Location = new System.Drawing.Point(110, 12);
            FechaInicialDateTimePicker.Name = "FechaInicialDateTimePicker";
            FechaInicialDateTimePicker.Size = new System.Drawing.Size(130, 20);
            // 
            // FechaFinalLabel
            // 
            FechaFinalLabel.Location = new System.Drawing.Point(12, 45);
            FechaFinalLabel.Size = new System.Drawing.Size(90, 20);
            FechaFinalLabel.Text = "Fecha final";
            // 
            // FechaFinalDateTimePicker
            // 
            FechaFinalDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            FechaFinalDateTimePicker.Location = new System.Drawing.Point(110, 42);
            FechaFinalDateTimePicker.Name = "FechaFinalDateTimePicker";
            FechaFinalDateTimePicker.Size = new System.Drawing.Size(130, 20);
            // 
            // xANU100010
            // 
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(600, 200);
            Name = "xANU100010";
            Text = "Comprobantes faltantes en el ERP";
            Load += xANU100010_Load;
            ((System.ComponentModel.ISupportInitialize)RibbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)ClientPanel).EndInit();
            ClientPanel.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
