/*
 * Converts a Notes document into an Aspose.Email MAPI contact, returned either as a MapiContact or
 * as a MapiMessage made by saving that contact as MSG. Both public methods copy named Notes items
 * one by one onto contact properties, mostly each in its own try so that a failing item is
 * skipped. When the document reports embedded objects, they then pull the files named by its
 * "$file" items into the contact through a temporary file. The Body goes through ReadElement,
 * which walks XML nodes. For attachmentinfo nodes it hands off to ReadAttachmentInfoString, which
 * turns field and lswrap children into styled HTML spans and calls ReadElement again for their
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NordeLix
{
    public partial class NSFUtility
    {
        #region Notes to Mapi Contact Convert
        /// <summary>
        /// Flattens one XML node into text by its element name and returns the pieces concatenated.
        /// lswrap and par contribute only what their children yield, and any name not listed here
        /// yields an empty string. It has no catch of its own, so an exception from a child, such
        /// as a textflow with no children, propagates to the caller, where the try blocks in
        /// ReadAttachmentInfoString or the public methods swallow it.
        /// </summary>
        private string ReadElement(XmlNode Element)
        {
            string OutPutStr = string.Empty;
            if (Element.Name == "text")
            {
                // InnerXml is used rather than InnerText, so markup and entity escapes inside the
                // node are kept as written. The trailing space keeps consecutive runs apart: runs
                // "a" and "b" give "a b ".
                OutPutStr += Element.InnerXml + " ";
            }
            else if (Element.Name == "lswrap")
            {
                // A par or lswrap nested at any depth is flattened in document order, each child's
                // output appended after its earlier siblings.
                foreach (XmlNode NodeElement in Element.ChildNodes)
                {
                    OutPutStr += ReadElement(NodeElement);
                }
            }
            else if (Element.Name == "par")
            {
                foreach (XmlNode NodeElement in Element.ChildNodes)
                {
                    OutPutStr += ReadElement(NodeElement);
                }
            }
            else if (Element.Name == "textflow")
            {
                // Only the first child's text is taken, framed by CRLF on both sides; any further
                // children of the textflow are dropped.
                OutPutStr += "\r\n" + Element.FirstChild.InnerText + "\r\n";
            }
            else if (Element.Name == "pardef")
            {
                // The paragraph definition is copied as raw XML, not as text, with every
                // occurrence of the substring renamed. Both the opening and closing tags change,
                // so <pardef id="1"/> becomes <pardef1 id="1"/>, and an attribute value containing
                // "pardef" is rewritten as well.
                OutPutStr += Element.OuterXml.Replace("pardef", "pardef1");
            }
            else if (Element.Name == "attachmentinfo")
            {
                // Attachment info becomes the HTML fragment built by ReadAttachmentInfoString,
                // followed by a line break.
                OutPutStr += ReadAttachmentInfoString(Element) + "\r\n";
            }
            return OutPutStr;
        }
        /// <summary>
        /// Renders the children of an attachmentinfo node as nested HTML spans. Each field child
        /// opens a span styled from its BOLD and ITALIC attributes, and each lswrap inside it adds
        /// an underlined span whose text comes from ReadElement. The result always starts with CRLF
        /// and ends with "&lt;br&gt;", so a node with no field children yields just
        /// "\r\n&lt;br&gt;". The style strings are shared locals, reset at the start of each field
        /// and each leaf.
        /// </summary>
        private string ReadAttachmentInfoString(XmlNode Element)
        {
            string OutPutStr = "\r\n";
            XmlNodeList NodeList = Element.ChildNodes;
            string BoldStr = string.Empty;
            string ItalicStr = string.Empty;
            string SizeOfStr = string.Empty;
            string TextStr = string.Empty;
            string TextListItemString = string.Empty;
            List<string> TextChildElements = new List<string>();
            foreach (XmlNode AttachElement in NodeList)
            {
                if (AttachElement.Name == "textlist")
                {
                    XmlNode FileName = AttachElement.Attributes.GetNamedItem("FileName");
                    TextChildElements.Add((FileName != null) ? FileName.Value : "Attachment.txt");
                }
            }
            // Each field has its own try, so a bad attribute value stops only that field; later
            // fields are still rendered.
            foreach (XmlNode AttachElement in NodeList)
            {
                try
                {
                    if (AttachElement.Name == "field")
                    {
                        BoldStr = string.Empty;
                        ItalicStr = string.Empty;
                        TextStr = string.Empty;
                        // A missing BOLD attribute leaves BoldStr empty, so no weight is written.
                        BoldStr = (AttachElement.Attributes.GetNamedItem("BOLD") != null) ? AttachElement.Attributes.GetNamedItem("BOLD").Value : string.Empty;
                        // ITALIC maps as follows: absent gives "false", "Italic" gives "true", and
                        // any other value passes through unchanged. ItalicStr is therefore empty
                        // only when the attribute is present with an empty value, so font-style is
                        // nearly always written.
                        ItalicStr = ((AttachElement.Attributes.GetNamedItem("ITALIC") != null) ? ((AttachElement.Attributes.GetNamedItem("ITALIC").Value == "Italic") ? "true" : AttachElement.Attributes.GetNamedItem("ITALIC").Value) : "false");
                        if (BoldStr != string.Empty)
                        {
                            // Convert.ToInt32 throws on non-numeric text, and the catch around the
                            // field then abandons the rest of this field's output, though text
                            // already appended stays.
                            if (Convert.ToInt32(BoldStr) > 1)
                                TextStr = TextStr + "font-weight:" + BoldStr + ";";
                        }
                        if (ItalicStr != string.Empty)
                        {
                            TextStr = TextStr + "font-style:" + ItalicStr + ";";
                        }
                        // With BOLD="700" and no ITALIC attribute the style is
                        // "font-weight:700;font-style:false;". BOLD="1" is not above 1, so only
                        // "font-style:false;" is written.
                        OutPutStr += "<span style=\"" + TextStr + "\">";
                        XmlNodeList LeafNodes = AttachElement.ChildNodes;
                        for (int LeafCount = 0; LeafCount < LeafNodes.Count; LeafCount++)
                        {
                            // These are reset per leaf so one lswrap's attributes never carry into
                            // the next sibling's style.
                            BoldStr = string.Empty;
                            ItalicStr = string.Empty;
                            SizeOfStr = string.Empty;
                            TextStr = string.Empty;
                            XmlNode LeafNode = LeafNodes[LeafCount];
                            // Only lswrap children are rendered; text and any other child nodes of
                            // a field are skipped.
                            if (LeafNode.Name == "lswrap")
                            {
                                XmlNode TextListItem = LeafNode.Attributes.GetNamedItem("SzUIPrefix");
                                // The SzUIPrefix value, or "Attachment.txt" when it is absent, is
                                // placed inside the style text itself rather than as element
                                // content.
                                TextListItemString = (TextListItem != null) ? TextListItem.Value : "Attachment.txt";
                                BoldStr = (LeafNode.Attributes.GetNamedItem("BOLD") != null) ? LeafNode.Attributes.GetNamedItem("BOLD").Value : string.Empty;
                                SizeOfStr = (LeafNode.Attributes.GetNamedItem("SIZE") != null) ? LeafNode.Attributes.GetNamedItem("SIZE").Value : string.Empty;
                                ItalicStr = ((LeafNode.Attributes.GetNamedItem("ITALIC") != null) ? ((LeafNode.Attributes.GetNamedItem("ITALIC").Value == "Italic") ? "true" : LeafNode.Attributes.GetNamedItem("ITALIC").Value) : "false");
                                // The leaf style order is underline, prefix, italic, weight, size.
                                // With no SzUIPrefix, BOLD="1", SIZE="10" and no ITALIC, the style
                                // is "text-decoration:
                                // underline;Attachment.txt;font-style:false;font-size:10;". The
                                // weight is dropped because 1 is not above 1.
                                TextStr = TextStr + "text-decoration: underline;" + TextListItemString + ";";
                                if (ItalicStr != string.Empty)
                                {
                                    TextStr = TextStr + "font-style:" + ItalicStr + ";";
                                }
                                if (BoldStr != string.Empty)
                                {
                                    if (Convert.ToInt32(BoldStr) > 1)
                                        TextStr = TextStr + "font-weight:" + BoldStr + ";";
                                }
                                if (SizeOfStr != string.Empty)
                                {
                                    // SIZE goes through the same Convert.ToInt32 check as BOLD, so
                                    // a non-numeric size also abandons the rest of the field.
                                    if (Convert.ToInt32(SizeOfStr) > 1)
                                        TextStr = TextStr + "font-size:" + SizeOfStr + ";";
                                }
                                // The style value is quoted, since it holds spaces such as
                                // "text-decoration: underline;".
                                OutPutStr += "<span style=\"" + TextStr + "\">";
                                // ReadElement on an lswrap recurses into its children. The leaf's
                                // text, paragraphs and any nested attachment info therefore end up
                                // inside this unstyled inner span.
                                OutPutStr += "<span>" + ReadElement(LeafNode);
                                OutPutStr += "</span></span>";
                            }
                        }
                        // Closes the span opened for this field after all of its leaves are
                        // written.
                        OutPutStr += "</span>\r\n";
                    }
                }
                catch (Exception ex) { }
            }
            // The closing <br> is appended once for the whole node, after every field.
            return OutPutStr + "<br>";
        }
        /// <summary>
        /// Builds a scratch path in the temp folder for extracting one attachment. Path.GetFileName
        /// drops any directory part, so "dir/report.pdf" maps to the temp folder plus "report.pdf".
        /// Names that match after stripping share one path. That works here because each file is
        /// read and deleted before the next one is extracted.
        /// </summary>
        private static string GetTempAttachmentPath(string AttachmentName)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetFileName(AttachmentName));
        }
        /// <summary>
        /// This method covert the lotus mail message to MapiContact Item format.
        /// </summary>
        /// <param name="Mail">Domino.NotesDocument - Mail Method</param>
        /// <returns>Aspose.Email.MapiContact</returns>
        public Aspose.Email.Mapi.MapiContact ToMapiContactItem(Domino.NotesDocument Mail)
        {
            // Builds a MapiContact from the document's Notes items without saving it. Each
            // property is read in its own try, so a missing or unreadable item just leaves that
            // property at its default; if GetFirstItem yields null, the .Text access throws and
            // the catch skips it. Several items feed more than one property, and a later
            // assignment from the same item overwrites an earlier one with the same text.
            Aspose.Email.Mapi.MapiContact ToContact = new Aspose.Email.Mapi.MapiContact();
            try
            {

                // The Body item value is handed to ReadElement; if that throws, Body stays unset
                // and the remaining fields are still copied.
                ToContact.Body = ReadElement(Mail.GetItemValue("Body"));
            }
            catch (Exception ex) { }
            try
            {
                // FirstName is read into Nickname twice in this method and into GivenName once;
                // every read returns the same text.
                ToContact.NameInfo.Nickname = Mail.GetFirstItem("FirstName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.CompanyName = Mail.GetFirstItem("CompanyName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.Title = Mail.GetFirstItem("JobTitle").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.DepartmentName = Mail.GetFirstItem("Department").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.Location = Mail.GetFirstItem("Location").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.Notes = Mail.GetFirstItem("Comment").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.Assistant = Mail.GetFirstItem("Assistant").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.ManagerName = Mail.GetFirstItem("Manager").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.SpouseName = Mail.GetFirstItem("Spouse").Text;
            }
            catch (Exception ex) { }
            try
            {
                // OfficePhoneNumber is copied into both the business and the primary telephone
                // number.
                ToContact.Telephones.BusinessTelephoneNumber = Mail.GetFirstItem("OfficePhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.PrimaryTelephoneNumber = Mail.GetFirstItem("OfficePhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.BusinessFax.FaxNumber = Mail.GetFirstItem("OfficeFAXPhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.MobileTelephoneNumber = Mail.GetFirstItem("CellPhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.HomeTelephoneNumber = Mail.GetFirstItem("HomePhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.HomeFax.FaxNumber = Mail.GetFirstItem("HomeFAXPhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.PersonalHomePage = Mail.GetFirstItem("WebSite").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.PostalCode = Mail.GetFirstItem("OfficeZIP").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.Country = Mail.GetFirstItem("OfficeCountry").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.PostalCode = Mail.GetFirstItem("HomeZIP").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Country = Mail.GetFirstItem("HomeCountry").Text;
            }
            catch (Exception ex) { }
            try
            {
                // Convert.ToDateTime parses with the current culture, so the same text can give
                // different dates on differently configured machines. Text it cannot parse throws,
                // and Birthday is left unset.
                ToContact.Events.Birthday = Convert.ToDateTime(Mail.GetFirstItem("Birthday").Text);
            }
            catch (Exception ex) { }
            try
            {
                // DisplayName is copied as stored; it is not built from the name parts read
                // elsewhere.
                ToContact.NameInfo.DisplayName = Mail.GetFirstItem("DisplayName").Text;
            }

            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.OtherTelephoneNumber = Mail.GetFirstItem("OtherPhone").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.PagerTelephoneNumber = Mail.GetFirstItem("PagerNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Events.WeddingAnniversary = Convert.ToDateTime(Mail.GetFirstItem("Anniversary").Text);
            }
            catch (Exception ex) { }
            try
            {
                ToContact.NameInfo.Nickname = Mail.GetFirstItem("FirstName").Text;
            }
            catch (Exception ex) { }
            try
            {
                // LastName is written to Surname twice in this method; the second write repeats
                // the same value.
                ToContact.NameInfo.Surname = Mail.GetFirstItem("LastName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.Street = Mail.GetFirstItem("OfficeStreetAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.City = Mail.GetFirstItem("OfficeCity").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.StateOrProvince = Mail.GetFirstItem("OfficeState").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Street = Mail.GetFirstItem("HomeStreetaddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.City = Mail.GetFirstItem("HomeCity").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.StateOrProvince = Mail.GetFirstItem("HomeState").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.NameInfo.GivenName = Mail.GetFirstItem("FirstName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.NameInfo.MiddleName = Mail.GetFirstItem("MiddleInitial").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.NameInfo.Surname = Mail.GetFirstItem("LastName").Text;
            }
            catch (Exception ex) { }
            try
            {
                // EmailAddress fills both the default address and Email1, while Email2 and Email3
                // come from the Email2 and SMTPAddress items.
                ToContact.ElectronicAddresses.DefaultEmailAddress.EmailAddress = Mail.GetFirstItem("EmailAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.Email1.EmailAddress = Mail.GetFirstItem("EmailAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.Email2.EmailAddress = Mail.GetFirstItem("Email2").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.Email3.EmailAddress = Mail.GetFirstItem("SMTPAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.AssistantTelephoneNumber = Mail.GetFirstItem("AssistantPhone").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.Home2TelephoneNumber = Mail.GetFirstItem("HomePhoneNumber2").Text;
            }
            catch (Exception ex) { }
            try
            {
                // Autocomplete is switched on for every contact, whatever items were found.
                ToContact.ElectronicAddresses.UseAutocomplete = true;
            }
            catch (Exception ex) { }
            // Attachment copying runs only when HasEmbedded is true and has no try around it. A
            // failure while extracting or reading a file therefore leaves the method as an
            // exception, rather than being skipped like the field reads.
            if (Mail.HasEmbedded)
            {
                foreach (Domino.NotesItem Item in (object[])Mail.Items)
                {
                    // The item name must match "$file" exactly and case-sensitively. Each such
                    // item's Values array lists attachment names, which GetAttachment resolves one
                    // at a time.
                    if (Item.Name.Equals("$file"))
                    {
                        object[] AttachmentFiles = (object[])Item.Values;
                        for (int AttachCount = 0; AttachCount < AttachmentFiles.Length; AttachCount++)
                        {
                            // GetAttachment is called three times per file with the same name. The
                            // attachment's own Name picks the temp file name and the name under
                            // which it is added to the contact.
                            string AttachmentPath = GetTempAttachmentPath(Mail.GetAttachment(AttachmentFiles[AttachCount].ToString()).Name);
                            Mail.GetAttachment(AttachmentFiles[AttachCount].ToString()).ExtractFile(AttachmentPath);
                            // The bytes are read fully into an array before the temp file is
                            // deleted, and that array is what gets added.
                            ToContact.Attachments.Add(Mail.GetAttachment(AttachmentFiles[AttachCount].ToString()).Name, File.ReadAllBytes(AttachmentPath));
                            // Deleting right after reading keeps two attachments with the same
                            // file name from colliding on the shared temp path.
                            File.Delete(AttachmentPath);
                        }
                    }
                }
            }

            // The contact is returned unsaved; ToMapiContact performs the same mapping and also
            // serialises the result.
            return ToContact;
        }
        /// <summary>
        /// This method covert the lotus mail message to a contact MapiMessage.
        /// </summary>
        /// <param name="Mail">Domino.NotesDocument - Mail Method</param>
        /// <returns>Aspose.Email.Mapi.MapiMessage</returns>
        public Aspose.Email.Mapi.MapiMessage ToMapiContact(Domino.NotesDocument Mail)
        {
            // Uses the same item mapping as ToMapiContactItem, with these differences. Salutation
            // fills DisplayNamePrefix, and one-line Address strings are composed for work and home
            // from their parts. The contact is returned as a MapiMessage produced by an MSG round
            // trip. Its attachment block likewise has no catch, so an extraction failure
            // propagates to the caller.
            Aspose.Email.Mapi.MapiContact ToContact = new Aspose.Email.Mapi.MapiContact();
            try
            {
                ToContact.Body = ReadElement(Mail.GetItemValue("Body"));
            }
            catch (Exception ex) { }
            try
            {
                // These three share one try block, so a missing Salutation or FirstName is left
                // unset and the display name is still read.
                ToContact.NameInfo.DisplayNamePrefix = Mail.GetFirstItem("Salutation")?.Text;
                ToContact.NameInfo.Nickname = Mail.GetFirstItem("FirstName")?.Text;
                // DisplayName uses plain member access, so if its item is missing the exception
                // only ends this block, after the two optional reads.
                ToContact.NameInfo.DisplayName = Mail.GetFirstItem("DisplayName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.CompanyName = Mail.GetFirstItem("CompanyName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.Title = Mail.GetFirstItem("JobTitle").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.DepartmentName = Mail.GetFirstItem("Department").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.Location = Mail.GetFirstItem("Location").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.Notes = Mail.GetFirstItem("Comment").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.Assistant = Mail.GetFirstItem("Assistant").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ProfessionalInfo.ManagerName = Mail.GetFirstItem("Manager").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.SpouseName = Mail.GetFirstItem("Spouse").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.BusinessTelephoneNumber = Mail.GetFirstItem("OfficePhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.PrimaryTelephoneNumber = Mail.GetFirstItem("OfficePhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.BusinessFax.FaxNumber = Mail.GetFirstItem("OfficeFAXPhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.MobileTelephoneNumber = Mail.GetFirstItem("CellPhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.HomeTelephoneNumber = Mail.GetFirstItem("HomePhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.HomeFax.FaxNumber = Mail.GetFirstItem("HomeFAXPhoneNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PersonalInfo.PersonalHomePage = Mail.GetFirstItem("WebSite").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.PostalCode = Mail.GetFirstItem("OfficeZIP").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.Country = Mail.GetFirstItem("OfficeCountry").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.PostalCode = Mail.GetFirstItem("HomeZIP").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Country = Mail.GetFirstItem("HomeCountry").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Events.Birthday = Convert.ToDateTime(Mail.GetFirstItem("Birthday").Text);
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.OtherTelephoneNumber = Mail.GetFirstItem("OtherPhone").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.PagerTelephoneNumber = Mail.GetFirstItem("PagerNumber").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Events.WeddingAnniversary = Convert.ToDateTime(Mail.GetFirstItem("Anniversary").Text);
            }
            catch (Exception ex) { }
            try
            {
                // Nickname is assigned from FirstName again here, overwriting the grouped block's
                // value with the same text when the item exists.
                ToContact.NameInfo.Nickname = Mail.GetFirstItem("FirstName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.Street = Mail.GetFirstItem("OfficeStreetAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.City = Mail.GetFirstItem("OfficeCity").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.StateOrProvince = Mail.GetFirstItem("OfficeState").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Street = Mail.GetFirstItem("HomeStreetaddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.City = Mail.GetFirstItem("HomeCity").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.StateOrProvince = Mail.GetFirstItem("HomeState").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.NameInfo.GivenName = Mail.GetFirstItem("FirstName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.NameInfo.MiddleName = Mail.GetFirstItem("MiddleInitial").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.NameInfo.Surname = Mail.GetFirstItem("LastName").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.DefaultEmailAddress.EmailAddress = Mail.GetFirstItem("EmailAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.Email1.EmailAddress = Mail.GetFirstItem("EmailAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.Email2.EmailAddress = Mail.GetFirstItem("Email2").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.Email3.EmailAddress = Mail.GetFirstItem("SMTPAddress").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.AssistantTelephoneNumber = Mail.GetFirstItem("AssistantPhone").Text;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.Telephones.Home2TelephoneNumber = Mail.GetFirstItem("HomePhoneNumber2").Text;
            }
            catch (Exception ex) { }
            // Composes the work address as street, city, state, " - ", postal code and country,
            // each part added in its own try. With Street "S", City "C", StateOrProvince "P",
            // PostalCode "Z" and Country "N", the result is "S C P - Z N". These steps must run
            // after the part assignments, because they read the values just set.
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.Address = ToContact.PhysicalAddresses.WorkAddress.Street;
            }
            catch (Exception ex) { }
            try
            {
                // Concatenating a null or empty part adds nothing, but the separator is still
                // added, so an unset city gives "S  P - Z N" with a double space.
                ToContact.PhysicalAddresses.WorkAddress.Address += " " + ToContact.PhysicalAddresses.WorkAddress.City;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.Address += " " + ToContact.PhysicalAddresses.WorkAddress.StateOrProvince;
            }
            catch (Exception ex) { }
            try
            {
                // The postal code is set off with " - " rather than a plain space.
                ToContact.PhysicalAddresses.WorkAddress.Address += " - " + ToContact.PhysicalAddresses.WorkAddress.PostalCode;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.WorkAddress.Address += " " + ToContact.PhysicalAddresses.WorkAddress.Country;
            }
            catch (Exception ex) { }
            try
            {

                // The home address is composed the same way, from the home parts.
                ToContact.PhysicalAddresses.HomeAddress.Address = ToContact.PhysicalAddresses.HomeAddress.Street;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Address += " " + ToContact.PhysicalAddresses.HomeAddress.City;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Address += " " + ToContact.PhysicalAddresses.HomeAddress.StateOrProvince;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Address += " - " + ToContact.PhysicalAddresses.HomeAddress.PostalCode;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.PhysicalAddresses.HomeAddress.Address += " " + ToContact.PhysicalAddresses.HomeAddress.Country;
            }
            catch (Exception ex) { }
            try
            {
                ToContact.ElectronicAddresses.UseAutocomplete = true;
            }
            catch (Exception ex) { }
            // Attachments are added before the contact is saved, so they are part of the
            // serialised message.
            if (Mail.HasEmbedded)
            {
                foreach (Domino.NotesItem Item in (object[])Mail.Items)
                {
                    if (Item.Name.Equals("$file"))
                    {
                        object[] AttachmentFiles = (object[])Item.Values;
                        for (int AttachCount = 0; AttachCount < AttachmentFiles.Length; AttachCount++)
                        {
                            string AttachmentPath = GetTempAttachmentPath(Mail.GetAttachment(AttachmentFiles[AttachCount].ToString()).Name);
                            Mail.GetAttachment(AttachmentFiles[AttachCount].ToString()).ExtractFile(AttachmentPath);
                            ToContact.Attachments.Add(Mail.GetAttachment(AttachmentFiles[AttachCount].ToString()).Name, File.ReadAllBytes(AttachmentPath));
                            File.Delete(AttachmentPath);
                        }
                    }
                }
            }
            // The contact is written as MSG into memory and then read back as a message.
            MemoryStream msContact = new MemoryStream();
            ToContact.Save(msContact, Aspose.Email.Mapi.ContactSaveFormat.Msg);
            // Rewinding is required, because Save leaves the position at the end of the written
            // data and FromStream would otherwise start reading past the MSG.
            msContact.Position = 0;

            // FromStream reads the MSG bytes back into a MapiMessage, which callers receive
            // instead of the contact object.
            return Aspose.Email.Mapi.MapiMessage.FromStream(msContact);
        }
        #endregion
    }
}
