// Stand-in for DevExpress XtraGrid and XtraLayout, built on plain WinForms: the grid shows its
// DataSource through its MainView and exports what it shows to .xlsx through MiniExcel.
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using MiniExcelLibs;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private object dataSource;

        public GridControl()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            AutoGenerateColumns = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        public BaseView MainView { get; set; }
        public object MenuManager { get; set; }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        /// <summary>
        /// Shows the table through MainView: the grouped columns first, then the visible columns
        /// by VisibleIndex, the rows in SortInfo order.
        /// </summary>
        public new object DataSource
        {
            get { return dataSource; }
            // Works only for a DataTable with a GridView as MainView; any other source or a null
            // MainView throws, where DevExpress also binds lists. Columns and sort are read here
            // once, so later changes to the view show only after DataSource is set again.
            set
            {
                dataSource = value;
                Columns.Clear();
                foreach (GridColumn column in ShownColumns())
                    Columns.Add(new DataGridViewTextBoxColumn { HeaderText = column.Caption, DataPropertyName = column.FieldName });
                var view = (GridView)MainView;
                base.DataSource = new DataView((DataTable)value)
                {
                    Sort = string.Join(",", view.SortInfo.Select(s => "[" + s.Column.FieldName + "]" + (s.SortOrder == ColumnSortOrder.Descending ? " DESC" : "")))
                };
            }
        }

        private IEnumerable<GridColumn> ShownColumns()
        {
            var view = (GridView)MainView;
            var grouped = view.SortInfo.Take(view.GroupCount).Select(s => s.Column).ToList();
            return grouped.Concat(view.Columns.Where(c => c.Visible && !grouped.Contains(c)).OrderBy(c => c.VisibleIndex));
        }

        /// <summary>Writes what the grid shows: a header row of captions, then the rows.</summary>
        public void ExportToXlsx(string filePath)
        {
            var columns = ShownColumns().ToList();
            var table = new DataTable();
            foreach (GridColumn column in columns)
                table.Columns.Add(column.Caption);
            if (base.DataSource is DataView rows)
                foreach (DataRowView row in rows)
                    table.Rows.Add(columns.Select(c => row[c.FieldName]).ToArray());
            MiniExcel.SaveAs(filePath, table, overwriteFile: true);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : BaseView
    {
        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public GridControl GridControl { get; set; }
        public int GroupCount { get; set; }
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();

        /// <summary>The stand-in's grid shows every row already; there are no collapsed groups.</summary>
        public void ExpandAllGroups() { }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder)
        {
            Column = column;
            SortOrder = sortOrder;
        }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }
}

namespace DevExpress.XtraLayout
{
    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public bool TextVisible { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
        public Size TextSize { get; set; }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; }
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();
    }

    /// <summary>Hosts the controls of Root's items, each filling the layout control.</summary>
    public class LayoutControl : Panel, ISupportInitialize
    {
        public LayoutControlGroup Root { get; set; }
        public void BeginInit() { }
        public void EndInit()
        {
            // Every item's control fills the whole panel, so two or more items cover each other;
            // the DevExpress layout control places each by the item's Location and Size.
            foreach (LayoutControlItem item in Root.Items.OfType<LayoutControlItem>())
                item.Control.Dock = DockStyle.Fill;
        }
    }
}

namespace DevExpress.XtraDataLayout
{
    public class DataLayoutControl : XtraLayout.LayoutControl { }
}
