using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aspose.Email.Mapi;
using Xunit;

namespace JalviNix.Tests
{
    /// <summary>
    /// Each test builds its own Window over sample databases and drives it through its private
    /// handlers. Rows are read back in list order, so the expected subjects are given in that
    /// order.
    /// </summary>
    public class SearchWindowTests
    {
        [Fact]
        public void SearchListsTheMatchesOfTheCheckedFoldersAndReportsTheCount()
        {
            using (Window window = new Window())
            {
                List<Form> shown = window.Search("radioButtonTo", "ann", "Ann Smith's Mail/Inbox");

                Assert.Equal(new[] { "Quarterly report", "Site photos", "Lunch on Friday", "Re: Plan" }, window.Subjects);
                // Row i shows searchResultList[i].
                Assert.Equal(window.Subjects, window.Results.Select(m => m.Subject));
                // Icons: 0 read, 1 read with attachment, 2 unread, 3 unread with attachment.
                Assert.Equal(new[] { 1, 3, 2, 0 }, window.Rows.Items.Cast<ListViewItem>().Select(r => r.ImageIndex));
                ListViewItem first = window.Rows.Items[0];
                Assert.Equal("Bob Jones<bob@example.com>", first.SubItems[1].Text);
                Assert.Equal("Ann Smith", first.SubItems[2].Text);
                DateTime delivered = window.Results[0].DeliveryTime;
                Assert.Equal(delivered.ToLongDateString() + " " + delivered.ToLongTimeString(), first.SubItems[4].Text);
                // The search shows exactly one dialog when it finishes, and that dialog reports
                // the count.
                Assert.Equal("4 Messages Found!", Dialogs.Message(shown.Single()));
            }
        }

        [Theory]
        [InlineData("radioButtonFrom", "carol", "Site photos", "Ann Smith's Mail/Inbox")]
        [InlineData("radioButtonFrom", "dave", "Lunch on Friday", "Ann Smith's Mail/Inbox")]
        [InlineData("radioButtonSubject", "KICK", "Project kickoff|Agenda: kickoff", "Ann Smith's Mail/Calendar", "Ann Smith's Mail/Sent")]
        [InlineData("receivedBefore", "2026-03-02 09:15", "Lunch on Friday|Agenda: kickoff", "Ann Smith's Mail/Inbox", "Ann Smith's Mail/Sent")]
        [InlineData("receivedAfter", "2026-03-05 09:00", "Site photos", "Ann Smith's Mail/Inbox")]
        [InlineData("receivedOn", "2026-03-05 23:00", "Site photos|Re: Plan", "Ann Smith's Mail/Inbox")]
        [InlineData("hasAttachments", null, "Quarterly report|Site photos|Agenda: kickoff|Send the report", "Ann Smith's Mail/Inbox", "Ann Smith's Mail/Sent", "Ann Smith's Mail/To do's")]
        [InlineData("radioButtonSubject", "ideas", "Ideas for the new office", "Ann Smith's Notebook")]
        public void EachCriterionFindsItsMessages(string criterion, string value, string subjects, params string[] folders)
        {
            using (Window window = new Window())
            {
                // Received criteria take a date, so their value is parsed first. The text criteria
                // take the string as given, and hasAttachments takes no value.
                object given = value != null && criterion.StartsWith("received") ? (object)DateTime.Parse(value) : value;

                window.Search(criterion, given, folders);

                // Equal compares sequences, so a result in the wrong order fails even when the set
                // of subjects matches.
                Assert.Equal(subjects.Split('|'), window.Subjects);
            }
        }

        [Fact]
        public void SearchAsksForAFolderAndForACriterionBeforeItStartsAndLooksAtTheTreeAgainEachTime()
        {
            using (Window window = new Window())
            {
                List<Form> noFolder = Dialogs.Close(() => window.Click("buttonSearch_Click"));
                // The thread is still Unstarted, which shows the missing folder stopped the search
                // before it began.
                Assert.Equal(ThreadState.Unstarted, window.Get<Thread>("searchThread").ThreadState);
                window.Get<TreeView>("treeViewSearch").Nodes[0].Nodes["Inbox"].Checked = true;
                List<Form> noCriterion = Dialogs.Close(() => window.Click("buttonSearch_Click"));

                Assert.Equal("Please Select A Location In The TreeView Shown In Left Pane To Search!", Dialogs.Message(noFolder.Single()));
                Assert.Equal("Please Select A Search Criteria!", Dialogs.Message(noCriterion.Single()));
                Assert.Equal(ThreadState.Unstarted, window.Get<Thread>("searchThread").ThreadState);
                Assert.Empty(window.Rows.Items);

                // Searched twice with the tree untouched: the last root, the notebook, is unchecked.
                window.Get<RadioButton>("radioButtonSubject").Checked = true;
                window.Get<TextBox>("Subject").Text = "report";
                Assert.Equal("1 Messages Found!", Dialogs.Message(window.ClickSearch().Single()));
                // This replaces the subject criterion. If "report" still applied, only one message
                // would match, not two.
                window.Get<RadioButton>("hasAttachments").Checked = true;
                Assert.Equal("2 Messages Found!", Dialogs.Message(window.ClickSearch().Single()));
                Assert.Equal(new[] { "Quarterly report", "Site photos" }, window.Subjects);

                // New search unchecks the tree, so the next search asks for a folder again even
                // though a criterion is set.
                window.Click("buttonNewSearch_Click");
                window.Get<RadioButton>("hasAttachments").Checked = true;
                Assert.Equal("Please Select A Location In The TreeView Shown In Left Pane To Search!", Dialogs.Message(window.ClickSearch().Single()));
            }
        }

        [Fact]
        public void CheckingADatabaseChecksAllItsFolders()
        {
            using (Window window = new Window())
            {
                TreeNode root = window.Get<TreeView>("treeViewSearch").Nodes[0];

                root.Checked = true;
                Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.True(n.Checked));
                root.Checked = false;
                Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.False(n.Checked));
            }
        }

        [Fact]
        public void StopAbortsTheRunningSearchAndReportsWhatItFound()
        {
            // Mails without files: a search aborted while it opens a file leaves that file in use.
            string mail = "<item name='SendTo'><text>ann@example.com</text></item><item name='Subject'><text>Hello</text></item>";
            // 200 mails keep the search running long enough for Stop to catch it partway through.
            using (Window window = new Window(Samples.Database(Enumerable.Repeat(mail, 200).ToArray())))
            {
                window.Get<TreeView>("treeViewSearch").Nodes[0].Nodes["Test"].Checked = true;
                window.Get<TextBox>("TO").Text = "ann";
                window.Click("buttonSearch_Click");
                Thread search = window.Get<Thread>("searchThread");
                // The search adds each row through Invoke, so it waits on this thread between rows.
                DateTime until = DateTime.Now.AddSeconds(30);
                // The 30 second deadline keeps a search that never adds a row from hanging the
                // test. The loop pumps messages so the Invoke calls can complete.
                while (window.Rows.Items.Count == 0 && DateTime.Now < until)
                {
                    Application.DoEvents();
                }
                // No messages are pumped between here and Stop, so no row can be added in between
                // and the reported count must equal this one.
                int found = window.Results.Count;
                // While it runs, Search can't start a second search over the same lists.
                Assert.False(window.Get<Button>("buttonSearch").Enabled);

                List<Form> shown = Dialogs.Close(() => window.Click("buttonStop_Click"));

                // The timeout makes a search that ignores Stop fail the test instead of blocking
                // it.
                Assert.True(search.Join(10000));
                Assert.True(window.Get<Button>("buttonSearch").Enabled);
                Assert.Equal(found + " Messages Found!", Dialogs.Message(shown.Single()));
                // At least one row and fewer than all 200 means the search really stopped partway.
                Assert.InRange(window.Rows.Items.Count, 1, 199);
            }
        }

        [Fact]
        public void NewSearchClearsTheFieldsTheResultsAndTheChecks()
        {
            using (Window window = new Window())
            {
                window.Search("radioButtonSubject", "photos", "Ann Smith's Mail/Inbox", "Ann Smith's Notebook");

                window.Click("buttonNewSearch_Click");

                Assert.Equal("", window.Get<TextBox>("Subject").Text);
                Assert.Empty(window.Rows.Items);
                TreeView tree = window.Get<TreeView>("treeViewSearch");
                // Both the database roots and their folders must end up unchecked.
                Assert.DoesNotContain(tree.Nodes.Cast<TreeNode>().Concat(tree.Nodes.Cast<TreeNode>().SelectMany(r => r.Nodes.Cast<TreeNode>())), n => n.Checked);
            }
        }

        [Fact]
        public void DoubleClickingARowOpensItsMessage()
        {
            using (Window window = new Window())
            {
                window.Search("radioButtonTo", "ann", "Ann Smith's Mail/Inbox");
                // Row 1 is "Site photos", following the order asserted in the first test.
                window.Rows.Items[1].Selected = true;

                List<Form> shown = Dialogs.Close(() => window.Click("mailList_MouseDoubleClick"));

                Assert.IsType<Mail>(shown.Single());
                Assert.Equal("Site photos", shown[0].Text);
            }
        }

        [Fact]
        public void SaveAsMsgOpensActivateNowWithoutAFullLicenceAndBehindItSavesTheSelectedRow()
        {
            using (Window window = new Window())
            {
                window.Search("radioButtonTo", "ann", "Ann Smith's Mail/Inbox");
                window.Rows.Items[1].Selected = true;

                List<Form> shown = Dialogs.Close(() => window.Click("saveAsMSGToolStripMenuItem_Click"));

                Assert.IsType<ActivateNow>(shown.Single());
                // Behind the licence check: the selected row's message, saved as MSG.
                MapiMessage item = window.Results[window.Rows.Items.IndexOf(window.Rows.SelectedItems[0])];
                // The licence dialog takes the place of the save, so the test does the save itself
                // to check what would be written.
                string path = Path.Combine(Path.GetTempPath(), ExportSelected.FileName(item) + ".msg");
                item.Save(path);
                // Reading the bytes first means the message is parsed from memory rather than from
                // the open file.
                MapiMessage saved = MapiMessage.FromStream(new MemoryStream(File.ReadAllBytes(path)));
                Assert.Equal("Site photos", saved.Subject);
                Assert.Equal("Carol White", saved.SenderName);
                Assert.Equal("carol@example.com", saved.SenderEmailAddress);
                Assert.Equal("Site notes: the north wall is finished.\n", System.Text.Encoding.UTF8.GetString(saved.Attachments[0].Content));
                Assert.Equal(item.BodyHtml, saved.BodyHtml);
            }
        }

        [Fact]
        public void ExportHandsTheCheckedRowsInOrderToExportSelectedWhichChecksTheLicence()
        {
            using (Window window = new Window())
            {
                window.Search("radioButtonTo", "ann", "Ann Smith's Mail/Inbox");
                List<Form> nothingChecked = Dialogs.Close(() => window.Click("btnExport_Click"));
                // The rows are checked out of order on purpose. Export must still pass them in row
                // order, 1 then 3.
                window.Rows.Items[3].Checked = true;
                window.Rows.Items[1].Checked = true;

                List<Form> shown = Dialogs.Close(() => window.Click("btnExport_Click"));

                Assert.Equal("Please Select Atleast One Message To Export!", Dialogs.Message(nothingChecked.Single()));
                ExportSelected export = Assert.IsType<ExportSelected>(shown.Single());
                List<MapiMessage> messages = (List<MapiMessage>)typeof(ExportSelected).GetField("messages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(export);
                Assert.Equal(new[] { window.Results[1], window.Results[3] }, messages);
                // A fresh folder per run ensures files left over from earlier runs can't be
                // counted.
                string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
                export.Controls["textFolder"].Text = folder;
                List<Form> licence = Dialogs.Close(() => typeof(ExportSelected).GetMethod("btnExport_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(export, new object[] { null, null }));
                Assert.IsType<ActivateNow>(licence.Single());
                // The licence check returns before any file is written.
                Assert.Empty(Directory.GetFiles(folder));
            }
        }

        [Fact]
        public void ExportWritesOneMsgPerMessageWithoutOverwriting()
        {
            MapiMessage agenda = Samples.Utility().ToMapiMessage(Samples.Document(Samples.Mail, "Sent", 1));
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

            // The same message twice gives two files with one name. The second gets " (2)" instead
            // of overwriting the first.
            int written = new ExportSelected(new List<MapiMessage> { agenda, agenda }).ExportTo(folder);

            Assert.Equal(2, written);
            // GetFiles returns names in no fixed order, hence the sort. The ':' in the subject
            // becomes '-', since file names can't hold a colon.
            Assert.Equal(new[] { "Agenda- kickoff (2).msg", "Agenda- kickoff.msg" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Equal("Agenda: kickoff", MapiMessage.FromStream(new MemoryStream(File.ReadAllBytes(Path.Combine(folder, "Agenda- kickoff (2).msg")))).Subject);
        }

        [Fact]
        public void CancelClosesTheWindow()
        {
            using (Window window = new Window())
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                // ShowDialog blocks the test. The timer ticks inside its message loop and presses
                // Cancel, which lets the call return.
                timer.Tick += (sender, e) => window.Click("btnCancel_Click");
                timer.Start();

                Assert.Equal(DialogResult.Cancel, window.Form.ShowDialog());
            }
        }
    }
}
