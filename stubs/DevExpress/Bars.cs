// Stand-in for DevExpress XtraBars and Ribbon, built on plain WinForms: pages, groups and items
// show as labels and buttons; a button's click raises its item's ItemClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public enum BarItemLinkAlignment { Default, Left, Right }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public class BarItem : Component
    {
        private string caption;
        /// <summary>
        /// Only the last view made is kept, so for an item linked in several places a later Caption
        /// change reaches one view; DevExpress updates every link.
        /// </summary>
        private Control view;

        public string Caption
        {
            get { return caption; }
            set { caption = value; if (view != null) view.Text = value; }
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public ImageOptions ImageOptions { get; } = new ImageOptions();
        public event ItemClickEventHandler ItemClick;

        public void PerformClick() => ItemClick?.Invoke(this, new ItemClickEventArgs(this));

        /// <summary>The control that shows this item: a button for a button item, else a label.</summary>
        internal Control CreateView()
        {
            if (this is BarButtonItem)
            {
                var button = new Button { AutoSize = true };
                button.Click += (s, e) => PerformClick();
                view = button;
            }
            else view = new Label { AutoSize = true };
            view.Text = caption;
            return view;
        }
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem { }

    public class BarEditItem : BarItem
    {
        public BarItemLinkAlignment Alignment { get; set; }
        public int EditWidth { get; set; }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public class RibbonForm : Form
    {
        public ImageOptions IconOptions { get; } = new ImageOptions();
    }

    public class RibbonPage
    {
        public List<RibbonPageGroup> Groups { get; } = new List<RibbonPageGroup>();
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonPageGroup
    {
        public List<BarItem> ItemLinks { get; } = new List<BarItem>();
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; }
    }

    public class RibbonControl : FlowLayoutPanel, ISupportInitialize
    {
        public ImageOptions ApplicationButtonImageOptions { get; } = new ImageOptions();
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public int MaxItemId { get; set; }
        public List<RibbonPage> Pages { get; } = new List<RibbonPage>();
        public BarEditItem SearchEditItem { get; } = new BarEditItem();
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// Builds the views once, at creation, so pages, groups or items added later never show;
        /// the DevExpress ribbon shows them, with pages as tabs.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            foreach (RibbonPage page in Pages)
                foreach (RibbonPageGroup group in page.Groups)
                {
                    Controls.Add(new Label { Text = group.Text, AutoSize = true });
                    foreach (BarItem item in group.ItemLinks)
                        Controls.Add(item.CreateView());
                }
        }
    }

    public class RibbonStatusBar : FlowLayoutPanel
    {
        public List<BarItem> ItemLinks { get; } = new List<BarItem>();

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            foreach (BarItem item in ItemLinks)
                Controls.Add(item.CreateView());
        }
    }
}
