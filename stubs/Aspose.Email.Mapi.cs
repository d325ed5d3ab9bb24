// Replacement for Aspose.Email's MAPI items (paid, not served here): the members the project
// calls, written from its callers. Each item is saved as a real Outlook MSG file (Msg.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.Calendar;
using MimeKit;

namespace Aspose.Email.Mapi
{
    /// <summary>The MAPI message flags (PidTagMessageFlags).</summary>
    [Flags]
    public enum MapiMessageFlags
    {
        MSGFLAG_READ = 0x1,
        MSGFLAG_SUBMIT = 0x4,
        MSGFLAG_HASATTACH = 0x10,
        MSGFLAG_EVERREAD = 0x400,
        MSGFLAG_ORIGIN_INTERNET = 0x2000,
    }

    public enum MapiRecipientType { MAPI_TO = 1, MAPI_CC = 2, MAPI_BCC = 3 }

    /// <summary>
    /// Only Msg exists in this stub; Aspose.Email's ContactSaveFormat also offers VCard, so a
    /// contact here can only be saved as an MSG file.
    /// </summary>
    public enum ContactSaveFormat { Msg }

    public enum NoteSaveFormat { Msg }

    public enum TaskSaveFormat { Msg }

    public enum MapiTaskStatus { NotStarted, InProgress, Completed }

    public class MapiRecipient
    {
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        public MapiRecipientType RecipientType { get; set; }
    }

    public class MapiRecipientCollection : List<MapiRecipient>
    {
        public void Add(string emailAddress, string displayName, MapiRecipientType recipientType)
        {
            Add(new MapiRecipient { EmailAddress = emailAddress, DisplayName = displayName, RecipientType = recipientType });
        }

        /// <summary>Each address of a list such as "Ann &lt;ann@acme.com&gt;, bob@acme.com"; a
        /// part that is no address is kept as it is written.</summary>
        internal void AddList(string addresses, MapiRecipientType recipientType)
        {
            if (string.IsNullOrWhiteSpace(addresses))
            {
                return;
            }
            IEnumerable<string> parts = InternetAddressList.TryParse(addresses, out InternetAddressList list)
                ? list.Mailboxes.Select(m => m.ToString())
                : addresses.Split(',', ';').Where(p => p.Trim() != "");
            foreach (string part in parts)
            {
                MapiMessage.ParseAddress(part, out string name, out string address);
                Add(address, name, recipientType);
            }
        }

        /// <summary>The display names (else the addresses) of one type, as PidTagDisplayTo shows.</summary>
        internal string Display(MapiRecipientType recipientType)
        {
            return string.Join("; ", this.Where(r => r.RecipientType == recipientType).Select(r => string.IsNullOrEmpty(r.DisplayName) ? r.EmailAddress : r.DisplayName));
        }
    }

    public class MapiAttachment
    {
        public string DisplayName { get; set; }
        public byte[] Content { get; set; }

        /// <summary>Set on an inline picture that the HTML body shows as "cid:" + ContentId.</summary>
        internal string ContentId { get; set; }

        internal string MimeTag { get; set; }
    }

    public class MapiAttachmentCollection : List<MapiAttachment>
    {
        public void Add(string name, byte[] data)
        {
            Add(new MapiAttachment { DisplayName = name, Content = data });
        }
    }

    /// <summary>Category names by position; setting a position past the end makes room for it.</summary>
    public class MapiCategories : List<string>
    {
        public new string this[int index]
        {
            get { return base[index]; }
            set
            {
                while (Count <= index)
                {
                    Add(null);
                }
                base[index] = value;
            }
        }
    }

    /// <summary>What every MAPI item has, and the properties it writes to its MSG file.</summary>
    public abstract class MapiMessageItemBase
    {
        protected MapiMessageItemBase(string messageClass)
        {
            MessageClass = messageClass;
        }

        private MapiMessageFlags flags;

        public string MessageClass { get; internal set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>The flags set, with the has-attachment flag as MAPI derives it: set while
        /// there are attachments other than inline pictures.</summary>
        public MapiMessageFlags Flags
        {
            get { return flags | (HasAttachments ? MapiMessageFlags.MSGFLAG_HASATTACH : 0); }
            internal set { flags = value; }
        }
        public MapiAttachmentCollection Attachments { get; } = new MapiAttachmentCollection();

        /// <summary>Adds the given flags to those already set.</summary>
        public void SetMessageFlags(MapiMessageFlags flags)
        {
            this.flags |= flags;
        }

        internal virtual MapiRecipientCollection Recipients => new MapiRecipientCollection();

        /// <summary>Attachments other than inline pictures.</summary>
        private bool HasAttachments => Attachments.Any(a => a.ContentId == null);

        /// <summary>Property id (MS-OXPROPS) and value; the value's type gives the property type.</summary>
        internal virtual Dictionary<ushort, object> Properties()
        {
            return new Dictionary<ushort, object>
            {
                [0x001A] = MessageClass,
                [0x0037] = Subject,
                [0x1000] = Body,
                [0x0E07] = (int)Flags,
                [0x0E1B] = HasAttachments,
                [0x0E04] = Recipients.Display(MapiRecipientType.MAPI_TO),
                [0x0E03] = Recipients.Display(MapiRecipientType.MAPI_CC),
                [0x0E02] = Recipients.Display(MapiRecipientType.MAPI_BCC),
                [0x340D] = 0x00040000,
            };
        }
    }

    public class MapiMessage : MapiMessageItemBase
    {
        private readonly MapiRecipientCollection recipients = new MapiRecipientCollection();

        public MapiMessage() : base("IPM.Note") { }

        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string DisplayTo { get; set; }
        public string DisplayCc { get; set; }
        public string DisplayBcc { get; set; }
        public string BodyHtml { get; set; }
        public DateTime DeliveryTime { get; set; }
        public DateTime ClientSubmitTime { get; set; }

        /// <summary>
        /// Recipients is internal in this stub, while Aspose.Email exposes MapiMessage.Recipients
        /// publicly, so code outside this assembly cannot read or add recipients here; a message's
        /// recipients come only from FromMailMessage.
        /// </summary>
        internal override MapiRecipientCollection Recipients => recipients;

        internal override Dictionary<ushort, object> Properties()
        {
            Dictionary<ushort, object> properties = base.Properties();
            properties[0x0E04] = DisplayTo;
            properties[0x0E03] = DisplayCc;
            properties[0x0E02] = DisplayBcc;
            properties[0x1013] = BodyHtml == null ? null : System.Text.Encoding.UTF8.GetBytes(BodyHtml);
            properties[0x0C1A] = SenderName;
            properties[0x0C1F] = SenderEmailAddress;
            properties[0x0042] = SenderName;
            properties[0x0E06] = DeliveryTime;
            properties[0x0039] = ClientSubmitTime;
            return properties;
        }

        public static MapiMessage FromMailMessage(MailMessage mail)
        {
            MapiMessage message = new MapiMessage
            {
                Subject = mail.Subject,
                Body = mail.Body,
                BodyHtml = string.IsNullOrEmpty(mail.HtmlBody) ? null : mail.HtmlBody,
                DeliveryTime = mail.Date,
                ClientSubmitTime = mail.Date,
            };
            ParseAddress(mail.From, out string name, out string address);
            message.SenderName = name;
            message.SenderEmailAddress = address;
            message.recipients.AddList(mail.To, MapiRecipientType.MAPI_TO);
            message.recipients.AddList(mail.CC, MapiRecipientType.MAPI_CC);
            message.recipients.AddList(mail.Bcc, MapiRecipientType.MAPI_BCC);
            message.DisplayTo = message.recipients.Display(MapiRecipientType.MAPI_TO);
            message.DisplayCc = message.recipients.Display(MapiRecipientType.MAPI_CC);
            message.DisplayBcc = message.recipients.Display(MapiRecipientType.MAPI_BCC);
            foreach (Attachment attachment in mail.Attachments)
            {
                message.Attachments.Add(attachment.Name, attachment.Content);
            }
            foreach (LinkedResource resource in mail.LinkedResources)
            {
                message.Attachments.Add(new MapiAttachment { DisplayName = resource.ContentId, Content = resource.Content, ContentId = resource.ContentId, MimeTag = resource.MediaType });
            }
            message.Flags = mail.IsRead ? MapiMessageFlags.MSGFLAG_READ : 0;
            return message;
        }

        /// <summary>Splits "Name &lt;address&gt;" into its parts; the name is null where there is
        /// none, and text that is no address is taken whole as the address.</summary>
        internal static void ParseAddress(string text, out string name, out string address)
        {
            name = null;
            address = text;
            if (!string.IsNullOrWhiteSpace(text) && MailboxAddress.TryParse(text, out MailboxAddress mailbox))
            {
                name = string.IsNullOrEmpty(mailbox.Name) ? null : mailbox.Name;
                address = mailbox.Address;
            }
        }

        public void Save(string path)
        {
            using (FileStream file = File.Create(path))
            {
                Msg.Write(file, this);
            }
        }

        public static MapiMessage FromStream(Stream stream)
        {
            return Msg.Read(stream);
        }
    }

    public class MapiCalendar : MapiMessageItemBase
    {
        private readonly string organizer;
        private readonly MapiRecipientCollection attendees;

        public MapiCalendar() : base("IPM.Appointment") { }

        public MapiCalendar(string location, string subject, string messageClass, DateTime startDate, DateTime endDate) : base(messageClass)
        {
            Location = location;
            Subject = subject;
            StartDate = startDate;
            EndDate = endDate;
        }

        public MapiCalendar(string location, string subject, string messageClass, DateTime startDate, DateTime endDate, string organizer, MapiRecipientCollection attendees)
            : this(location, subject, messageClass, startDate, endDate)
        {
            this.organizer = organizer;
            this.attendees = attendees;
        }

        public string Location { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsAllDay { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderDelta { get; set; }
        public string ReminderFileParameter { get; set; }
        public int Sequence { get; set; }
        public string Uid { get; set; }
        public string[] Categories { get; set; }

        internal override MapiRecipientCollection Recipients => attendees ?? base.Recipients;

        internal override Dictionary<ushort, object> Properties()
        {
            Dictionary<ushort, object> properties = base.Properties();
            properties[0x0060] = StartDate;
            properties[0x0061] = EndDate;
            properties[0x0C1F] = organizer;
            return properties;
        }

        /// <summary>
        /// Save writes an MSG file whatever format is passed; Aspose.Email's MapiCalendar.Save
        /// writes the format asked for, such as an iCalendar file for AppointmentSaveFormat.Ics.
        /// </summary>
        public void Save(Stream stream, AppointmentSaveFormat format)
        {
            Msg.Write(stream, this);
        }
    }

    public class MapiNote : MapiMessageItemBase
    {
        public MapiNote() : base("IPM.StickyNote") { }

        public DateTime CreationDate { get; set; }
        public MapiCategories Categories { get; } = new MapiCategories();

        internal override Dictionary<ushort, object> Properties()
        {
            Dictionary<ushort, object> properties = base.Properties();
            properties[0x3007] = CreationDate;
            return properties;
        }

        public void Save(Stream stream, NoteSaveFormat format)
        {
            Msg.Write(stream, this);
        }
    }

    public class MapiTask : MapiMessageItemBase
    {
        public MapiTask() : base("IPM.Task") { }

        public DateTime StartDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime DateCompleted { get; set; }
        public MapiTaskStatus Status { get; set; }
        public MapiCategories Categories { get; } = new MapiCategories();

        internal override Dictionary<ushort, object> Properties()
        {
            Dictionary<ushort, object> properties = base.Properties();
            properties[0x0060] = StartDate;
            properties[0x0061] = DueDate;
            return properties;
        }

        public void Save(Stream stream, TaskSaveFormat format)
        {
            Msg.Write(stream, this);
        }
    }

    public class MapiContact : MapiMessageItemBase
    {
        public MapiContact() : base("IPM.Contact") { }

        public MapiContactNamePropertySet NameInfo { get; } = new MapiContactNamePropertySet();
        public MapiContactProfessionalPropertySet ProfessionalInfo { get; } = new MapiContactProfessionalPropertySet();
        public MapiContactPersonalInfoPropertySet PersonalInfo { get; } = new MapiContactPersonalInfoPropertySet();
        public MapiContactTelephonePropertySet Telephones { get; } = new MapiContactTelephonePropertySet();
        public MapiContactElectronicAddressPropertySet ElectronicAddresses { get; } = new MapiContactElectronicAddressPropertySet();
        public MapiContactPhysicalAddressPropertySet PhysicalAddresses { get; } = new MapiContactPhysicalAddressPropertySet();
        public MapiContactEventPropertySet Events { get; } = new MapiContactEventPropertySet();

        /// <summary>The contact's tagged properties; the subject is its display name.</summary>
        internal override Dictionary<ushort, object> Properties()
        {
            Dictionary<ushort, object> properties = base.Properties();
            properties[0x0037] = Subject ?? NameInfo.DisplayName;
            properties[0x3001] = NameInfo.DisplayName;
            properties[0x3A45] = NameInfo.DisplayNamePrefix;
            properties[0x3A06] = NameInfo.GivenName;
            properties[0x3A44] = NameInfo.MiddleName;
            properties[0x3A11] = NameInfo.Surname;
            properties[0x3A4F] = NameInfo.Nickname;
            properties[0x3A16] = ProfessionalInfo.CompanyName;
            properties[0x3A17] = ProfessionalInfo.Title;
            properties[0x3A18] = ProfessionalInfo.DepartmentName;
            properties[0x3A30] = ProfessionalInfo.Assistant;
            properties[0x3A4E] = ProfessionalInfo.ManagerName;
            properties[0x3A19] = PersonalInfo.Location;
            properties[0x3A48] = PersonalInfo.SpouseName;
            properties[0x3A50] = PersonalInfo.PersonalHomePage;
            properties[0x3A08] = Telephones.BusinessTelephoneNumber;
            properties[0x3A1A] = Telephones.PrimaryTelephoneNumber;
            properties[0x3A1C] = Telephones.MobileTelephoneNumber;
            properties[0x3A09] = Telephones.HomeTelephoneNumber;
            properties[0x3A1F] = Telephones.OtherTelephoneNumber;
            properties[0x3A21] = Telephones.PagerTelephoneNumber;
            properties[0x3A2E] = Telephones.AssistantTelephoneNumber;
            properties[0x3A2F] = Telephones.Home2TelephoneNumber;
            properties[0x3A24] = ElectronicAddresses.BusinessFax.FaxNumber;
            properties[0x3A25] = ElectronicAddresses.HomeFax.FaxNumber;
            properties[0x3003] = ElectronicAddresses.DefaultEmailAddress.EmailAddress;
            properties[0x3A29] = PhysicalAddresses.WorkAddress.Street;
            properties[0x3A27] = PhysicalAddresses.WorkAddress.City;
            properties[0x3A28] = PhysicalAddresses.WorkAddress.StateOrProvince;
            properties[0x3A2A] = PhysicalAddresses.WorkAddress.PostalCode;
            properties[0x3A26] = PhysicalAddresses.WorkAddress.Country;
            properties[0x3A5D] = PhysicalAddresses.HomeAddress.Street;
            properties[0x3A59] = PhysicalAddresses.HomeAddress.City;
            properties[0x3A5C] = PhysicalAddresses.HomeAddress.StateOrProvince;
            properties[0x3A5B] = PhysicalAddresses.HomeAddress.PostalCode;
            properties[0x3A5A] = PhysicalAddresses.HomeAddress.Country;
            properties[0x3A42] = Events.Birthday;
            properties[0x3A41] = Events.WeddingAnniversary;
            return properties;
        }

        public void Save(Stream stream, ContactSaveFormat format)
        {
            Msg.Write(stream, this);
        }
    }

    public class MapiContactNamePropertySet
    {
        public string DisplayName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string Nickname { get; set; }
    }

    public class MapiContactProfessionalPropertySet
    {
        public string CompanyName { get; set; }
        public string Title { get; set; }
        public string DepartmentName { get; set; }
        public string Assistant { get; set; }
        public string ManagerName { get; set; }
    }

    public class MapiContactPersonalInfoPropertySet
    {
        public string Location { get; set; }
        public string Notes { get; set; }
        public string SpouseName { get; set; }
        public string PersonalHomePage { get; set; }
    }

    public class MapiContactTelephonePropertySet
    {
        public string BusinessTelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string OtherTelephoneNumber { get; set; }
        public string PagerTelephoneNumber { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
    }

    public class MapiContactElectronicAddress
    {
        public string EmailAddress { get; set; }
        public string FaxNumber { get; set; }
    }

    public class MapiContactElectronicAddressPropertySet
    {
        public MapiContactElectronicAddress DefaultEmailAddress { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email1 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email2 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress Email3 { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress BusinessFax { get; } = new MapiContactElectronicAddress();
        public MapiContactElectronicAddress HomeFax { get; } = new MapiContactElectronicAddress();
        public bool UseAutocomplete { get; set; }
    }

    public class MapiContactPhysicalAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Address { get; set; }
    }

    public class MapiContactPhysicalAddressPropertySet
    {
        public MapiContactPhysicalAddress WorkAddress { get; } = new MapiContactPhysicalAddress();
        public MapiContactPhysicalAddress HomeAddress { get; } = new MapiContactPhysicalAddress();
    }

    public class MapiContactEventPropertySet
    {
        public DateTime Birthday { get; set; }
        public DateTime WeddingAnniversary { get; set; }
    }
}
