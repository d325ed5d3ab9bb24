using System.Windows.Forms;
using Aspose.Email.Mapi;

namespace JalviNix
{
    /// <summary>
    /// Shows one message read-only: its sender, recipients, subject, date, text body (its HTML
    /// where it has no text body) and the names of its attachments.
    /// </summary>
    public partial class Mail : Form
    {
        public Mail(MapiMessage message)
        {
            InitializeComponent();
            Text = message.Subject;
            textFrom.Text = message.SenderName + "<" + message.SenderEmailAddress + ">";
            textTo.Text = message.DisplayTo;
            textSubject.Text = message.Subject;
            textDate.Text = message.DeliveryTime.ToLongDateString() + " " + message.DeliveryTime.ToLongTimeString();
            textBody.Text = string.IsNullOrEmpty(message.Body) ? message.BodyHtml : message.Body;
            foreach (MapiAttachment attachment in message.Attachments)
            {
                listAttachments.Items.Add(attachment.DisplayName);
            }
        }
    }
}
