/*
 * Searches the Notes databases picked in a checked folder tree, turns each view entry into a
 * MapiMessage, keeps the entries that match one chosen criterion, and lists them for opening,
 * saving as .msg or export. buttonSearch_Click checks that something is ticked and that a
 * criterion is given, then starts Search on its own thread. Search walks the root nodes and hands
 * their children to the recursive SearchMessages, which converts and filters entries and adds each
 * match through BuildList on the UI thread. BuildList appends every message to searchResultList in
 * the same order as the rows of mailList, so a row index is also a list index; double-click, Save
 * As MSG and Export all depend on that. Selected is a flag shared by IsNodeSelected, AfterCheck
 * and the search code, and callers reset it before asking.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using NordeLix;
using Aspose.Email.Mapi;
using Domino;
using TreeksLicensingLibrary2.EasyIntegration;

namespace JalviNix
{
    public partial class SearchMails : Form
    {
        /// <summary>
        /// License object for this form. Save As MSG reads MyLicense and opens ActivateNow instead
        /// of saving when there is no license or it is a demo.
        /// </summary>
        TLLInterface tlli = new TLLInterface(JalviNix.Properties.Resources.NSF_to_PST_Converter, "YOUR_LICENSE_KEY");
        /// <summary>
        /// Reassigned for each checked folder that SearchMessages reads, from the file named in
        /// that node's NSFInfo tag.
        /// </summary>
        Domino.NotesDatabase NSFDatabase;
        Domino.NotesSession session;
        NSFUtility NSF;
        /// <summary>
        /// Name of the node being searched, used as the view name for GetView. An empty name means
        /// the node has no view to read, but its children are still walked.
        /// </summary>
        String folderId;
        /// <summary>
        /// Shared flag. IsNodeSelected and AfterCheck only ever set it to true, so every caller
        /// sets it to false before asking. It is written by the UI thread and by the search thread.
        /// </summary>
        bool Selected;
        /// <summary>
        /// Texts of nodes that have been checked, with counts trimmed off. Duplicates are skipped,
        /// and unchecking a node does not remove its text.
        /// </summary>
        List<String> CheckedNodeList ;
        /// <summary>
        /// Runs parallel to mailList.Items. Entry i is the message shown on row i, because
        /// BuildList adds to this list and returns the row in one step.
        /// </summary>
        List<MapiMessage> searchResultList;
        char[] trimChars = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '(', ')',' ' };
        /// <summary>
        /// A new thread is created on each Search click. Stop and New Search abort whichever thread
        /// this field holds.
        /// </summary>
        Thread searchThread;

        public bool Demo { get; set; }
        public object RegexOptions { get; private set; }

        /// <summary>
        /// The form opens its own Notes session and builds NSFUtility on it, so every conversion
        /// uses that session. The given tree must have at least one root node, because Nodes[0] is
        /// expanded.
        /// </summary>
        public SearchMails(System.Windows.Forms.TreeView tree,bool demo)
        {
            InitializeComponent();
            session = new Domino.NotesSession();
            session.Initialize("");
            Demo = demo;
            CheckedNodeList = new List<String>();
            searchResultList = new List<MapiMessage>();
            foreach (TreeNode item in tree.Nodes)
            {
                // Clone copies each node with its subtree and Tag. SearchMessages can read the
                // NSFInfo tags from the copies, while checks made here stay off the caller's tree.
                treeViewSearch.Nodes.Add((TreeNode)item.Clone());
            }
            treeViewSearch.Nodes[0].Expand();
            NSF = new NSFUtility(session);
        }

        private void SearchMails_Load(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Opens the double-clicked message in a modal Mail dialog. MultiSelect is off, so
        /// SelectedItems[0] is the only selected row. Its row index is looked up in
        /// searchResultList, and the bounds check skips a row that has no stored message.
        /// </summary>
        private void mailList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (mailList.SelectedItems.Count > 0)
            {
                int index = mailList.Items.IndexOf(mailList.SelectedItems[0]);
                if (index < searchResultList.Count)
                {
                    Mail showMail = new Mail(searchResultList[index]);
                    showMail.ShowDialog();
                }
            }
            else
            {
                MessageBox.Show("Please Select A File To Save!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            }

        /// <summary>
        /// Search is disabled first, so a second click cannot start another worker while this one
        /// is being set up.
        /// </summary>
        private void buttonSearch_Click(object sender, EventArgs e)
        {
            buttonSearch.Enabled = false;
            searchThread = new Thread(this.Search);
            // Search leaves Selected holding the last root's answer, so it is worked out afresh
            // from every root here.
            Selected = false;
            foreach (TreeNode node in treeViewSearch.Nodes)
            {
                IsNodeSelected(node);
            }
            if (Selected == true)
            {
                buttonStop.Enabled = true;
                // The check passes when any of the three text boxes has text or one of the date or
                // attachment options is chosen. If TO, FROM or SUBJECT is picked and every box is
                // empty, the user is asked for a criterion.
                if (TO.Text == "" && From.Text == "" && Subject.Text == "" && receivedBefore.Checked == false && receivedAfter.Checked == false && receivedOn.Checked == false && hasAttachments.Checked == false)
                {
                    MessageBox.Show("Please Select A Search Criteria!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    buttonSearch.Enabled = true;
                    return;
                }
                // Search stays off until this search ends or is stopped, so that only one worker
                // fills the rows and searchResultList.
                searchThread.Start();
            }
            else
            {
                MessageBox.Show("Please Select A Location In The TreeView Shown In Left Pane To Search!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                buttonSearch.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on searchThread and reaches the UI only through Invoke for the list, the busy image
        /// and the buttons. It clears the earlier rows and results, then hands each direct child of
        /// every root that has something checked to SearchMessages. Root nodes are never read as
        /// folders; only their descendants are. An exception ends the pass before the count message
        /// appears and before the buttons are reset.
        /// </summary>
        public void Search()
        {
            try
            {
                this.Invoke((MethodInvoker)delegate ()
                {
                    mailList.Items.Clear();
                    SearchImage.Visible = true;
                });
                searchResultList.Clear();
                foreach (TreeNode Node in treeViewSearch.Nodes)
                {
                    Selected = false;
                    IsNodeSelected(Node);
                    if (Selected == true)
                    {
                        foreach (TreeNode node in Node.Nodes)
                        {
                            Selected = false;
                            IsNodeSelected(Node);
                            if (Selected == true)
                            {
                                SearchMessages(node);
                            }
                        }
                    }
                }                
               
                this.Invoke((MethodInvoker)delegate ()
                {
                    SearchImage.Visible = false;
                });
                
                // The count equals the number of rows added, because BuildList is the only place
                // that adds to searchResultList.
                if (searchResultList.Count > 0)
                {
                    MessageBox.Show(searchResultList.Count.ToString() + " Messages Found!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show("No Results Found!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                this.Invoke((MethodInvoker)delegate ()
                {
                    buttonStop.Enabled = false;
                    buttonSearch.Enabled = true;
                });                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Searches one node and, recursively, its children. The Tag must hold an NSFInfo. Any
        /// other tag throws and is caught at the end, which skips this whole subtree. A checked
        /// node with a non-empty Name has every entry of its view converted and filtered. An
        /// unchecked node only passes the search down to its children.
        /// </summary>
        private void SearchMessages(TreeNode Node)
        {
            try
            {
                NSFInfo tag = (NSFInfo)Node.Tag;
                folderId = Node.Name;
                if (Node.Checked == true)
                {
                    if (folderId != "")
                    {
                        NSFDatabase = session.GetDatabase("", tag.File, false);
                        NotesViewEntryCollection EntryCol = NSFDatabase.GetView(folderId).AllEntries;
                        // The loop runs from 1 to Count inclusive, matching the 1-based
                        // GetNthEntry. The inner try skips an entry that fails to convert or
                        // filter and goes on with the next one.
                        for (int i = 1; i <= EntryCol.Count; i++)
                        {
                            try
                            {
                                MapiMessage message;
                                NotesDocument doc = EntryCol.GetNthEntry(i).Document;
                                // The converter is chosen in this order: node text containing
                                // "Calendar", then a file name containing "notebook", then a node
                                // Name containing "To do's", and otherwise a plain message. A
                                // Calendar folder inside a notebook file is therefore converted as
                                // a calendar.
                                if (Node.Text.Contains("Calendar"))
                                {
                                    message = NSF.ToMapiCalendar(doc);
                                }
                                else if ((System.IO.Path.GetFileName(tag.File).Contains("notebook")))
                                {
                                    message = NSF.ToMapiNote(doc);
                                }
                                else if (Node.Name.Contains("To do's"))
                                {
                                    message = NSF.ToMapiTask(doc);
                                }
                                else
                                {
                                    message = NSF.ToMapiMessage(doc);
                                }
                                try
                                {
                                    // All seven radio buttons sit in groupBoxSearch, so only one
                                    // of them is checked at a time. Each long condition selects
                                    // the branch for that one option, and the other options are
                                    // never tested.
                                    if (radioButtonTo.Checked == true && radioButtonFrom.Checked == false && radioButtonSubject.Checked == false && receivedBefore.Checked == false && receivedAfter.Checked == false && receivedOn.Checked == false && hasAttachments.Checked == false)
                                    {
                                        // The match is a case-insensitive substring test done by
                                        // lowering both sides. For example, "Bob" matches a
                                        // DisplayTo of "bob smith; ann". An empty box matches
                                        // every message.
                                        if (message.DisplayTo.ToLower().Contains(TO.Text.ToLower()))
                                        {
                                            // The row is added on the UI thread through Invoke.
                                            // BuildList therefore runs there as well, and the list
                                            // entry and the row are added together in the same
                                            // order.
                                            this.Invoke((MethodInvoker)delegate ()
                                            {
                                                mailList.Items.Add(BuildList(message));
                                            });
                                            
                                        }
                                    }
                                    else if (radioButtonTo.Checked == false && radioButtonFrom.Checked == true && radioButtonSubject.Checked == false && receivedBefore.Checked == false && receivedAfter.Checked == false && receivedOn.Checked == false && hasAttachments.Checked == false)
                                    {
                                        // The match uses SenderName when it is present and falls
                                        // back to SenderEmailAddress when it is null.
                                        if (message.SenderName != null ? message.SenderName.ToLower().Contains(From.Text.ToLower()) : message.SenderEmailAddress.ToLower().Contains(From.Text.ToLower()))
                                        {
                                            this.Invoke((MethodInvoker)delegate ()
                                            {
                                                mailList.Items.Add(BuildList(message));
                                            });
                                           
                                        }
                                    }
                                    else if (radioButtonTo.Checked == false && radioButtonFrom.Checked == false && radioButtonSubject.Checked == true && receivedBefore.Checked == false && receivedAfter.Checked == false && receivedOn.Checked == false && hasAttachments.Checked == false)
                                    {
                                        if (message.Subject.ToLower().Contains(Subject.Text.ToLower()))
                                        {
                                            this.Invoke((MethodInvoker)delegate ()
                                            {
                                                mailList.Items.Add(BuildList(message));
                                            });
                                            
                                        }
                                    }
                                    else if (radioButtonTo.Checked == false && radioButtonFrom.Checked == false && radioButtonSubject.Checked == false && receivedBefore.Checked == true && receivedAfter.Checked == false && receivedOn.Checked == false && hasAttachments.Checked == false)
                                    {
                                        // This is a strict comparison against the picker's full
                                        // Value, including the time of day. A message delivered at
                                        // 09:00 on the picked day passes when the picker holds
                                        // 14:00 of that day.
                                        if (message.DeliveryTime < dateTimeBefore.Value)
                                        {
                                            this.Invoke((MethodInvoker)delegate ()
                                            {
                                                mailList.Items.Add(BuildList(message));
                                            });
                                            
                                        }
                                    }
                                    else if (radioButtonTo.Checked == false && radioButtonFrom.Checked == false && radioButtonSubject.Checked == false && receivedBefore.Checked == false && receivedAfter.Checked == true && receivedOn.Checked == false && hasAttachments.Checked == false)
                                    {
                                        // This is also strict against the full Value. A message
                                        // delivered at exactly the picker's time does not pass.
                                        if (message.DeliveryTime > dateTimeAfter.Value)
                                        {
                                            this.Invoke((MethodInvoker)delegate ()
                                            {
                                                mailList.Items.Add(BuildList(message));
                                            });
                                          
                                        }
                                    }
                                    else if (radioButtonTo.Checked == false && radioButtonFrom.Checked == false && radioButtonSubject.Checked == false && receivedBefore.Checked == false && receivedAfter.Checked == false && receivedOn.Checked == true && hasAttachments.Checked == false)
                                    {
                                        // Comparing the long date strings ignores the time, so any
                                        // delivery on the same calendar day in the current culture
                                        // matches.
                                        if (message.DeliveryTime.ToLongDateString() == dateTimeOn.Value.ToLongDateString())
                                        {
                                            this.Invoke((MethodInvoker)delegate ()
                                            {
                                                mailList.Items.Add(BuildList(message));
                                            });
                                            
                                        }
                                    }
                                    else if (radioButtonTo.Checked == false && radioButtonFrom.Checked == false && radioButtonSubject.Checked == false && receivedBefore.Checked == false && receivedAfter.Checked == false && receivedOn.Checked == false && hasAttachments.Checked == true)
                                    {
                                        // Uses the has-attachment bit in the message flags. The
                                        // attachments themselves are not counted.
                                        if (message.Flags.HasFlag(MapiMessageFlags.MSGFLAG_HASATTACH))
                                        {
                                            this.Invoke((MethodInvoker)delegate ()
                                            {
                                                 mailList.Items.Add(BuildList(message));
                                           });
                                           
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {

                                }                               
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                    // The check on Node itself is true here, because Node is checked, so every
                    // child is visited.
                    if (Node.Nodes.Count > 0)
                    {
                        foreach (TreeNode child in Node.Nodes)
                        {
                            Selected = false;
                            IsNodeSelected(Node);
                            if (Selected == true)
                            {
                                SearchMessages(child);
                            }
                        }
                    }
                }
                else
                {
                    // IsNodeSelected on the unchecked Node is true when any descendant is checked.
                    // In that case every child is visited, and each child then decides for itself
                    // whether to read its own view.
                    if (Node.Nodes.Count > 0)
                    {
                        foreach (TreeNode child in Node.Nodes)
                        {
                            Selected = false;
                            IsNodeSelected(Node);
                            if (Selected == true)
                            {
                                SearchMessages(child);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the message before the row is built. If reading a property throws, the partly
        /// filled row is still returned and added, so row indexes and searchResultList indexes stay
        /// aligned. The first column holds only the icon. The four subitems fill FROM, TO, SUBJECT
        /// and DATE/TIME in that order.
        /// </summary>
        public ListViewItem BuildList(MapiMessage mail)
        {            
            searchResultList.Add(mail);
            ListViewItem listItem = new ListViewItem();          

            try
            {
                // The four branches cover every combination of the read and attachment flags. They
                // pick imageListMail entries 0 to 3: read, read with attachment, unread, and
                // unread with attachment.
                if (mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ) && !mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_HASATTACH))
                {
                    listItem.ImageIndex = 0;
                }
                else if (mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ) && mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_HASATTACH))
                {
                    listItem.ImageIndex = 1;
                }
                else if (!mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ) && !mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_HASATTACH))
                {
                    listItem.ImageIndex = 2;
                }
                else if (!(mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_READ)) && mail.Flags.HasFlag(MapiMessageFlags.MSGFLAG_HASATTACH))
                {
                    listItem.ImageIndex = 3;
                }

                // Shown as the sender name followed by the address in angle brackets. The name
                // part is empty when SenderName is null.
                listItem.SubItems.Add(mail.SenderName + "<" + mail.SenderEmailAddress + ">");
                listItem.SubItems.Add(mail.DisplayTo);
                listItem.SubItems.Add(mail.Subject);
                listItem.SubItems.Add(mail.DeliveryTime.ToLongDateString() + " " + mail.DeliveryTime.ToLongTimeString());
            }
            catch(Exception)
            {

            }            
            return listItem;
    }

        private void buttonSearch_MouseEnter(object sender, EventArgs e)
        {
            buttonSearch.BackColor = Color.FromArgb(67, 130, 197);
            buttonSearch.ForeColor = Color.White;
        }

        private void buttonSearch_MouseLeave(object sender, EventArgs e)
        {
            buttonSearch.BackColor = Color.White;
            buttonSearch.ForeColor = Color.FromArgb(67, 130, 197);
        }

        /// <summary>
        /// Aborts the running search thread and reports how many matches have been collected so
        /// far. Rows that are already listed stay in the list.
        /// </summary>
        private void buttonStop_Click(object sender, EventArgs e)
        {
            SearchImage.Visible = false;
            if (searchThread != null)
            {
                searchThread.Abort();
            }
            buttonSearch.Enabled = true;
            if (searchResultList.Count > 0)
            {
                MessageBox.Show(searchResultList.Count.ToString() + " Messages Found!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("No Results Found!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void buttonStop_MouseEnter(object sender, EventArgs e)
        {
            buttonStop.BackColor = Color.FromArgb(67, 130, 197);
            buttonStop.ForeColor = Color.White;
        }

        private void buttonStop_MouseLeave(object sender, EventArgs e)
        {
            buttonStop.BackColor = Color.White;
            buttonStop.ForeColor = Color.FromArgb(67, 130, 197);
        }

        /// <summary>
        /// Clears the criteria, the results and the tree checks. The radio choice is kept, so the
        /// same input box stays enabled.
        /// </summary>
        private void buttonNewSearch_Click(object sender, EventArgs e)
        {
            TO.Text = "";
            From.Text = "";
            Subject.Text = "";
            dateTimeBefore.ResetText();
            dateTimeAfter.ResetText();
            dateTimeOn.ResetText();
            // Both lists are cleared together, so a row that a stopped search still adds maps to
            // its own message.
            mailList.Items.Clear();
            searchResultList.Clear();
            if (searchThread != null)
            {
                searchThread.Abort();
            }
            buttonSearch.Enabled = true;
            // Unchecking each root and its folders clears the subtree through AfterCheck. A root
            // that is already unchecked raises no AfterCheck, so its folders are unchecked here.
            foreach (TreeNode node in treeViewSearch.Nodes)
            {
                node.Checked = false;
                foreach (TreeNode child in node.Nodes)
                {
                    child.Checked = false;
                }
            }
        }

        private void buttonNewSearch_MouseEnter(object sender, EventArgs e)
        {
            buttonNewSearch.BackColor = Color.FromArgb(67, 130, 197);
            buttonNewSearch.ForeColor = Color.White;
        }

        private void buttonNewSearch_MouseLeave(object sender, EventArgs e)
        {
            buttonNewSearch.BackColor = Color.White;
            buttonNewSearch.ForeColor = Color.FromArgb(67, 130, 197);
        }

        /// <summary>
        /// Sets Selected even when a node is unchecked, so callers reset it before use. Setting
        /// each child's Checked raises AfterCheck for that child too, so the whole subtree follows
        /// the node down to its leaves.
        /// </summary>
        private void treeViewSearch_AfterCheck(object sender, TreeViewEventArgs e)
        {
            SearchImage.Visible = false;
            Selected = true;
            // TrimEnd(trimChars) strips trailing digits, parentheses and spaces, so "Inbox (12)" is
            // recorded as "Inbox". A name that really ends in a digit loses it too, so "Project 2"
            // becomes "Project". The node currently shown at the top of the view is not recorded.
            if (e.Node != treeViewSearch.TopNode && !CheckedNodeList.Contains(e.Node.Text.TrimEnd(trimChars)))
            {
                CheckedNodeList.Add(e.Node.Text.TrimEnd(trimChars));
            }

            foreach (TreeNode childNode in e.Node.Nodes)
            {
                childNode.Checked = e.Node.Checked;
            }
        }

        /// <summary>
        /// Each radio handler enables only its own input. Because the radios form one group,
        /// choosing one option disables the input of the option that was chosen before.
        /// </summary>
        private void radioButtonTo_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonTo.Checked)
            {
                TO.Enabled = true;
            }
            else
            {
                TO.Enabled = false;
            }
        }

        private void radioButtonFrom_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonFrom.Checked)
            {
                From.Enabled = true;
            }
            else
            {
                From.Enabled = false;
            }
        }

        private void radioButtonSubject_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButtonSubject.Checked)
            {
                Subject.Enabled = true;
            }
            else
            {
                Subject.Enabled = false;
            }
        }

        /// <summary>
        /// Enables the before-date picker only while Received Before is chosen.
        /// </summary>
        private void receivedBefore_CheckedChanged(object sender, EventArgs e)
        {
            if (receivedBefore.Checked)
            {
                dateTimeBefore.Enabled = true;
            }
            else
            {
                dateTimeBefore.Enabled = false;
            }
        }

        /// <summary>
        /// Enables the after-date picker only while Received After is chosen.
        /// </summary>
        private void receivedAfter_CheckedChanged(object sender, EventArgs e)
        {
            if (receivedAfter.Checked)
            {
                dateTimeAfter.Enabled = true;
            }
            else
            {
                dateTimeAfter.Enabled = false;
            }
        }

        /// <summary>
        /// Enables the on-date picker only while Received On is chosen.
        /// </summary>
        private void receivedOn_CheckedChanged(object sender, EventArgs e)
        {
            if (receivedOn.Checked)
            {
                dateTimeOn.Enabled = true;
            }
            else
            {
                dateTimeOn.Enabled = false;
            }
        }

        /// <summary>
        /// Checks the license first and opens the activation dialog instead of saving when there is
        /// no license or it is a demo. With a full license, the selected row index picks the
        /// message from searchResultList, and MapiMessage.Save writes it to the chosen path.
        /// Nothing happens when no row is selected.
        /// </summary>
        private void saveAsMSGToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (tlli.MyLicense == null || tlli.MyLicense.IsDemo)
            {
                ActivateNow _ActivateNow = new ActivateNow();
                _ActivateNow.ShowDialog();
            }
            else if (mailList.SelectedItems.Count > 0)
            {
                MapiMessage item = searchResultList[mailList.Items.IndexOf(mailList.SelectedItems[0])];
                // Export names its files the same way.
                saveFileDialog.FileName = ExportSelected.FileName(item);
                saveFileDialog.Filter = ".msg|*.msg";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    item.Save(saveFileDialog.FileName);
                }
            }
        }

        private void btnCancel_MouseEnter(object sender, EventArgs e)
        {
            btnCancel.BackColor = Color.FromArgb(67, 130, 197);
            btnCancel.ForeColor = Color.White;
        }

        private void btnCancel_MouseLeave(object sender, EventArgs e)
        {
            btnCancel.BackColor = Color.White;
            btnCancel.ForeColor = Color.FromArgb(67, 130, 197);
        }

        /// <summary>
        /// Setting DialogResult on a form shown with ShowDialog closes the form with Cancel.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void btnExport_MouseEnter(object sender, EventArgs e)
        {
            btnExport.BackColor = Color.FromArgb(67, 130, 197);
            btnExport.ForeColor = Color.White;
        }

        private void btnExport_MouseLeave(object sender, EventArgs e)
        {
            btnExport.BackColor = Color.White;
            btnExport.ForeColor = Color.FromArgb(67, 130, 197);
        }

        /// <summary>
        /// The button stays disabled while the export dialog is open. Checked row indexes are also
        /// indexes into searchResultList, so the checked messages are collected in row order.
        /// Exceptions are swallowed and the button is re-enabled afterwards.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            btnExport.Enabled = false;
            try
            {
            if (mailList.CheckedItems.Count <= 0)
            {
                MessageBox.Show("Please Select Atleast One Message To Export!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (searchResultList.Count <= 0)
            {
                MessageBox.Show("No Messages to Export!", "Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {                    
                List<MapiMessage> items = new List<MapiMessage>();
                foreach (int item in this.mailList.CheckedIndices)
                {
                    items.Add(searchResultList[item]);
                }
                ExportSelected _ExportSelected = new ExportSelected(items);
                _ExportSelected.ShowDialog();
            }
            }

            catch(Exception)
            { }
            btnExport.Enabled = true;
        }

        /// <summary>
        /// Copies the Select All state onto every row, so unticking it unchecks all rows as well.
        /// </summary>
        private void checkBoxSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            foreach (ListViewItem item in mailList.Items)
            {
                item.Checked = checkBoxSelectAll.Checked;
            }
        }

        /// <summary>
        /// A depth-first search that stops descending at a checked node. It only ever sets Selected
        /// to true. For example, with an unchecked root, an unchecked child and a checked
        /// grandchild, it sets Selected to true. With nothing checked it leaves Selected as it was.
        /// </summary>
        private void IsNodeSelected(TreeNode Node)
        {
            if (Node.Checked)
            {
                Selected = true;
            }
            else if (Node.Nodes.Count > 0)
            {
                foreach (TreeNode child in Node.Nodes)
                {
                    IsNodeSelected(child);
                }
            }
        }
    }
}
