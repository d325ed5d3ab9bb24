using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Domino;
using TreeksLicensingLibrary2.EasyIntegration;

namespace JalviNix
{
    static class Program
    {
        /// <summary>
        /// Opens each Notes database named on the command line (or picked in a dialog when none is
        /// named) and shows the search window over their views.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            List<string> files = new List<string>(args);
            if (files.Count == 0)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = true, Title = "Open Notes Database(s)" };
                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                files.AddRange(openFileDialog.FileNames);
            }
            TLLInterface tlli = new TLLInterface(JalviNix.Properties.Resources.NSF_to_PST_Converter, "YOUR_LICENSE_KEY");
            // Shown modally, so that its Cancel button, which sets DialogResult, closes it.
            new SearchMails(BuildTree(files), tlli.MyLicense == null || tlli.MyLicense.IsDemo).ShowDialog();
        }

        /// <summary>
        /// A root per database, tagged with its file and title and with an empty Name; under it a
        /// node per view in NotesViewComparer order, named after the view.
        /// </summary>
        internal static TreeView BuildTree(IEnumerable<string> files)
        {
            NotesSession session = new NotesSession();
            session.Initialize("");
            TreeView tree = new TreeView();
            foreach (string file in files)
            {
                NotesDatabase database = session.GetDatabase("", file, false);
                TreeNode root = new TreeNode(database.Title) { Tag = new NSFInfo { File = file, Title = database.Title }, ImageIndex = 3, SelectedImageIndex = 3 };
                List<NotesView> views = ((object[])database.Views).Cast<NotesView>().ToList();
                views.Sort(new NotesViewComparer());
                foreach (NotesView view in views)
                {
                    root.Nodes.Add(new TreeNode(view.Name) { Name = view.Name, Tag = new NSFInfo { File = file } });
                }
                tree.Nodes.Add(root);
            }
            return tree;
        }
    }
}
