// Stand-in for the maker's NASA.CONSOFT.WinForms base forms and menu options, on the DevExpress
// stand-in.
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace NASA.CONSOFT.WinForms
{
    public class ConsoftMainMenuRibbonMDIForm : RibbonForm
    {
        public ConsoftMainMenuRibbonMDIForm()
        {
            IsMdiContainer = true;
        }
    }

    /// <summary>A ribbon on top, the client panel in the middle and a status bar below.</summary>
    public class eBookGeneralRibbonForm : RibbonForm
    {
        protected RibbonControl RibbonControl = new RibbonControl { Dock = DockStyle.Top };
        protected PanelControl ClientPanel = new PanelControl { Dock = DockStyle.Fill };
        protected ImageCollection GeneralSmallImageCollection = new ImageCollection();
        protected RepositoryItemProgressBar RepositoryItemProgressBar1 = new RepositoryItemProgressBar();
        protected BarStaticItem ProgramMessageBarStaticItem = new BarStaticItem();
        protected BarStaticItem FormNameBarStaticItem = new BarStaticItem();
        protected bool bEnableEvents = true;

        public eBookGeneralRibbonForm()
        {
            var statusBar = new RibbonStatusBar { Dock = DockStyle.Bottom, Height = 24 };
            statusBar.ItemLinks.AddRange(new BarItem[] { ProgramMessageBarStaticItem, FormNameBarStaticItem });
            Controls.AddRange(new Control[] { ClientPanel, RibbonControl, statusBar });
        }

        public void SetProgramMessage(string message) => ProgramMessageBarStaticItem.Caption = message;
    }
}

namespace NASA.CONSOFT.WinForms.Common
{
    /// <summary>An option started from the command line: its key and its parameters.</summary>
    public abstract class BaseMenuOptions
    {
        protected List<string> m_ParameterList = new List<string>();

        public BaseMenuOptions(string optionKey)
        {
            OptionKeys = optionKey;
        }

        public string OptionKeys { get; set; }
        public List<string> ParameterList => m_ParameterList;

        public abstract void PerformOption();
    }
}
