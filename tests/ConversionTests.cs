using System;
using System.IO;
using System.Linq;
using System.Text;
using Aspose.Email.Clients.Exchange.WebService;
using Aspose.Email.Mapi;
using Xunit;

namespace JalviNix.Tests
{
    public class ConversionTests
    {
        static string Text(MapiAttachment attachment) => Encoding.UTF8.GetString(attachment.Content);

        [Fact]
        public void MimeMailGoesThroughTheMimeWalkAndTakesItsFilesFromTheFileItems()
        {
            MapiMessage message = Samples.Utility().ToMapiMessage(Samples.Document(Samples.Mail, "Inbox", 1));

            Assert.Equal("Quarterly report", message.Subject);
            Assert.Equal("Bob Jones", message.SenderName);
            Assert.Equal("bob@example.com", message.SenderEmailAddress);
            Assert.Equal("Ann Smith", message.DisplayTo);
            Assert.Equal(new DateTime(2026, 3, 2, 9, 15, 0, DateTimeKind.Utc), message.DeliveryTime.ToUniversalTime());
            Assert.StartsWith("Hi Ann, the quarterly report is attached.", message.Body);
            Assert.Equal("<p>Hi Ann, the <b>quarterly report</b> is attached.</p>", message.BodyHtml.Trim());
            Assert.Equal("report.txt", message.Attachments.Single().DisplayName);
            Assert.StartsWith("Quarterly report\nRevenue: 120", Text(message.Attachments[0]));
            Assert.Equal(MapiMessageFlags.MSGFLAG_READ | MapiMessageFlags.MSGFLAG_HASATTACH, message.Flags);

            // A file name out of ASCII is kept as it is.
            MapiMessage cafe = Samples.Utility().ToMapiMessage(Samples.Document(
                "<item name='Body'><mime>Subject: Menu\r\nContent-Type: text/plain\r\n\r\nSee the menu.</mime></item>"
                + "<item name='$FILE'><object><file name='café.txt'><filedata>eA==</filedata></file></object></item>"));
            Assert.Equal("café.txt", cafe.Attachments.Single().DisplayName);
        }

        [Fact]
        public void RichTextMailGoesThroughTheDxlPath()
        {
            MapiMessage message = Samples.Utility().ToMapiMessage(Samples.Document(Samples.Mail, "Inbox", 2));

            Assert.Equal("Site photos", message.Subject);
            Assert.Equal("Carol White", message.SenderName);
            Assert.Equal("carol@example.com", message.SenderEmailAddress);
            Assert.Equal("ann@example.com; Dave Brown@OU=Sales.Example", message.DisplayTo);
            Assert.Equal("bob@example.com", message.DisplayCc);
            Assert.Equal(new DateTime(2026, 3, 5, 14, 30, 0), message.DeliveryTime);
            Assert.Contains("here is the photo of the site: <picture><img src=\"cid:M20\" /></picture>", message.BodyHtml);
            Assert.Contains("<a href=\"https://example.com/site\"> (Web-Page)the site page</a>", message.BodyHtml);
            Assert.Equal(new[] { "notes.txt", "M20" }, message.Attachments.Select(a => a.DisplayName));
            Assert.Equal(Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw=="), message.Attachments[1].Content);
            Assert.Equal(MapiMessageFlags.MSGFLAG_ORIGIN_INTERNET | MapiMessageFlags.MSGFLAG_HASATTACH, message.Flags);
        }

        [Fact]
        public void DxlPathRulesForSenderDateAndAttachmentNames()
        {
            string outside = Convert.ToBase64String(Encoding.UTF8.GetBytes("x"));
            MapiMessage message = Samples.Utility().ToMapiMessage(Samples.Document(
                "<item name='From'><text>CN=Carol White/OU=Sales/O=Example</text></item>"
                + "<item name='SendTo'><text>ann@example.com</text></item>"
                + "<item name='PostedDate'><datetime>20260115T100000,00</datetime></item>"
                + "<item name='$File'><object><file name='../outside.txt'><filedata>" + outside + "</filedata></file>"
                + "<file name='inside.txt'><filedata>" + outside + "</filedata></file></object></item>"
                + "<item name='Subject'><text>Links</text></item>"
                + "<item name='Body'><richtext><font>See <urllink><link href='notes://db/doc' targets='NotesDocument'/>the plan</urllink>"
                + " and <attachment>a part with no title</attachment></font></richtext></item>"));

            // With no INetFrom, the From text loses CN= and has /O= made a dot, and no @ is put in.
            Assert.Equal("Carol White/OU=Sales.Example", message.SenderEmailAddress);
            // Without DeliveredDate the PostedDate is the date.
            Assert.Equal(new DateTime(2026, 1, 15, 10, 0, 0), message.DeliveryTime);
            // A name that resolves outside the temp folder is skipped.
            Assert.Equal("inside.txt", message.Attachments.Single().DisplayName);
            // An attachment element with no title costs the mail nothing, and a Notes link keeps
            // its target and label.
            Assert.Equal("Links", message.Subject);
            Assert.Contains("<a href=\"notes://db/doc\">(Notes Document)the plan</a>", message.BodyHtml);
            // The last MIME block of a form attachment is read to the end of its text.
            MapiMessage form = Samples.Utility().ToMapiMessage(Samples.Document("<item name='Body'><richtext><font><attachment title='Form'><a>Content-Type: image/gif&#13;&#10;"
                + "Content-Disposition: inline; file-name=gif&#13;&#10;Encoding-Type: base64 &lt;P1&gt;&#13;&#10;&#13;&#10;eA==&#13;&#10;&#13;&#10;</a></attachment></font></richtext></item>"));
            Assert.Equal("x", Text(form.Attachments.Single()));
        }

        [Fact]
        public void ContactConvertsToAContactItemAndToAContactMessage()
        {
            MapiContact contact = Samples.Utility().ToMapiContactItem(Samples.Document(Samples.Mail, "Contacts", 1));
            MapiMessage message = Samples.Utility().ToMapiContact(Samples.Document(Samples.Mail, "Contacts", 1));

            Assert.Equal("Frank Miller", contact.NameInfo.DisplayName);
            Assert.Equal("Miller & Sons", contact.ProfessionalInfo.CompanyName);
            Assert.Equal("+1 555 0100", contact.Telephones.BusinessTelephoneNumber);
            Assert.Equal("Springfield", contact.PhysicalAddresses.WorkAddress.City);
            Assert.Equal(new DateTime(1980, 4, 12), contact.Events.Birthday);
            Assert.Equal("frank@example.com", contact.ElectronicAddresses.Email1.EmailAddress);
            Assert.Equal("card.txt", contact.Attachments.Single().DisplayName);
            Assert.Equal("IPM.Contact", message.MessageClass);
            Assert.Equal("Frank Miller", message.Subject);
            Assert.Equal("Frank Miller, Miller & Sons\n", Text(message.Attachments.Single()));
            // Without a salutation the display name is still read.
            Assert.Equal("Gus Green", Samples.Utility().ToMapiContact(Samples.Document("<item name='DisplayName'><text>Gus Green</text></item>")).Subject);
        }

        [Fact]
        public void CalendarEntryConvertsToACalendarItemAndToAMeetingMessage()
        {
            MapiCalendar calendar = Samples.Utility().ToMapiCalendarItem(Samples.Document(Samples.Mail, "Calendar", 1));
            MapiMessage message = Samples.Utility().ToMapiCalendar(Samples.Document(Samples.Mail, "Calendar", 1));

            Assert.Equal("IPM.SAMC.Microsoft Schedule.Meeting.Request", calendar.MessageClass);
            Assert.Equal("Project kickoff", calendar.Subject);
            Assert.Equal("Room 4", calendar.Location);
            Assert.Equal(new DateTime(2026, 3, 10, 10, 0, 0).ToUniversalTime(), calendar.StartDate);
            Assert.Equal("agenda.txt", calendar.Attachments.Single().DisplayName);
            // The organizer "CN=Ann Smith/O=Example" is written as an address.
            MemoryStream saved = new MemoryStream();
            calendar.Save(saved, Aspose.Email.Calendar.AppointmentSaveFormat.Msg);
            saved.Position = 0;
            Assert.Equal("Ann Smith@Example", MapiMessage.FromStream(saved).SenderEmailAddress);
            Assert.Equal("MEETING REQ", message.MessageClass);
            Assert.Equal("Project kickoff", message.Subject);
            Assert.Equal("Ann Smith@Example", message.SenderEmailAddress);
            Assert.Equal("bob@example.com; carol@example.com", message.DisplayTo);
            Assert.Equal("dave@example.com", message.DisplayCc);
            Assert.Equal("Kickoff of the new project.", message.Body);
            Assert.Equal(MapiMessageFlags.MSGFLAG_SUBMIT | MapiMessageFlags.MSGFLAG_HASATTACH, message.Flags);
            Assert.Equal("agenda.txt", message.Attachments.Single().DisplayName);
        }

        [Fact]
        public void ReminderIsSetOnlyWhenAlarmIsTrue()
        {
            MapiCalendar alarmed = Samples.Utility().ToMapiCalendarItem(Samples.Document(Samples.Mail, "Calendar", 1));
            MapiCalendar quiet = Samples.Utility().ToMapiCalendarItem(Samples.Document(Samples.Mail, "Calendar", 2));

            Assert.True(alarmed.ReminderSet);
            Assert.Equal(-15, alarmed.ReminderDelta);
            Assert.False(quiet.ReminderSet);
            Assert.Equal("IPM.SAMC.Microsoft Schedule.Meeting.Canceled", quiet.MessageClass);
        }

        [Fact]
        public void RepeatingEntryTakesTheNextInstanceForEachLaterDocumentOfItsSeries()
        {
            NordeLix.NSFUtility utility = Samples.Utility();
            // The item names and the repeat value are the code's own "<unreadable-N>" strings.
            Func<string, string> name = n => System.Security.SecurityElement.Escape("<unreadable-" + n + ">");
            string dates = "<datetimelist><datetime>20260302T{0}0000,00</datetime><datetime>20260309T{0}0000,00</datetime></datetimelist>";
            Domino.NotesDocument entry = Samples.Document(
                "<item name='" + name("2") + "'><text>Weekly</text></item>"
                + "<item name='" + name("7") + "'><text>" + name("8") + "</text></item>"
                + "<item name='" + name("6") + "'>" + string.Format(dates, "09") + "</item>"
                + "<item name='" + name("4") + "'>" + string.Format(dates, "09") + "</item>"
                + "<item name='" + name("5") + "'>" + string.Format(dates, "10") + "</item>"
                + "<item name='$BusyTimeType'><text>8</text></item><item name='Categories'><textlist><text>Team</text><text>Weekly</text></textlist></item>"
                + "<item name='StartDateTime'>" + string.Format(dates, "09") + "</item><item name='EndDateTime'>" + string.Format(dates, "10") + "</item>");

            MapiCalendar first = utility.ToCalendar(entry);
            MapiCalendar second = utility.ToCalendar(entry);

            Assert.Equal(new DateTime(2026, 3, 2, 9, 0, 0).ToUniversalTime(), first.StartDate);
            Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0).ToUniversalTime(), first.EndDate);
            Assert.Equal(new DateTime(2026, 3, 9, 9, 0, 0).ToUniversalTime(), second.StartDate);
            Assert.Equal(new DateTime(2026, 3, 9, 10, 0, 0).ToUniversalTime(), second.EndDate);
            Assert.StartsWith("Weekly", first.Subject);

            // The calendar item takes the raw first start, whose list text does not parse as one
            // date, and moves each later document of the series on by a day.
            MapiCalendar firstItem = utility.ToMapiCalendarItem(entry);
            MapiCalendar secondItem = utility.ToMapiCalendarItem(entry);
            Assert.Equal(new DateTime(2026, 3, 2, 9, 0, 0), firstItem.StartDate);
            Assert.Equal(new DateTime(2026, 3, 3, 10, 0, 0), secondItem.EndDate);
            Assert.Equal(new[] { "Team", "Weekly" }, firstItem.Categories);
        }

        [Fact]
        public void NotebookEntryConvertsToANoteItemAndToANoteMessage()
        {
            MapiNote note = Samples.Utility().ToMapiNoteItem(Samples.Document(Samples.Notebook, "Journal", 1));
            MapiMessage message = Samples.Utility().ToMapiNote(Samples.Document(Samples.Notebook, "Journal", 1));

            Assert.Equal("Ideas for the new office", note.Subject);
            Assert.Equal("More light, fewer meetings.", note.Body);
            Assert.Equal(new[] { "Ideas" }, note.Categories);
            Assert.Equal(new DateTime(2026, 3, 1, 8, 0, 0).ToUniversalTime(), note.CreationDate);
            Assert.Equal("IPM.StickyNote", message.MessageClass);
            Assert.Equal("Ideas for the new office", message.Subject);
            Assert.Equal("More light, fewer meetings.", message.Body);
            Assert.Equal("Sketch of the new layout\n", Text(message.Attachments.Single()));
        }

        [Fact]
        public void ToDoConvertsToATaskItemATaskMessageAndAnExchangeTask()
        {
            MapiTask task = Samples.Utility().ToMapiTaskItem(Samples.Document(Samples.Mail, "To do's", 1));
            MapiMessage message = Samples.Utility().ToMapiTask(Samples.Document(Samples.Mail, "To do's", 1));
            ExchangeTask exchangeTask = Samples.Utility().ToMapiETask(Samples.Document(Samples.Mail, "To do's", 1));

            Assert.Equal("Send the report", task.Subject);
            Assert.Equal(new DateTime(2026, 3, 6, 17, 0, 0).ToUniversalTime(), task.DueDate);
            Assert.Equal(MapiTaskStatus.InProgress, task.Status);
            Assert.Equal("Work", task.Categories[0]);
            Assert.Equal("report.txt", task.Attachments.Single().DisplayName);
            Assert.Equal("IPM.Task", message.MessageClass);
            Assert.Equal("Send the report", message.Subject);
            Assert.Equal("Send the quarterly report to Bob.", message.Body);
            Assert.Equal("report.txt", message.Attachments.Single().DisplayName);
            Assert.Equal("Send the report", exchangeTask.Subject);
            Assert.Equal(new DateTime(2026, 3, 2, 9, 0, 0).ToUniversalTime(), exchangeTask.StartDate);
            Assert.Equal(ExchangeTaskStatus.NotStarted, exchangeTask.Status);
            Assert.Equal("report.txt", exchangeTask.Attachments.Single().Name);
            Assert.StartsWith("Quarterly report\nRevenue: 120", Encoding.UTF8.GetString(exchangeTask.Attachments[0].Content));
            Assert.Equal(MapiTaskStatus.Completed, Samples.Utility().ToMapiTaskItem(Samples.Document("<item name='TaskComplete'><text>1</text></item>")).Status);
        }
    }
}
