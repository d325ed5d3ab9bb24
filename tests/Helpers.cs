using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Domino;
using JalviNix;
using NordeLix;
using Xunit;

// The window's tests share one X display and WinForms' static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalviNix.Tests
{
    static class Samples
    {
        static readonly string Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs");
        public static readonly string Mail = Path.Combine(Folder, "mail.xml");
        public static readonly string Notebook = Path.Combine(Folder, "notebook.xml");

        public static NSFUtility Utility()
        {
            NotesSession session = new NotesSession();
            session.Initialize("");
            return new NSFUtility(session);
        }

        /// <summary>The n-th document (from 1) of a view of a sample database.</summary>
        public static NotesDocument Document(string file, string view, int n)
        {
            return new NotesSession().GetDatabase("", file, false).GetView(view).AllEntries.GetNthEntry(n).Document;
        }

        /// <summary>A document of a database of its own, made of the given items' DXL.</summary>
        public static NotesDocument Document(string items)
        {
            return Document(Database(items), "Test", 1);
        }

        /// <summary>A database file titled and with one view named "Test", over documents made of
        /// the given items' DXL.</summary>
        public static string Database(params string[] documents)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<database title='Test'><view name='Test'>" + string.Concat(documents.Select((d, i) => "<entry unid='D" + i + "'/>"))
                + "</view>" + string.Concat(documents.Select((d, i) => "<document><noteinfo unid='D" + i + "'/>" + d + "</document>")) + "</database>");
            return file;
        }
    }

    /// <summary>The search window over the databases (by default both samples), as Program starts it, with its
    /// handle made so that the search can Invoke onto it (and its list's, for selection).</summary>
    sealed class Window : IDisposable
    {
        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
        public readonly SearchMails Form;

        public Window(params string[] databases)
        {
            Form = new SearchMails(Program.BuildTree(databases.Length > 0 ? databases : new[] { Samples.Mail, Samples.Notebook }), true);
            IntPtr handle = Form.Handle;
            handle = Rows.Handle;
        }

        public T Get<T>(string field) => (T)typeof(SearchMails).GetField(field, Members).GetValue(Form);

        public void Click(string handler) => typeof(SearchMails).GetMethod(handler, Members).Invoke(Form, new object[] { null, null });

        public ListView Rows => Get<ListView>("mailList");

        public List<Aspose.Email.Mapi.MapiMessage> Results => Get<List<Aspose.Email.Mapi.MapiMessage>>("searchResultList");

        public IEnumerable<string> Subjects => Rows.Items.Cast<ListViewItem>().Select(row => row.SubItems[3].Text);

        /// <summary>Checks the named folders, "Database/View" each, picks one criterion and
        /// runs the search as its worker thread does, closing the count message it shows.</summary>
        public List<Form> Search(string criterion, object value, params string[] folders)
        {
            foreach (string folder in folders)
            {
                string[] parts = folder.Split('/');
                TreeNode root = Get<TreeView>("treeViewSearch").Nodes.Cast<TreeNode>().Single(n => n.Text == parts[0]);
                (parts.Length == 1 ? root : root.Nodes[parts[1]]).Checked = true;
            }
            Get<RadioButton>(criterion).Checked = true;
            if (value is string text)
            {
                Get<TextBox>(new Dictionary<string, string> { ["radioButtonTo"] = "TO", ["radioButtonFrom"] = "From", ["radioButtonSubject"] = "Subject" }[criterion]).Text = text;
            }
            else if (value is DateTime date)
            {
                Get<DateTimePicker>(new Dictionary<string, string> { ["receivedBefore"] = "dateTimeBefore", ["receivedAfter"] = "dateTimeAfter", ["receivedOn"] = "dateTimeOn" }[criterion]).Value = date;
            }
            return Dialogs.Close(Form.Search);
        }

        /// <summary>Clicks Search and waits for the search it starts, if any; gives back the
        /// windows it showed, closed.</summary>
        public List<Form> ClickSearch()
        {
            return Dialogs.Close(() =>
            {
                Click("buttonSearch_Click");
                while (Get<System.Threading.Thread>("searchThread").IsAlive)
                {
                    Application.DoEvents();
                }
            });
        }

        public void Dispose() => Form.Dispose();
    }

    static class Dialogs
    {
        /// <summary>Runs an action that opens modal windows, closing each as it opens; gives them
        /// back in the order they opened.</summary>
        public static List<Form> Close(Action action)
        {
            List<Form> opened = new List<Form>();
            List<Form> before = Application.OpenForms.Cast<Form>().ToList();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Except(before).Except(opened).Where(f => f.Visible).ToList())
                    {
                        opened.Add(form);
                        form.Close();
                    }
                };
                timer.Start();
                action();
            }
            return opened;
        }

        /// <summary>The text a MessageBox showed.</summary>
        public static string Message(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }
    }
}
