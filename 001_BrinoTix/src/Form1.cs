/*
 * Declares a blank form whose constructor only builds its designer-defined window.
 */
using System.Windows.Forms;

namespace BrinoTix
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
