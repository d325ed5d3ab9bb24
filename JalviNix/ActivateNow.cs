using System;
using System.Windows.Forms;

namespace JalviNix
{
    /// <summary>
    /// Opens in place of Save As MSG and Export while there is no full licence. It only says so:
    /// nothing in the program activates a licence.
    /// </summary>
    public partial class ActivateNow : Form
    {
        public ActivateNow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
    }
}
