using Domino;
using JalviNix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NordeLix
{

    public partial class NSFUtility
    {
        NotesSession m_session;

        public NSFUtility(NotesSession session)
        {
            this.m_session = session;
        }

        private Hashtable attachMEMBERS = new Hashtable();
        private Hashtable dicStart = new Hashtable();
        private Hashtable appointmentIndex = new Hashtable();
        private Hashtable recurrenceIndex = new Hashtable();

        #region "Convert Attachements"

        /// <summary>
        /// Decode the encoded non-ascii characters.
        /// </summary>
        /// <param name="source">The encoded header value</param>
        /// <param name="encoding">Encoding name</param>
        /// <returns>Decoded string</returns>
        private string DecodeString(string source, string encoding)
        {
            // Initialize the source encoding.
            Encoding sourceEncoding = Encoding.GetEncoding(encoding);

            byte[] messageData;
            // Check if message header is still encoded
            Regex reg1 = new Regex(@"(=[a-fA-F0-9]{2})+");
            string[] strMatch;
            // Each match is a run of encoded bytes decoded together in the source encoding, so a
            // single byte like "=F6" in ISO-8859-1 and a two-byte character like "=C3=A9" in UTF-8
            // each become one character. Replace swaps every copy of that run at once.
            for (Match m = reg1.Match(source); m.Success; m = m.NextMatch())
            {
                strMatch = m.Value.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                messageData = new byte[strMatch.Length];
                for (int i = 0; i < strMatch.Length; i++)
                {
                    messageData[i] = (byte)Convert.ToInt32(strMatch[i], 16);
                }

                string decoded = sourceEncoding.GetString(messageData);
                // Replace the encoded string with the decoded one.
                source = source.Replace(m.Value, decoded);
            }
            // This removes soft line breaks ("=" at the end of a line) so wrapped header text
            // joins back into one line.
            source = source.Replace("=\r\n", "");
            // Specify regex to find all encoded string patterns such as: =?ISO-8859-1?Q?M=F6nch?= 
            Regex reg2 = new Regex(@"=\?[a-zA-Z0-9-]+\?.\?");
            // This strips encoded-word prefixes such as "=?ISO-8859-1?Q?" and the "?=" that ends
            // each encoded word, and leaves the text between them.
            for (Match m = reg2.Match(source); m.Success; m = m.NextMatch())
            {
                //Replace the value with empty string.
                source = source.Replace(m.Value, string.Empty);
            }
            source = source.Replace("?=", string.Empty);

            return source;
        }

        /// <summary>
        /// This pulls the file name, the cid and the content out of each Content-Type block. Any
        /// parse error, including running past the end of the text, stops the loop and returns the
        /// members collected so far.
        /// </summary>
        private List<NotesCIDImage> GetMembers(string mimeText)
        {
            List<NotesCIDImage> lstMembers = new List<NotesCIDImage>();
            int iPos = mimeText.IndexOf("Content-Type:");
            while (iPos > -1)
            {
                try
                {
                    mimeText = mimeText.Substring(iPos);
                    int iLength = mimeText.IndexOf("\r\n");
                    //Get the content type
                    var strContentType = mimeText.Substring(0, iLength) + "\r\n";

                    mimeText = mimeText.Substring(iLength);
                    //Get the file name
                    iPos = mimeText.IndexOf("file-name=", mimeText.IndexOf("Content-Disposition:"));
                    iLength = mimeText.IndexOf("\r\nEncoding-Type:");

                    string strFileName = mimeText.Substring(iPos, iLength - iPos).Replace("\"", String.Empty).Replace("=", String.Empty);
                    mimeText = mimeText.Substring(iLength);
                    //Get the cid value for file
                    //Assume that the value is in angle brackets.
                    string strCid = mimeText.Substring(mimeText.IndexOf('<') + 1, mimeText.IndexOf('>') - mimeText.IndexOf('<') - 1);

                    // Reduce the main text string
                    iPos = mimeText.IndexOf('>') + 5;
                    // A block's content ends where its own Content-Type line appears again, or at
                    // the end of the text for the last block.
                    iLength = mimeText.IndexOf(strContentType);
                    if (iLength < 0)
                    {
                        iLength = mimeText.Length;
                    }
                    string strContent = mimeText.Substring(iPos, iLength - iPos);
                    mimeText = mimeText.Substring(iPos);

                    // Remove first and last empty levels
                    iLength = strContent.LastIndexOf("\r\n");
                    strContent = strContent.Substring(0, iLength + 1);

                    lstMembers.Add(new NotesCIDImage(strFileName, strCid, strContent, null, null));
                    //Set the string pos to parse next field.
                    mimeText = mimeText.Substring(mimeText.IndexOf("\r\n") + 6);
                    //Get the next pos.
                    iPos = mimeText.IndexOf("Content-Type:");
                }
                catch (Exception e)
                {
                    //Something wrong with MIME Text or end of text has been parsed already.
                    break;
                }
            }
            return lstMembers;
        }

        /// <summary>
        /// Write the top-level MIME entity with its headers and child entities
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="mimeEntity"></param>
        private void ParseMIMEMessage(StreamWriter sw, NotesMIMEEntity mimeEntity)
        {
            try
            {
                string messageHeader = null;
                string strEntryContent = null;

                string entryContent = mimeEntity.ContentType;
                messageHeader = mimeEntity.Headers;
                MIME_ENCODING encoding = mimeEntity.Encoding;

                // "MIME-Version: 1.0" is added only when the header text has no "MIME" in it
                // anywhere.
                if (!messageHeader.Contains("MIME"))
                {
                    sw.WriteLine("MIME-Version: 1.0");
                }

                // The blank line after the headers separates them from the body.
                sw.WriteLine(messageHeader);
                sw.WriteLine();

                strEntryContent = mimeEntity.ContentAsText;
                if (strEntryContent != null && strEntryContent.Trim().Length > 0)
                {
                    sw.WriteLine(strEntryContent);
                }

                string strPreamble = mimeEntity.Preamble;

                for (NotesMIMEEntity childEntity = mimeEntity.GetFirstChildEntity(); childEntity != null; childEntity = childEntity.GetNextEntity(SEARCH_PATH.SEARCH_DEPTH))
                {
                    ParseMIMEEntity(sw, childEntity);
                }

                // Writing the closing boundary after all children ends the multipart body. The
                // flush makes sure the bytes are in the stream before it is loaded.
                sw.WriteLine(mimeEntity.BoundaryEnd);
                sw.Flush();
            }
            catch (Exception ex)
            {
            }
        }/// <summary>
         /// Write a MIME entity with its boundaries and, for multipart content, its children
         /// </summary>
         /// <param name="sw"></param>
         /// <param name="mimeEntity"></param>
        private void ParseMIMEEntity(StreamWriter sw, NotesMIMEEntity mimeEntity)
        {
            try
            {
                string entryContent = mimeEntity.ContentType;
                String messageHeader = mimeEntity.Headers;
                // Binary content cannot be written as text, so it is re-encoded as base64. The
                // headers are then read again so the written headers match the new encoding.
                if (mimeEntity.Encoding == MIME_ENCODING.ENC_IDENTITY_BINARY)
                {
                    mimeEntity.EncodeContent(MIME_ENCODING.ENC_BASE64);
                    messageHeader = mimeEntity.Headers;
                }

                string strPreamble = mimeEntity.Preamble;
                // The boundary start, headers, a blank line and the body are written in MIME
                // order, so the loaded message can split the parts.
                sw.Write(mimeEntity.BoundaryStart);
                sw.WriteLine(messageHeader);
                sw.WriteLine();
                sw.Write(mimeEntity.ContentAsText);

                if (entryContent.StartsWith("multipart/"))
                {
                    strPreamble = mimeEntity.Preamble;
                    NotesMIMEEntity childEntity = mimeEntity.GetFirstChildEntity();
                    // Children are written only when the entity has a preamble. A child that
                    // throws is swallowed and the walk goes on to the next sibling.
                    while (childEntity != null && strPreamble != null)
                    {
                        try
                        {
                            ParseMIMEEntity(sw, childEntity);
                            childEntity = childEntity.GetNextEntity(SEARCH_PATH.SEARCH_DEPTH);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                sw.Write(mimeEntity.BoundaryEnd);
            }
            catch (Exception ex)
            {
            }
        }
        #endregion

        public Aspose.Email.Mapi.MapiMessage ToMapiMessage(NotesDocument Mail)
        {
            Aspose.Email.MailMessage mailMessage;

            // Reading Body as raw MIME entities needs MIME conversion off. It is switched back on
            // before the attachments are read and again before returning.
            m_session.ConvertMime = false;

            using (var stream = new MemoryStream())
            {
                using (var sw = new StreamWriter(stream))
                {
                    NotesMIMEEntity mimeEntity = Mail.GetMIMEEntity("Body");

                    if (mimeEntity == null)
                    {
                        // A document with no MIME Body is converted by the custom path instead.
                        return ToMapiMessageCustom(Mail);
                    }

                    // The root entity writes the whole Body tree, and it has no siblings.
                    while (mimeEntity != null)
                    {
                        ParseMIMEMessage(sw, mimeEntity);
                        mimeEntity = mimeEntity.GetNextSibling(); //It is item
                    }

                    // The stream is rewound so the message is loaded from the start of what was
                    // written.
                    stream.Position = 0;
                    mailMessage = Aspose.Email.MailMessage.Load(stream);

                    // The quoted-reply classes and border styles are rewritten as inline styles,
                    // so the quoting still looks right once those stylesheet classes are gone.
                    string htmlBody = mailMessage.HtmlBody;
                    htmlBody = htmlBody.Replace("class=\"gmail_extra\"", "style=\"color: #000000;\"");
                    htmlBody = htmlBody.Replace("class=\"gmail_quote\"", "style=\" padding-left: 20px; margin:10px; \"");
                    htmlBody = htmlBody.Replace("blockquote class=\"gmail_quote\"", "blockquote");
                    htmlBody = htmlBody.Replace("style=\"margin:0 0 0 .8ex;border-left:1px #ccc solid;padding-left:1ex;\"", "style=\"border-left:1px #ccc solid;padding-left:1ex;\"");
                    htmlBody = htmlBody.Replace("style=\"margin:10px auto;border-bottom: 1px solid #000000;width:98%;\"", " style=\"margin:5px auto;border-bottom:1px solid #000000; width:98%\"");
                    htmlBody = htmlBody.Replace("margin:10px auto 10px auto;border-bottom: 1px solid #000000;width:98%;", "margin:5px auto 5px auto;border-bottom:1px solid #000000; width:98%;");
                    htmlBody = htmlBody.Replace("border:none;border-top:solid #E1E1E1 1.0pt;padding:3.0pt 0in 0in 0in", "margin:5px auto; border-bottom:1px solid #000000;width:98%;");
                    htmlBody = htmlBody.Replace("border:none;border-top:solid #E1E1E1 1.0pt;padding:5.0pt 0in 5.0pt 0in", " margin:5px auto; border-bottom:1px solid #000000;width:98%;");
                    htmlBody = htmlBody.Replace("style=\"margin:10px auto;width:98%;border-bottom-style:solid;border-bottom-width:1px;border-bottom-color:black;border-bottom-color:rgb(0,0,0)\"", "style=\"margin:10px auto 10px auto;border-bottom: 1px solid #000000;width:98%;\"");
                    mailMessage.HtmlBody = htmlBody;

                    //Removing the attachments, to overcome the issue with duplicate attachments.
                    mailMessage.Attachments.Clear();
                    m_session.ConvertMime = true;
                    try
                    {
                        // Files are taken from the document's $FILE items instead of the MIME
                        // parts.
                        if (Mail.HasEmbedded)
                        {

                            object[] items = (object[])Mail.Items;
                            String fileName = String.Empty;

                            for (int i = 0; i < items.Length; i++)
                            {
                                NotesItem notesItem = (NotesItem)items[i];
                                if (notesItem.Name.Equals("$FILE"))
                                {
                                    object[] fileNames = (object[])notesItem.Values;

                                    for (int j = 0; j < fileNames.Length; j++)
                                    {
                                        try
                                        {
                                            NotesEmbeddedObject notesAttachment = Mail.GetAttachment(fileNames[j].ToString());
                                            // Only the file name part of the attachment name is
                                            // used, under the temp folder. Two attachments with
                                            // the same name go to the same path, and the later
                                            // extract overwrites the earlier one.
                                            fileName = Path.GetTempPath() + Path.GetFileName(notesAttachment.Name);
                                            notesAttachment.ExtractFile(fileName);

                                            // Add the attachment to the current message object
                                            mailMessage.AddAttachment(new Aspose.Email.Attachment(fileName));
                                        }
                                        catch (Exception ex)
                                        {
                                            // An attachment that fails to extract or attach is
                                            // skipped, and the rest are still added.
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

            // The message is converted only after the HTML body and attachments are final, so
            // those changes are carried into the MAPI message.
            Aspose.Email.Mapi.MapiMessage message = Aspose.Email.Mapi.MapiMessage.FromMailMessage(mailMessage);
            m_session.ConvertMime = true;
            return message;
        }
    }
}
