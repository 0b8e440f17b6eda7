// Stand-in for DevExpress Utils, Data, editors and the splash screen manager, built on plain WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public enum DefaultBoolean { True, False, Default }

    public class ImageOptions
    {
        public Image Image { get; set; }
        public Icon Icon { get; set; }
        public Svg.SvgImage SvgImage { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
    }

    public class ImageCollectionStreamer { }

    public class ImageCollection : Component, ISupportInitialize
    {
        private readonly Dictionary<int, string> keyNames = new Dictionary<int, string>();

        public ImageCollectionStreamer ImageStream { get; set; }
        public ImageCollection Images => this;

        public void SetKeyName(int index, string name) => keyNames[index] = name;
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.Utils.Svg
{
    public class SvgImage { }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemProgressBar : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraWaitForm
{
    public class WaitForm : Form
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label description = new Label { Dock = DockStyle.Fill };

        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 70);
            Controls.AddRange(new Control[] { description, caption });
        }

        public virtual void SetCaption(string text) => caption.Text = text;
        public virtual void SetDescription(string text) => description.Text = text;
    }
}

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : IDisposable
    {
        private readonly Form parentForm;
        private readonly Type waitFormType;
        private XtraWaitForm.WaitForm waitForm;

        public SplashScreenManager(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut)
        {
            this.parentForm = parentForm;
            this.waitFormType = waitFormType;
        }

        public bool IsSplashFormVisible => waitForm != null && waitForm.Visible;

        /// <summary>
        /// The wait form is created and shown on the calling thread, modeless over parentForm, and
        /// the fade arguments are ignored; the DevExpress manager runs splash forms on their own
        /// thread.
        /// </summary>
        public void ShowWaitForm()
        {
            waitForm = (XtraWaitForm.WaitForm)Activator.CreateInstance(waitFormType);
            waitForm.Show(parentForm);
        }

        public void SetWaitFormCaption(string caption) => waitForm.SetCaption(caption);
        public void SetWaitFormDescription(string description) => waitForm.SetDescription(description);

        public void CloseWaitForm()
        {
            waitForm.Close();
            waitForm = null;
        }

        public void Dispose() => waitForm?.Dispose();
    }
}
