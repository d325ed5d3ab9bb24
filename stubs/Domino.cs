// Stand-in for Domino, the Notes client's COM classes: a host program that is not rebuilt here.
// It reads a database from an XML file in Domino's DXL shape: <database title>, its <view name>s
// (created in noteinfo/created/datetime, and an <entry unid> for each document the view shows)
// and its <document>s (noteinfo/@unid) with their <item>s: text, number, datetime and their lists,
// richtext, $FILE attachments as <object><file name><filedata>base64</filedata></file></object>,
// and a MIME Body as the raw MIME text in <mime>. DXL datetimes (yyyyMMddTHHmmss) are local time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using MimeKit;

namespace Domino
{
    public enum MIME_ENCODING { ENC_NONE, ENC_QUOTED_PRINTABLE, ENC_BASE64, ENC_IDENTITY_7BIT, ENC_IDENTITY_8BIT, ENC_IDENTITY_BINARY }

    public enum SEARCH_PATH { SEARCH_DEPTH }

    public class NotesSession
    {
        public bool ConvertMime { get; set; } = true;

        public void Initialize(string password) { }

        public NotesDatabase GetDatabase(string server, string file, bool createOnFail)
        {
            return new NotesDatabase(file);
        }

        public NotesDXLExporter CreateDXLExporter()
        {
            return new NotesDXLExporter();
        }
    }

    public class NotesDatabase
    {
        private readonly XmlElement database;

        internal NotesDatabase(string file)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(file);
            database = xml.DocumentElement;
        }

        public string Title => database.GetAttribute("title");

        public object Views => Dxl.Children(database, "view").Select(v => (object)new NotesView(this, v)).ToArray();

        public NotesView GetView(string name)
        {
            return ((object[])Views).Cast<NotesView>().FirstOrDefault(v => v.Name == name);
        }

        internal NotesDocument GetDocumentByUNID(string unid)
        {
            XmlElement doc = Dxl.Children(database, "document").FirstOrDefault(d => Dxl.Unid(d) == unid);
            return doc == null ? null : new NotesDocument(doc);
        }
    }

    public class NotesView
    {
        private readonly NotesDatabase database;
        private readonly XmlElement view;

        internal NotesView(NotesDatabase database, XmlElement view)
        {
            this.database = database;
            this.view = view;
        }

        public string Name => view.GetAttribute("name");

        public object Created => Dxl.Date(view.SelectSingleNode("*[local-name()='noteinfo']/*[local-name()='created']/*[local-name()='datetime']").InnerText);

        public NotesViewEntryCollection AllEntries =>
            new NotesViewEntryCollection(Dxl.Children(view, "entry").Select(e => database.GetDocumentByUNID(e.GetAttribute("unid"))).Where(d => d != null).ToList());
    }

    public class NotesViewEntryCollection
    {
        private readonly List<NotesDocument> documents;

        internal NotesViewEntryCollection(List<NotesDocument> documents)
        {
            this.documents = documents;
        }

        public int Count => documents.Count;

        /// <summary>Entries are numbered from 1; a number outside 1..Count gives null.</summary>
        public NotesViewEntry GetNthEntry(int n)
        {
            return n >= 1 && n <= documents.Count ? new NotesViewEntry(documents[n - 1]) : null;
        }
    }

    public class NotesViewEntry
    {
        internal NotesViewEntry(NotesDocument document)
        {
            Document = document;
        }

        public NotesDocument Document { get; }
    }

    public class NotesDocument
    {
        private readonly XmlElement document;

        internal NotesDocument(XmlElement document)
        {
            this.document = document;
        }

        public string UniversalID => Dxl.Unid(document);

        public dynamic Items => Dxl.Children(document, "item").Select(i => (object)new NotesItem(i)).ToArray();

        public bool HasEmbedded => Dxl.Files(document).Any();

        /// <summary>Item names are matched without regard to case, as Notes does.</summary>
        public NotesItem GetFirstItem(string name)
        {
            XmlElement item = Dxl.Children(document, "item").FirstOrDefault(i => string.Equals(i.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase));
            return item == null ? null : new NotesItem(item);
        }

        /// <summary>The item's values; a missing item gives one empty string.</summary>
        public dynamic GetItemValue(string name)
        {
            NotesItem item = GetFirstItem(name);
            return item == null ? new object[] { "" } : item.Values;
        }

        public NotesEmbeddedObject GetAttachment(string name)
        {
            XmlElement file = Dxl.Files(document).FirstOrDefault(f => f.GetAttribute("name") == name);
            return file == null ? null : new NotesEmbeddedObject(file);
        }

        /// <summary>The item's MIME entity tree, or null where the item holds no MIME text.</summary>
        public NotesMIMEEntity GetMIMEEntity(string name)
        {
            XmlElement mime = GetFirstItem(name)?.Element("mime");
            if (mime == null)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(mime.InnerText.TrimStart())))
            {
                return new NotesMIMEEntity(MimeEntity.Load(stream), null);
            }
        }

        internal string OuterXml() => document.OuterXml;
    }

    public class NotesItem
    {
        private readonly XmlElement item;

        internal NotesItem(XmlElement item)
        {
            this.item = item;
        }

        public string Name => item.GetAttribute("name");

        /// <summary>Text values as strings, numbers as doubles, datetimes as DateTime, rich text as
        /// its plain text, attachments as their file names.</summary>
        public dynamic Values
        {
            get
            {
                XmlElement value = item.ChildNodes.OfType<XmlElement>().First();
                switch (value.LocalName)
                {
                    case "richtext":
                    case "mime":
                        return new object[] { value.InnerText };
                    case "object":
                        return Dxl.Files(value).Select(f => (object)f.GetAttribute("name")).ToArray();
                    default:
                        return (value.LocalName.EndsWith("list") ? value.ChildNodes.OfType<XmlElement>() : new[] { value }).Select(Dxl.Value).ToArray();
                }
            }
        }

        /// <summary>The values as text, several values joined with ";".</summary>
        public string Text => string.Join(";", ((object[])Values).Select(v => v.ToString()));

        internal XmlElement Element(string name)
        {
            return Dxl.Children(item, name).FirstOrDefault();
        }
    }

    public class NotesEmbeddedObject
    {
        private readonly XmlElement file;

        internal NotesEmbeddedObject(XmlElement file)
        {
            this.file = file;
        }

        public string Name => file.GetAttribute("name");

        public void ExtractFile(string path)
        {
            File.WriteAllBytes(path, Convert.FromBase64String(Dxl.Children(file, "filedata").First().InnerText));
        }
    }

    public class NotesDXLExporter
    {
        public bool ConvertNotesbitmapsToGIF { get; set; }

        public bool OutputDOCTYPE { get; set; }

        public string Export(NotesDocument document)
        {
            return document.OuterXml();
        }
    }

    /// <summary>
    /// One entity of a MIME tree. Written out in the depth-first order of GetNextEntity, each
    /// entity's BoundaryStart, Headers, a blank line, ContentAsText and BoundaryEnd give the MIME
    /// text again: a leaf closes every multipart whose last entity it is.
    /// </summary>
    public class NotesMIMEEntity
    {
        private readonly MimeEntity entity;
        private readonly NotesMIMEEntity parent;
        private readonly List<NotesMIMEEntity> children = new List<NotesMIMEEntity>();

        internal NotesMIMEEntity(MimeEntity entity, NotesMIMEEntity parent)
        {
            this.entity = entity;
            this.parent = parent;
            if (entity is Multipart multipart)
            {
                children.AddRange(multipart.Select(child => new NotesMIMEEntity(child, this)));
            }
        }

        /// <summary>The media type alone, for example "text" or "multipart".</summary>
        public string ContentType => entity.ContentType.MediaType;

        public string Headers => string.Join("\r\n", entity.Headers.Select(h => h.Field + ":" + System.Text.Encoding.UTF8.GetString(h.RawValue).TrimEnd('\r', '\n')));

        public MIME_ENCODING Encoding
        {
            get
            {
                switch ((entity as MimePart)?.ContentTransferEncoding)
                {
                    case ContentEncoding.Base64: return MIME_ENCODING.ENC_BASE64;
                    case ContentEncoding.QuotedPrintable: return MIME_ENCODING.ENC_QUOTED_PRINTABLE;
                    case ContentEncoding.Binary: return MIME_ENCODING.ENC_IDENTITY_BINARY;
                    case ContentEncoding.EightBit: return MIME_ENCODING.ENC_IDENTITY_8BIT;
                    case ContentEncoding.SevenBit: return MIME_ENCODING.ENC_IDENTITY_7BIT;
                    default: return MIME_ENCODING.ENC_NONE;
                }
            }
        }

        /// <summary>Re-encodes a part's content; its Content-Transfer-Encoding header follows.</summary>
        public void EncodeContent(MIME_ENCODING encoding)
        {
            if (entity is MimePart part)
            {
                part.ContentTransferEncoding = encoding == MIME_ENCODING.ENC_BASE64 ? ContentEncoding.Base64 : encoding == MIME_ENCODING.ENC_QUOTED_PRINTABLE ? ContentEncoding.QuotedPrintable : ContentEncoding.Default;
            }
        }

        /// <summary>A part's content in its transfer encoding; empty for a multipart.</summary>
        public string ContentAsText
        {
            get
            {
                MimePart part = entity as MimePart;
                if (part?.Content == null)
                {
                    return "";
                }
                using (MemoryStream decoded = new MemoryStream())
                using (MemoryStream encoded = new MemoryStream())
                {
                    part.Content.DecodeTo(decoded);
                    decoded.Position = 0;
                    using (MimeKit.IO.FilteredStream filtered = new MimeKit.IO.FilteredStream(encoded))
                    {
                        filtered.Add(MimeKit.IO.Filters.EncoderFilter.Create(part.ContentTransferEncoding));
                        decoded.CopyTo(filtered);
                        filtered.Flush();
                    }
                    return System.Text.Encoding.UTF8.GetString(encoded.ToArray());
                }
            }
        }

        public string Preamble => (entity as Multipart)?.Preamble;

        public string BoundaryStart => parent == null ? "" : "\r\n--" + ((Multipart)parent.entity).Boundary + "\r\n";

        public string BoundaryEnd
        {
            get
            {
                string end = "";
                for (NotesMIMEEntity e = this; children.Count == 0 && e.parent != null && e.parent.children.Last() == e; e = e.parent)
                {
                    end += "\r\n--" + ((Multipart)e.parent.entity).Boundary + "--\r\n";
                }
                return end;
            }
        }

        public NotesMIMEEntity GetFirstChildEntity()
        {
            return children.FirstOrDefault();
        }

        /// <summary>The next entity under the same parent, or null after the last.</summary>
        public NotesMIMEEntity GetNextSibling()
        {
            if (parent == null)
            {
                return null;
            }
            int next = parent.children.IndexOf(this) + 1;
            return next < parent.children.Count ? parent.children[next] : null;
        }

        /// <summary>The next entity depth first: the first child, else the next sibling of this
        /// entity or of its nearest ancestor that has one.</summary>
        public NotesMIMEEntity GetNextEntity(SEARCH_PATH search)
        {
            if (children.Count > 0)
            {
                return children[0];
            }
            for (NotesMIMEEntity e = this; e != null; e = e.parent)
            {
                NotesMIMEEntity sibling = e.GetNextSibling();
                if (sibling != null)
                {
                    return sibling;
                }
            }
            return null;
        }
    }

    internal static class Dxl
    {
        internal static IEnumerable<XmlElement> Children(XmlNode node, string name)
        {
            return node.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == name);
        }

        /// <summary>The attached files anywhere below the node.</summary>
        internal static IEnumerable<XmlElement> Files(XmlNode node)
        {
            return node.SelectNodes(".//*[local-name()='file']").Cast<XmlElement>();
        }

        internal static string Unid(XmlElement document)
        {
            return (Children(document, "noteinfo").FirstOrDefault()?.GetAttribute("unid")) ?? "";
        }

        internal static object Value(XmlElement value)
        {
            switch (value.LocalName)
            {
                case "number": return double.Parse(value.InnerText, CultureInfo.InvariantCulture);
                case "datetime": return Date(value.InnerText);
                default: return value.InnerText;
            }
        }

        internal static DateTime Date(string dxl)
        {
            return DateTime.ParseExact(dxl.Substring(0, 15), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);
        }
    }
}
