// Stand-in for AuditaNET.Forms.xANR110014, the form of another of the maker's products: it opens and closes.
using System.Windows.Forms;

namespace AuditaNET.Forms
{
    public class xANR110014 : Form
    {
        public xANR110014()
        {
            Text = "xANR110014";
        }
    }
}
