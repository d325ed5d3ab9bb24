/*
 * Checks that Program.BuildTree makes one top-level node per database file with a child per view,
 * and that NotesViewComparer sorts views by name, then by creation time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Domino;
using Xunit;

namespace JalviNix.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheTreeHasARootPerDatabaseAndItsViewsInComparerOrder()
        {
            TreeView tree = Program.BuildTree(new[] { Samples.Mail, Samples.Notebook });

            // Roots follow the order of the files given, each labelled with its database title.
            Assert.Equal(new[] { "Ann Smith's Mail", "Ann Smith's Notebook" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
            TreeNode root = tree.Nodes[0];
            // A root has an empty Name, while its Tag still holds the file and the title.
            Assert.Equal("", root.Name);
            Assert.Equal(Samples.Mail, ((NSFInfo)root.Tag).File);
            Assert.Equal("Ann Smith's Mail", ((NSFInfo)root.Tag).Title);
            Assert.Equal(new[] { "Calendar", "Contacts", "Inbox", "Sent", "To do's" }, root.Nodes.Cast<TreeNode>().Select(n => n.Name));
            Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.Equal(n.Name, n.Text));
            // Every view node's Tag points back to its root's file.
            Assert.All(root.Nodes.Cast<TreeNode>(), n => Assert.Equal(Samples.Mail, ((NSFInfo)n.Tag).File));
        }

        [Fact]
        public void ViewsOfOneNameAreOrderedByTheirCreation()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<database title='T'>"
                + "<view name='Inbox'><noteinfo><created><datetime>20250301T000000,00</datetime></created></noteinfo></view>"
                + "<view name='Archive'><noteinfo><created><datetime>20250401T000000,00</datetime></created></noteinfo></view>"
                + "<view name='Inbox'><noteinfo><created><datetime>20240301T000000,00</datetime></created></noteinfo></view></database>");
            // Views is cast to an object array before each entry is cast to NotesView.
            NotesView[] views = ((object[])new NotesSession().GetDatabase("", file, false).Views).Cast<NotesView>().ToArray();

            Array.Sort(views, new NotesViewComparer());

            Assert.Equal(new[] { "Archive", "Inbox", "Inbox" }, views.Select(v => v.Name));
            // The Inbox views were written 2025 then 2024; sorting puts 2024 first, so creation
            // time breaks name ties.
            Assert.Equal(new[] { 2025, 2024, 2025 }, views.Select(v => ((DateTime)v.Created).Year));
        }
    }
}
