// Replacement for Aspose.Email (paid, not served here): the members the project calls, written
// from its callers. MailMessage.Load hands the MIME text on to MimeKit. The MAPI items are in
// Aspose.Email.Mapi.cs and their MSG files in Msg.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;

namespace Aspose.Email
{
    /// <summary>An internet mail. From, To, CC and Bcc hold addresses as text, for example
    /// "Ann Smith &lt;ann@acme.com&gt;, bob@acme.com".</summary>
    public class MailMessage : IDisposable
    {
        public string Subject { get; set; } = "";
        public string From { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string Bcc { get; set; }
        public DateTime Date { get; set; }
        public string Body { get; set; } = "";
        public string HtmlBody { get; set; } = "";
        public List<Attachment> Attachments { get; } = new List<Attachment>();
        public List<LinkedResource> LinkedResources { get; } = new List<LinkedResource>();

        /// <summary>Set from a "Status" header with R in it, the read mark mail stores keep.</summary>
        internal bool IsRead { get; set; }

        public void AddAttachment(Attachment attachment)
        {
            Attachments.Add(attachment);
        }

        public static MailMessage Load(Stream stream)
        {
            MimeMessage mime = MimeMessage.Load(stream);
            MailMessage mail = new MailMessage
            {
                Subject = mime.Subject ?? "",
                From = mime.From.ToString(),
                To = mime.To.ToString(),
                CC = mime.Cc.ToString(),
                Bcc = mime.Bcc.ToString(),
                Date = mime.Date == DateTimeOffset.MinValue ? default(DateTime) : mime.Date.LocalDateTime,
                Body = mime.TextBody ?? "",
                HtmlBody = mime.HtmlBody ?? "",
                IsRead = (mime.Headers["Status"] ?? "").Contains("R"),
            };
            foreach (MimePart part in mime.Attachments.OfType<MimePart>())
            {
                using (MemoryStream content = new MemoryStream())
                {
                    part.Content.DecodeTo(content);
                    mail.Attachments.Add(new Attachment(part.FileName, content.ToArray()));
                }
            }
            return mail;
        }

        public void Dispose() { }
    }

    public class Attachment
    {
        /// <summary>Reads the file now; the attachment is named after it.</summary>
        public Attachment(string path) : this(Path.GetFileName(path), File.ReadAllBytes(path)) { }

        internal Attachment(string name, byte[] content)
        {
            Name = name;
            Content = content;
        }

        public string Name { get; }

        internal byte[] Content { get; }

        /// <summary>Reads the stream now, from its current position.</summary>
        public Attachment(Stream contentStream, string name) : this(name, Mapi.Msg.ReadToEnd(contentStream)) { }
    }

    /// <summary>An inline resource such as a picture, referred to from the HTML body as
    /// "cid:" + ContentId.</summary>
    public class LinkedResource
    {
        public LinkedResource(Stream stream, string mediaType)
        {
            Content = Mapi.Msg.ReadToEnd(stream);
            MediaType = mediaType;
        }

        public string ContentId { get; set; }

        internal byte[] Content { get; }

        internal string MediaType { get; }
    }
}

namespace Aspose.Email.Calendar
{
    public enum AppointmentSaveFormat { Msg }
}

namespace Aspose.Email.Clients.Exchange.WebService
{
    public enum ExchangeTaskStatus { NotStarted }

    /// <summary>A task as an Exchange server holds it (only the data; no server is called).</summary>
    public class ExchangeTask
    {
        public string Subject { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public ExchangeTaskStatus Status { get; set; }
        public List<Attachment> Attachments { get; } = new List<Attachment>();
    }
}
