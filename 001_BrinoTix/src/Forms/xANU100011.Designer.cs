namespace BrinoTix.Forms {
    partial class xANU100011 {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private DevExpress.XtraBars.BarButtonItem StartbarButtonItem;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private DevExpress.XtraDataLayout.DataLayoutControl dataLayoutControl1;
        private DevExpress.XtraGrid.GridControl XmlCanceledgridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView xmlCanceledGridView;
        private DevExpress.XtraGrid.Columns.GridColumn UuidGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn estatusComGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn UuidFacGridColumn;
        private DevExpress.XtraGrid.Columns.GridColumn estatusFacGridColumn;
        private DevExpress.XtraLayout.LayoutControlGroup Root;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup2;
        private DevExpress.XtraGrid.Columns.GridColumn RFCgridColumn;

        #endregion
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(xANU100011));
            ribbonPage1 = new DevExpress.XtraBars.Ribbon.RibbonPage();
            ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            StartbarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            ribbonPageGroup2 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            dataLayoutControl1 = new DevExpress.XtraDataLayout.DataLayoutControl();
            XmlCanceledgridControl = new DevExpress.XtraGrid.GridControl();
            xmlCanceledGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            UuidGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            estatusComGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            UuidFacGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            estatusFacGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            RFCgridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            Root = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)RibbonControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ClientPanel).BeginInit();
            ClientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)GeneralSmallImageCollection).BeginInit();
            ((System.ComponentModel.ISupportInitialize)RepositoryItemProgressBar1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).BeginInit();
            dataLayoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)XmlCanceledgridControl).BeginInit();
            ((System.ComponentModel.ISupportInitialize)xmlCanceledGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
            SuspendLayout();
            // 
            // RibbonControl
            // 
            RibbonControl.ApplicationButtonImageOptions.Image = (System.Drawing.Image)resources.GetObject("RibbonControl.ApplicationButtonImageOptions.Image");
            RibbonControl.ExpandCollapseItem.Id = 0;
            RibbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] { StartbarButtonItem, barButtonItem1 });
            RibbonControl.MaxItemId = 12;
            RibbonControl.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] { ribbonPage1 });
            RibbonControl.SearchEditItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            RibbonControl.SearchEditItem.EditWidth = 150;
            RibbonControl.SearchEditItem.Id = -5000;
            RibbonControl.SearchEditItem.ImageOptions.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
            RibbonControl.Size = new System.Drawing.Size(800, 130);
            RibbonControl.Toolbar.ShowCustomizeItem = false;
            // 
            // ClientPanel
            // 
            ClientPanel.Controls.Add(dataLayoutControl1);
            ClientPanel.Location = new System.Drawing.Point(0, 130);
            ClientPanel.Size = new System.Drawing.Size(800, 289);
            // 
            // GeneralSmallImageCollection
            // 
            GeneralSmallImageCollection.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)resources.GetObject("GeneralSmallImageCollection.ImageStream");
            GeneralSmallImageCollection.Images.SetKeyName(0, "exit_24_hot.png");
            GeneralSmallImageCollection.Images.SetKeyName(1, "user_32.png");
            GeneralSmallImageCollection.Images.SetKeyName(2, "win_32_hot.png");
            GeneralSmallImageCollection.Images.SetKeyName(3, "Help.png");
            GeneralSmallImageCollection.Images.SetKeyName(4, "1412975925_Revert.png");
            // 
            // ribbonPage1
            // 
            ribbonPage1.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] { ribbonPageGroup1, ribbonPageGroup2 });
            ribbonPage1.Name = "ribbonPage1";
            ribbonPage1.Text = "Operaciones";
            // 
            // ribbonPageGroup1
            // 
            ribbonPageGroup1.ItemLinks.Add(StartbarButtonItem);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.Text = "Monitor";
            // 
            // StartbarButtonItem
            // 
            StartbarButtonItem.Caption = "Verificar";
            StartbarButtonItem.Id = 10;
            StartbarButtonItem.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("StartbarButtonItem.ImageOptions.SvgImage");
            StartbarButtonItem.Name = "StartbarButtonItem";
            StartbarButtonItem.ItemClick += StartbarButtonItem_ItemClick;
            // 
            // ribbonPageGroup2
            // 
            ribbonPageGroup2.ItemLinks.Add(barButtonItem1);
            ribbonPageGroup2.Name = "ribbonPageGroup2";
            ribbonPageGroup2.Text = "Herramientas";
            // 
            // barButtonItem1
            // 
            barButtonItem1.Caption = "Exportar a Excel";
            barButtonItem1.Id = 11;
            barButtonItem1.ImageOptions.SvgImage = (DevExpress.Utils.Svg.SvgImage)resources.GetObject("barButtonItem1.ImageOptions.SvgImage");
            barButtonItem1.Name = "barButtonItem1";
            barButtonItem1.ItemClick += barButtonItem1_ItemClick;
            // 
            // dataLayoutControl1
            // 
            dataLayoutControl1.Controls.Add(XmlCanceledgridControl);
            dataLayoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            dataLayoutControl1.Location = new System.Drawing.Point(0, 0);
            dataLayoutControl1.Name = "dataLayoutControl1";
            dataLayoutControl1.Root = Root;
            dataLayoutControl1.Size = new System.Drawing.Size(800, 289);
            dataLayoutControl1.TabIndex = 0;
            dataLayoutControl1.Text = "dataLayoutControl1";
            // 
            // XmlCanceledgridControl
            // 
            XmlCanceledgridControl.Location = new System.Drawing.Point(12, 12);
            XmlCanceledgridControl.MainView = xmlCanceledGridView;
            XmlCanceledgridControl.MenuManager = RibbonControl;
            XmlCanceledgridControl.Name = "XmlCanceledgridControl";
            XmlCanceledgridControl.Size = new System.Drawing.Size(776, 265);
            XmlCanceledgridControl.TabIndex = 4;
            XmlCanceledgridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { xmlCanceledGridView });
            // 
            // xmlCanceledGridView
            // 
            xmlCanceledGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { UuidGridColumn, estatusComGridColumn, UuidFacGridColumn, estatusFacGridColumn, RFCgridColumn });
            xmlCanceledGridView.GridControl = XmlCanceledgridControl;
            xmlCanceledGridView.GroupCount = 1;
            xmlCanceledGridView.Name = "xmlCanceledGridView";
            xmlCanceledGridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] { new DevExpress.XtraGrid.Columns.GridColumnSortInfo(RFCgridColumn, DevExpress.Data.ColumnSortOrder.Ascending) });
            // 
            // UuidGridColumn
            // 
            UuidGridColumn.Caption = "UUID COMPLEMENTO";
            UuidGridColumn.FieldName = "UUID COMPLEMENTO";
            UuidGridColumn.Name = "UuidGridColumn";
            UuidGridColumn.Visible = true;
            UuidGridColumn.VisibleIndex = 0;
            // 
            // estatusComGridColumn
            // 
            estatusComGridColumn.Caption = "ESTATUS COMPLEMENTO";
            estatusComGridColumn.FieldName = "ESTATUS_COMP";
            estatusComGridColumn.Name = "estatusComGridColumn";
            estatusComGridColumn.Visible = true;
            estatusComGridColumn.VisibleIndex = 1;
            // 
            // UuidFacGridColumn
            // 
            UuidFacGridColumn.Caption = "UUID FACTURA";
            UuidFacGridColumn.FieldName = "UUID FACTURA";
            UuidFacGridColumn.Name = "UuidFacGridColumn";
            UuidFacGridColumn.Visible = true;
            UuidFacGridColumn.VisibleIndex = 2;
            // 
            // estatusFacGridColumn
            // 
            estatusFacGridColumn.Caption = "ESTATUS FACTURA";
            estatusFacGridColumn.FieldName = "ESTATUS_FAC";
            estatusFacGridColumn.Name = "estatusFacGridColumn";
            estatusFacGridColumn.Visible = true;
            estatusFacGridColumn.VisibleIndex = 3;
            // 
            // RFCgridColumn
            // 
            RFCgridColumn.Caption = "RFC";
            RFCgridColumn.FieldName = "RFC";
            RFCgridColumn.Name = "RFCgridColumn";
            // 
            // Root
            // 
            Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            Root.GroupBordersVisible = false;
            Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem1 });
            Root.Name = "Root";
            Root.Size = new System.Drawing.Size(800, 289);
            Root.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            layoutControlItem1.Control = XmlCanceledgridControl;
            layoutControlItem1.Location = new System.Drawing.Point(0, 0);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Size = new System.Drawing.Size(780, 269);
            layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // 
            // xANU100011
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(800, 450);
            IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("xANU100011.IconOptions.Icon");
            Name = "xANU100011";
            Text = "Complementos de Pago y documentos relacionados con cambio de estatus";  
            Load += xANU100011_Load;
            ((System.ComponentModel.ISupportInitialize)RibbonControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)ClientPanel).EndInit();
            ClientPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)GeneralSmallImageCollection).EndInit();
            ((System.ComponentModel.ISupportInitialize)RepositoryItemProgressBar1).EndInit();
            ((System.ComponentModel.ISupportInitialize)dataLayoutControl1).EndInit();
            dataLayoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)XmlCanceledgridControl).EndInit();
            ((System.ComponentModel.ISupportInitialize)xmlCanceledGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)Root).EndInit();
            ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
