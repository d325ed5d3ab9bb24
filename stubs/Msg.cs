// Part of the Aspose.Email replacement: Outlook MSG files (MS-OXMSG) written and read with
// OpenMcdf. A message is a compound file whose __properties_version1.0 stream holds the fixed-size
// properties and the sizes of the others, each of which has its own __substg1.0_ stream; every
// recipient and attachment is a storage of its own, laid out the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OpenMcdf;

namespace Aspose.Email.Mapi
{
    internal static class Msg
    {
        private const string PropertiesStream = "__properties_version1.0";
        private const string RecipientPrefix = "__recip_version1.0_#";
        private const string AttachmentPrefix = "__attach_version1.0_#";

        internal static void Write(Stream stream, MapiMessageItemBase item)
        {
            MapiRecipientCollection recipients = item.Recipients;
            using (RootStorage root = RootStorage.Create(stream, OpenMcdf.Version.V3, StorageModeFlags.LeaveOpen))
            {
                WriteProperties(root, item.Properties(), recipients.Count, item.Attachments.Count);
                Storage names = root.CreateStorage("__nameid_version1.0");
                foreach (string guidEntryString in new[] { "00020102", "00030102", "00040102" })
                {
                    names.CreateStream("__substg1.0_" + guidEntryString).Dispose();
                }
                for (int i = 0; i < recipients.Count; i++)
                {
                    WriteProperties(root.CreateStorage(RecipientPrefix + i.ToString("X8")), new Dictionary<ushort, object>
                    {
                        [0x3000] = i,
                        [0x0C15] = (int)recipients[i].RecipientType,
                        [0x3001] = string.IsNullOrEmpty(recipients[i].DisplayName) ? recipients[i].EmailAddress : recipients[i].DisplayName,
                        [0x3003] = recipients[i].EmailAddress,
                        [0x3002] = "SMTP",
                    });
                }
                for (int i = 0; i < item.Attachments.Count; i++)
                {
                    MapiAttachment attachment = item.Attachments[i];
                    WriteProperties(root.CreateStorage(AttachmentPrefix + i.ToString("X8")), new Dictionary<ushort, object>
                    {
                        [0x0E21] = i,
                        [0x3705] = 1,
                        [0x3001] = attachment.DisplayName,
                        [0x3707] = attachment.DisplayName,
                        [0x3701] = attachment.Content ?? new byte[0],
                        [0x3712] = attachment.ContentId,
                        [0x370E] = attachment.MimeTag,
                        [0x7FFE] = attachment.ContentId != null,
                    });
                }
            }
        }

        /// <summary>Only the top-level properties stream has counts in its 32-byte header; a
        /// recipient's or attachment's has 8 reserved bytes.</summary>
        private static void WriteProperties(Storage storage, Dictionary<ushort, object> properties, int recipients = -1, int attachments = 0)
        {
            using (MemoryStream buffer = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(buffer))
            {
                writer.Write(0L);
                if (recipients >= 0)
                {
                    writer.Write(recipients);
                    writer.Write(attachments);
                    writer.Write(recipients);
                    writer.Write(attachments);
                    writer.Write(0L);
                }
                foreach (KeyValuePair<ushort, object> property in properties)
                {
                    byte[] data = null;
                    long value = 0;
                    uint type;
                    switch (property.Value)
                    {
                        case null:
                            continue;
                        case string text:
                            type = 0x001F;
                            data = Encoding.Unicode.GetBytes(text + "\0");
                            break;
                        case byte[] bytes:
                            type = 0x0102;
                            data = bytes;
                            break;
                        case bool flag:
                            type = 0x000B;
                            value = flag ? 1 : 0;
                            break;
                        case DateTime time:
                            if (time.Year < 1601)
                            {
                                continue;
                            }
                            type = 0x0040;
                            value = time.ToFileTime();
                            break;
                        default:
                            type = 0x0003;
                            value = Convert.ToInt32(property.Value);
                            break;
                    }
                    uint tag = (uint)property.Key << 16 | type;
                    writer.Write(tag);
                    writer.Write(6);
                    if (data == null)
                    {
                        writer.Write(value);
                        continue;
                    }
                    writer.Write(data.Length);
                    writer.Write(0);
                    using (CfbStream substorage = storage.CreateStream(Substream(tag)))
                    {
                        substorage.Write(data, 0, data.Length);
                    }
                }
                writer.Flush();
                using (CfbStream stream = storage.CreateStream(PropertiesStream))
                {
                    stream.Write(buffer.ToArray(), 0, (int)buffer.Length);
                }
            }
        }

        /// <summary>Reads an MSG file from the stream's current position to its end.</summary>
        internal static MapiMessage Read(Stream stream)
        {
            using (RootStorage root = RootStorage.Open(new MemoryStream(ReadToEnd(stream))))
            {
                Dictionary<ushort, object> properties = ReadProperties(root, 32);
                MapiMessage message = new MapiMessage
                {
                    MessageClass = Get<string>(properties, 0x001A),
                    Subject = Get<string>(properties, 0x0037),
                    Body = Get<string>(properties, 0x1000),
                    BodyHtml = properties.TryGetValue(0x1013, out object html) ? Encoding.UTF8.GetString((byte[])html) : null,
                    SenderName = Get<string>(properties, 0x0C1A),
                    SenderEmailAddress = Get<string>(properties, 0x0C1F),
                    DisplayTo = Get<string>(properties, 0x0E04),
                    DisplayCc = Get<string>(properties, 0x0E03),
                    DisplayBcc = Get<string>(properties, 0x0E02),
                    DeliveryTime = Get<DateTime>(properties, 0x0E06),
                    ClientSubmitTime = Get<DateTime>(properties, 0x0039),
                    Flags = (MapiMessageFlags)Get<int>(properties, 0x0E07),
                };
                foreach (EntryInfo entry in root.EnumerateEntries().Where(e => e.Name.StartsWith(AttachmentPrefix)).OrderBy(e => e.Name))
                {
                    Dictionary<ushort, object> attachment = ReadProperties(root.OpenStorage(entry.Name), 8);
                    message.Attachments.Add(new MapiAttachment
                    {
                        DisplayName = Get<string>(attachment, 0x3707) ?? Get<string>(attachment, 0x3001),
                        Content = Get<byte[]>(attachment, 0x3701),
                        ContentId = Get<string>(attachment, 0x3712),
                        MimeTag = Get<string>(attachment, 0x370E),
                    });
                }
                return message;
            }
        }

        private static Dictionary<ushort, object> ReadProperties(Storage storage, int headerSize)
        {
            Dictionary<ushort, object> properties = new Dictionary<ushort, object>();
            byte[] entries = ReadAll(storage.OpenStream(PropertiesStream));
            for (int at = headerSize; at + 16 <= entries.Length; at += 16)
            {
                uint tag = BitConverter.ToUInt32(entries, at);
                ushort id = (ushort)(tag >> 16);
                switch (tag & 0xFFFF)
                {
                    case 0x001F:
                        properties[id] = Encoding.Unicode.GetString(ReadAll(storage.OpenStream(Substream(tag)))).TrimEnd('\0');
                        break;
                    case 0x001E:
                        properties[id] = Encoding.UTF8.GetString(ReadAll(storage.OpenStream(Substream(tag)))).TrimEnd('\0');
                        break;
                    case 0x0102:
                        properties[id] = ReadAll(storage.OpenStream(Substream(tag)));
                        break;
                    case 0x0003:
                        properties[id] = BitConverter.ToInt32(entries, at + 8);
                        break;
                    case 0x000B:
                        properties[id] = entries[at + 8] != 0;
                        break;
                    case 0x0040:
                        properties[id] = DateTime.FromFileTime(BitConverter.ToInt64(entries, at + 8));
                        break;
                }
            }
            return properties;
        }

        /// <summary>The stream of a variable-size property: its tag in hexadecimal.</summary>
        private static string Substream(uint tag)
        {
            return "__substg1.0_" + tag.ToString("X8");
        }

        private static T Get<T>(Dictionary<ushort, object> properties, ushort id)
        {
            return properties.TryGetValue(id, out object value) ? (T)value : default(T);
        }

        private static byte[] ReadAll(CfbStream stream)
        {
            using (stream)
            {
                return ReadToEnd(stream);
            }
        }

        /// <summary>The bytes from the stream's position to its end.</summary>
        internal static byte[] ReadToEnd(Stream stream)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
