using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using TreeksLicensingLibrary2.EasyIntegration;

namespace JalviNix
{
    /// <summary>
    /// Writes the messages checked in the search results into a folder, one .msg file each.
    /// </summary>
    public partial class ExportSelected : Form
    {
        TLLInterface tlli = new TLLInterface(JalviNix.Properties.Resources.NSF_to_PST_Converter, "YOUR_LICENSE_KEY");
        List<MapiMessage> messages;

        public ExportSelected(List<MapiMessage> messages)
        {
            InitializeComponent();
            this.messages = messages;
            textFolder.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.SelectedPath = textFolder.Text;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                textFolder.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void btnExport_Click(object sender, EventArgs e)
        {
            // The same check as Save As MSG: with no license or a demo license, the activation
            // dialog opens and nothing is written.
            if (tlli.MyLicense == null || tlli.MyLicense.IsDemo)
            {
                ActivateNow _ActivateNow = new ActivateNow();
                _ActivateNow.ShowDialog();
            }
            else
            {
                int written = ExportTo(textFolder.Text);
                MessageBox.Show(written.ToString() + " Messages Exported!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// The file name, without extension, that Save As MSG and Export give a message: its
        /// subject with characters not allowed in file names made "-". For example, "Re: Plan"
        /// becomes "Re- Plan". A message with no subject gets an empty name.
        /// </summary>
        internal static string FileName(MapiMessage message)
        {
            return string.Join("-", (message.Subject ?? "").Replace(":", "-").Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Saves each message in the folder, named by FileName. A name already taken gets " (2)",
        /// " (3)" and so on, so two messages with one subject do not overwrite each other. Returns
        /// how many files were written.
        /// </summary>
        internal int ExportTo(string folder)
        {
            foreach (MapiMessage message in messages)
            {
                string name = FileName(message);
                string path = Path.Combine(folder, name + ".msg");
                for (int n = 2; File.Exists(path); n++)
                {
                    path = Path.Combine(folder, name + " (" + n + ").msg");
                }
                message.Save(path);
            }
            return messages.Count;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
