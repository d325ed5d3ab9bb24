/*
 * Builds a MapiMessage from a Domino mail document by exporting the document as DXL and rewriting
 * the XML into an HTML body. Picture elements become img tags whose cid: sources match the
 * ContentId of the linked resources made from their base64 data. The recipient, subject, sender
 * and date items are read and normalised, and $File attachments are extracted to the temp folder
 * and attached to a MailMessage, which is then converted to the MapiMessage that is returned. The
 * session's ConvertMime flag is off during the export and body stages and is set back on before
 * the items are read. The htmlDecode overloads and convertNodesToMsg are helpers that the
 * conversion calls.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Linq;
using Domino;
using JalviNix;
using Aspose.Email.Mapi;
using Aspose.Email;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
namespace NordeLix
{
    public partial class NSFUtility
    {
        /// <summary>
        /// Turns one stored mail document into a MapiMessage. Every stage has its own empty catch,
        /// so a stage that fails only leaves its field unset. Anything else that fails before the
        /// MailMessage is converted is thrown to the caller.
        /// </summary>
        private MapiMessage ToMapiMessageCustom(NotesDocument _doc)
        {
            // The result stays this empty message unless the conversion at the end of the
            // attachment stage runs; if that stage's catch swallows an error first, the empty
            // message is returned.
            MapiMessage Local_mapimsg = new MapiMessage();         

            // The MailMessage only collects the parts; it is disposed when the using block ends,
            // after FromMailMessage has built the MapiMessage from it.
            using (MailMessage Local_msg = new MailMessage())
            { 
                try
                {
                    // Turned off for the DXL export and body stages; it is set back to true only
                    // after the HTML body has been assigned.
                    m_session.ConvertMime = false;
                    _doc.GetFirstItem("Form");
                    string Local_xmlString = string.Empty;
                    NotesDXLExporter Local_dxlexp = m_session.CreateDXLExporter();
                    // Notes bitmaps come out as GIF data, which is one of the image element names
                    // the picture pass accepts.
                    Local_dxlexp.ConvertNotesbitmapsToGIF = true;
                    // Leaving out the DOCTYPE lets the DXL string load into an XmlDocument without
                    // a DTD declaration.
                    Local_dxlexp.OutputDOCTYPE = false;                           
                    string Local_dxl = Local_dxlexp.Export(_doc);
                    XmlDocument Local_xmldoc = new XmlDocument();
                    // With no resolver, no external DTD or entity is fetched while the DXL is
                    // parsed.
                    Local_xmldoc.XmlResolver = null;
                    // Assigning InnerXml parses the whole export; malformed DXL throws here,
                    // outside any stage catch, so the exception reaches the caller.
                    Local_xmldoc.InnerXml = Local_dxl;
                    List<NotesCIDImage> Local_notesLinks = new List<NotesCIDImage>();
                    // The list is live, so it is read after the par removal below and no longer
                    // holds pictures that sat inside the removed par elements.
                    XmlNodeList Local_pictureList = Local_xmldoc.GetElementsByTagName("picture");
                    // The index is appended to the document's UniversalID so that each picture
                    // gets its own content id.
                    int Local_pictureIndex = 0;
                    
                    // Every direct par child of a richtext element, with all it contains, is
                    // dropped from the DOM before the picture, link and font passes run, so that
                    // content never reaches the HTML body.
                    foreach (XmlNode Local_child in Local_xmldoc.GetElementsByTagName("richtext"))
                    {
                        // A copy of the children is walked, since removing a par would end a walk
                        // over the live list.
                        foreach (XmlNode Local_innerChild in Local_child.ChildNodes.Cast<XmlNode>().ToList())
                        {                            
                            // Only par children are removed; other children of the richtext
                            // element stay in place.
                            if (Local_innerChild.Name == "par")
                            {
                                Local_child.RemoveChild(Local_innerChild);
                            }
                        }
                    }
                    if (Local_pictureList.Count > 0)
                    {
                        try
                        {
                            foreach (XmlNode Local_childNode in Local_pictureList)
                            {
                                // For a UniversalID of "ABC", the pictures get "ABC0", "ABC1" and
                                // so on; the index grows for every picture, including one with no
                                // image child, so ids can skip numbers.
                                string Local_cid = _doc.UniversalID + Local_pictureIndex++;
                                foreach (XmlNode Local_innerChild in Local_childNode.ChildNodes)
                                {
                                    // Only the first child named gif, jpeg or jpg is taken, and
                                    // the break stops the search there; a picture with none adds
                                    // nothing to the list.
                                    if (Local_innerChild.Name == "gif" || Local_innerChild.Name == "jpeg" || Local_innerChild.Name == "jpg")
                                    {
                                        // Each entry keeps the element name as the type, the
                                        // content id, the base64 text with newlines trimmed from
                                        // both ends, the picture node and its attribute
                                        // collection.
                                        Local_notesLinks.Add(new NotesCIDImage(Local_innerChild.Name, Local_cid, Local_innerChild.InnerText.Trim('\n'), Local_childNode, Local_childNode.Attributes));
                                        break;
                                    }
                                }                               
                            }
                            // Each recorded picture is emptied and given one img child whose src
                            // is "cid:" plus its content id, the same id later set as the
                            // ContentId of its linked resource.
                            foreach (NotesCIDImage _docLink in Local_notesLinks)
                            {
                                // RemoveAll clears both the child nodes and the attributes of the
                                // picture node.
                                _docLink.XmlNode.RemoveAll();
                                XmlNode _imgNode = Local_xmldoc.CreateElement("img");
                                XmlAttribute _srcAttr = Local_xmldoc.CreateAttribute("src");
                                _srcAttr.Value = "cid:" + _docLink.CID;
                                _imgNode.Attributes.Append(_srcAttr);
                                foreach (XmlAttribute attr in _docLink.Attributes)
                                {
                                    _imgNode.Attributes.Append(attr);
                                }
                                _docLink.XmlNode.AppendChild(_imgNode);                     
                            }
                        }
                        catch (Exception) { }
                    }                   
                    try
                    {
                        // Each urllink is rebuilt as an anchor: its first child carries the link's
                        // attributes, and the remaining content becomes the anchor text.
                        XmlNodeList Local_urlLinkList = Local_xmldoc.GetElementsByTagName("urllink");
                        string Local_hLink = string.Empty;                       
                        foreach (XmlNode _node in Local_urlLinkList)
                        {
                            try
                            {
                                // Reset for each link so that one link's anchor text is not
                                // carried into the next.
                                Local_hLink = string.Empty;
                                // A urllink with no children gives null here; RemoveChild then
                                // throws and the inner catch leaves that link unchanged.
                                XmlNode Local_urlNode = _node.FirstChild;
                                _node.RemoveChild(Local_urlNode);
                                // The detached node keeps its attributes, so they can still be
                                // read after it has been removed.
                                foreach (XmlNode Local_childNode in Local_urlNode.Attributes)
                                {
                                    switch (Local_childNode.Name)
                                    {
                                        case "title":
                                                Local_hLink += " .<a href=\"" + Local_childNode.Value + "\">";
                                                break;                                           
                                        case "href":
                                                 Local_hLink += " <a href=\"" + (Local_childNode.Value == "typeNotesLink" ? " mailto:Local_Value" : Local_childNode.Value) + "\">" ;
                                                 break;
                                        default: break;
                                    }
                                }  
                                // The targets attribute chooses the label placed before the link
                                // text, and links without it are labelled as web pages.
                                if (Local_urlNode.Attributes.GetNamedItem("targets") != null)
                                {
                                    string target = Local_urlNode.Attributes.GetNamedItem("targets").Value;
                                    switch (target)
                                    {
                                        case "Function":
                                            // Assigning InnerXml parses the string as XML, so each
                                            // target closes the anchor it opens.
                                            _node.InnerXml = Local_hLink + "(Function)" + _node.InnerXml + "</a>. " ;
                                            break;
                                        case "NotesFragment":
                                            _node.InnerXml = Local_hLink + "(Notes Fragment)" + _node.InnerXml + "</a>. ";
                                            break;
                                        case "NotesView":
                                            _node.InnerXml = Local_hLink + "(Notes View)" + _node.InnerXml + "</a> ";
                                            break;
                                        case "NotesDatabase":
                                            _node.InnerXml = Local_hLink + "(Notes Database)" + _node.InnerXml + "</a>. ";
                                            break;
                                        case "NotesDocument":
                                            _node.InnerXml = Local_hLink + "(Notes Document)" + _node.InnerXml + "</a> ";
                                            break;
                                        case "Element":
                                            _node.InnerXml = Local_hLink + "(Element)" +_node.InnerXml + "</a>. ";
                                            break;
                                        case "NotesLink":
                                            _node.InnerXml = Local_hLink + "(Notes Link)" + _node.InnerXml + "</a> ";
                                            break;
                                        // For any other target value, nothing is written back, so
                                        // the node keeps only its text, without its first child
                                        // and without an anchor.
                                        default: break;
                                    }
                                }
                                else
                                {
                                    // If neither href nor title was found, the opening tag is
                                    // empty, the lone "</a>" fails to parse, and the catch leaves
                                    // the node with its first child removed.
                                    _node.InnerXml = Local_hLink + " (Web-Page)" +_node.InnerXml + "</a>. ";
                                }
                            }
                            catch (Exception) { }
                        }
                        // The body is built only from the children of font elements, in document
                        // order; text outside any font element is left out.
                        foreach (XmlNode _node in Local_xmldoc.GetElementsByTagName("font"))
                        {
                            foreach (XmlNode _fontChild in _node.ChildNodes)
                            {
                                // Each child is appended as serialised XML, DXL tags included; the
                                // string replacements below turn some of those tags into HTML.
                                Local_xmlString += convertNodesToMsg(_fontChild);
                            }
                            // Each run of five "&nbsp" is collapsed to a single "&nbsp".
                            Local_xmlString = Local_xmlString.Replace("&nbsp&nbsp&nbsp&nbsp&nbsp", "&nbsp");
                        }
                        // The full markup of each par still in the document is cut out of the
                        // string wherever it appears as text.
                        foreach (XmlNode _node in Local_xmldoc.GetElementsByTagName("par"))
                        {
                            Local_xmlString = Local_xmlString.Replace(_node.OuterXml, string.Empty);
                        }                        
                        // Closing par tags become line breaks first, so the closing-tag
                        // replacement at the end of the next line but one has nothing left to
                        // match.
                        Local_xmlString = Local_xmlString.Replace("</par>", "<br>");
                        // Only a bare "<par>" is matched; an opening tag that has attributes is
                        // left as it is.
                        Local_xmlString = Local_xmlString.Replace("<par>", "<p>");
                        Local_xmlString = Local_xmlString.Replace("</par>", string.Empty).Replace("<font>", "");                        
                        // If any step of this stage throws, the catch leaves the body string as it
                        // stood at that point, possibly without the html wrapper.
                        Local_xmlString = "<html>" + Local_xmlString + "</html>";
                    }
                    catch (Exception) { }
                    
                    // The picture resources are added only when the body holds an img tag, which
                    // happens when a rewritten picture sat inside a font element.
                    if (Local_xmlString.Contains("<img"))
                    {
                        foreach (NotesCIDImage _embLink in Local_notesLinks)
                        {
                            try
                            {
                                // The base64 text is decoded into a stream, and the MIME type is
                                // "image/" plus the element name, such as "image/gif" or
                                // "image/jpeg"; invalid base64 throws and only that image is
                                // skipped.
                                LinkedResource Local_res = new LinkedResource(new MemoryStream(Convert.FromBase64String(_embLink.Image)), "image/" + _embLink.Type);
                                // This id matches the "cid:" source written into the img element,
                                // which ties the image to its place in the body.
                                Local_res.ContentId = _embLink.CID;                              
                                Local_msg.LinkedResources.Add(Local_res);                         
                            }
                            catch (Exception) { }
                        }
                    }
                    // The list is rebuilt from attachment elements titled "Form"; this block has
                    // no catch of its own, so an error here, such as a matching attachment with no
                    // child, reaches the caller.
                    if (Local_xmlString.Contains("<attachment"))
                    {
                        string Local_data = string.Empty;
                        foreach (XmlNode _node in Local_xmldoc.GetElementsByTagName("attachment"))
                        {
                            // The null-conditional read skips attachment elements that have no
                            // title attribute.
                            if (_node.Attributes.GetNamedItem("title")?.InnerText == "Form")
                            {
                                Local_data = Local_data + htmlDecode(_node.FirstChild.InnerXml + "</a>");
                            }
                        }
                        // The decoded markup of the Form attachments is passed to GetMembers, and
                        // its result replaces the picture list before the resources are added.
                        Local_notesLinks = GetMembers(Local_data);
                        foreach (NotesCIDImage _docLink in Local_notesLinks)
                        {
                            try
                            {
                                LinkedResource Local_res = new LinkedResource(new MemoryStream(Convert.FromBase64String(_docLink.Image)), "image/" + _docLink.Type);
                                Local_res.ContentId = _docLink.CID;                              
                                Local_msg.LinkedResources.Add(Local_res);                       
                            }
                            catch (Exception) { }
                        }
                    }                    
                    // The DXL image element names are changed to img tags, and image wrapper tags
                    // and anchor tags are removed from the text.
                    Local_xmlString = Local_xmlString.Replace("<gif>", "<img>");
                    Local_xmlString = Local_xmlString.Replace("<jpeg>", "<img>");
                    Local_xmlString = Local_xmlString.Replace("<jpg>", "<img>");
                    Local_xmlString = Local_xmlString.Replace("</gif>", "</img>");
                    Local_xmlString = Local_xmlString.Replace("</jpg>", "</img>");
                    Local_xmlString = Local_xmlString.Replace("</jpeg>", "</img>");                    
                    Local_xmlString = Local_xmlString.Replace("<image", "");
                    Local_xmlString = Local_xmlString.Replace("</image>", "");  
                    Local_xmlString = Local_xmlString.Replace("<anchor>", "");
                    // Decoding runs after all the replacements, so escaped markup in the text, for
                    // example "&lt;b&gt;", becomes real tags in the body.
                    Local_msg.HtmlBody = htmlDecode(Local_xmlString, "htmlBody");
                    // The flag is turned back on before the recipient, subject, sender and date
                    // items are read.
                    m_session.ConvertMime = true;
                    try
                    {
                        string Local_bcclist = string.Empty;
                        string Local_email = string.Empty;
                        object[] Local_bcc = null;
                        // Each BlindCopyTo value is added after a comma; a value that starts with
                        // "CN=" is rewritten first, so "CN=User/OU=Sales/O=Corp" becomes
                        // "User/OU=Sales.Corp" and then "User@OU=Sales.Corp", because it has no
                        // '@'.
                        if (_doc.GetItemValue("BlindCopyTo") != null)
                        {
                            Local_bcc = _doc.GetItemValue("BlindCopyTo");
                            foreach (string _bcc in Local_bcc)
                            {
                                if (_bcc.StartsWith("CN="))
                                {
                                    Local_email = _bcc.Replace("CN=", string.Empty).Replace("/O=",".");
                                    if (Local_email.IndexOf('@')< 0)
                                    {
                                        Local_email = Local_email.Replace('/', '@');
                                    }
                                    Local_bcclist = Local_bcclist + "," + Local_email;
                                }
                                else
                                {
                                    Local_bcclist = Local_bcclist + "," + _bcc;
                                }
                            }                            
                            
                            // The trims remove the comma added before the first entry, along with
                            // any dots or commas left at the ends.
                            Local_bcclist = Local_bcclist.TrimEnd('.', ',');
                            Local_bcclist = Local_bcclist.TrimStart('.', ',', ';');
                        }

                        // The list is rebuilt when it is empty, or when the item has more values
                        // than the comma-separated parts plus one; three values giving "a,b,c"
                        // make 3 > 4 false, so that list is kept. The Length check is skipped when
                        // the list is empty.
                        if (Local_bcclist == string.Empty || Local_bcc.Length > (Local_bcclist.Split(',').Length) + 1)
                        {
                            Local_bcclist = string.Empty;
                            Local_bcc = _doc.GetItemValue("BlindCopyTo");
                            foreach (string _bcc in Local_bcc)
                            {
                                if (_bcc.StartsWith("CN="))
                                {
                                    Local_email = _bcc.Replace("CN=",string.Empty).Replace("/O=",".");
                                    if (Local_email.IndexOf('@')< 0)
                                    {
                                        Local_email = Local_email.Replace('/', '@');
                                    }
                                    Local_bcclist = Local_bcclist + "," + Local_email;
                                }
                                else
                                {
                                    Local_bcclist = Local_bcclist + "," + _bcc;
                                }
                            }                            
                            Local_bcclist = Local_bcclist.TrimEnd('.', ',');
                            Local_bcclist = Local_bcclist.TrimStart('.', ',', ';');
                        }
                        // If the list is still empty, the item's whole text is taken as one string
                        // and rewritten only when it starts with "CN=".
                        if ((Local_bcclist == string.Empty))
                        {
                            // When there is no BlindCopyTo item, GetFirstItem gives null, reading
                            // Text throws, and the catch leaves Bcc unset.
                            Local_bcclist = _doc.GetFirstItem("BlindCopyTo").Text;
                            if (Local_bcclist.StartsWith("CN="))
                            {
                                Local_bcclist = Local_bcclist.Replace("CN=",string.Empty).Replace("/O=",".");
                                if (Local_bcclist.IndexOf('@')< 0)
                                {
                                    Local_bcclist = Local_bcclist.Replace('/', '@');
                                }
                            }
                        }

                        Local_msg.Bcc = Local_bcclist;
                    }
                    catch (Exception) { }

                    // The carbon-copy list is built in the same steps as the blind-copy list, from
                    // the CopyTo item.
                    try
                    {
                        string Local_cclist = string.Empty;
                        string Local_email = string.Empty;
                        object[] Local_cc = null;
                        if (_doc.GetItemValue("CopyTo") != null)
                        {
                            Local_cc = _doc.GetItemValue("CopyTo");
                            foreach (string _cc in Local_cc)
                            {
                                if (_cc.StartsWith("CN="))
                                {
                                    Local_email = _cc.Replace("CN=", string.Empty).Replace("/O=",".");
                                    if (Local_email.IndexOf('@')< 0)
                                    {
                                        Local_email = Local_email.Replace('/', '@');
                                    }
                                    Local_cclist = Local_cclist + "," + Local_email;
                                }
                                else
                                {
                                    Local_cclist = Local_cclist + "," + _cc;
                                }
                            }                            
                            Local_cclist = Local_cclist.TrimEnd('.', ',');
                            Local_cclist = Local_cclist.TrimStart('.', ',', ';');
                        }
                        // The same rebuild rule applies: an empty list, or more values than the
                        // comma-separated parts plus one.
                        if (Local_cclist == string.Empty || Local_cc.Length > (Local_cclist.Split(',').Length) + 1)
                        {

                            Local_cclist = string.Empty;
                            Local_cc = _doc.GetItemValue("CopyTo");
                            foreach (string _cc in Local_cc)
                            {
                                if (_cc.StartsWith("CN="))
                                {
                                    Local_email = _cc.Replace("CN=",string.Empty).Replace("/O=",".");
                                    if (Local_email.IndexOf('@')< 0)
                                    {
                                        Local_email = Local_email.Replace('/', '@');
                                    }
                                    Local_cclist = Local_cclist + "," + Local_email;
                                }
                                else
                                {
                                    Local_cclist = Local_cclist + "," + _cc;
                                }
                            }                        
                            Local_cclist = Local_cclist.TrimEnd('.', ',');
                            Local_cclist = Local_cclist.TrimStart('.', ',', ';');
                        }
                        if ((Local_cclist == string.Empty))
                        {
                            // With no CopyTo item, reading Text throws and the catch leaves CC
                            // unset.
                            Local_cclist = _doc.GetFirstItem("CopyTo").Text;
                            if (Local_cclist.StartsWith("CN="))
                            {
                                Local_cclist = Local_cclist.Replace("CN=",string.Empty).Replace("/O=",".");
                                if (Local_cclist.IndexOf('@')< 0)
                                {
                                    Local_cclist = Local_cclist.Replace('/', '@');
                                }
                            }
                        }

                        Local_msg.CC = Local_cclist;
                    }
                    catch (Exception) { }

                    try
                    {
                        // A document without a Subject item gets an empty subject, not an unset
                        // one.
                        if (_doc.GetFirstItem("Subject") != null)
                        {
                            Local_msg.Subject = DisplayString(_doc.GetItemValue("Subject"));
                        }
                        else
                        {
                            Local_msg.Subject = string.Empty;
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        string Local_from = string.Empty;
                        if (_doc.GetItemValue("From") != null)
                        {
                            Local_from = DisplayString(_doc.GetItemValue("From"));
                            // A From value in "CN=" form is replaced by the INetFrom item.
                            if (Local_from.StartsWith("CN="))
                            {
                                Local_from = DisplayString(_doc.GetItemValue("INetFrom"));
                            }
                        }
                        if (Local_from == string.Empty)
                        {
                            // This fallback changes "CN=User/O=Corp" to "User.Corp", but unlike
                            // the recipient lists it does not turn '/' into '@'.
                            Local_from = _doc.GetFirstItem("From").Text;
                            if (Local_from.StartsWith("CN="))
                            {
                                Local_from = Local_from.Replace("CN=",string.Empty).Replace("/O=",".");
                            }
                        }                        
                        Local_msg.From = Local_from;
                    }
                    catch (Exception) { }


                    // The To list is built in the same steps as the copy lists, from the SendTo
                    // item.
                    try
                    {
                        string Local_to = string.Empty;
                        string Local_email = string.Empty;
                        object[] Local_sendTo = null;
                        if (_doc.GetItemValue("SendTo") != null)
                        {
                            Local_sendTo = _doc.GetItemValue("SendTo");
                            foreach (string _to in Local_sendTo)
                            {                                
                                if (_to.StartsWith("CN="))
                                {
                                    Local_email = _to.Replace("CN=",string.Empty).Replace("/O=",".");
                                    if (Local_email.IndexOf('@')< 0)
                                    {
                                        Local_email = Local_email.Replace('/', '@');
                                    }
                                    Local_to = Local_to + "," + Local_email;
                                }
                                else
                                {
                                    Local_to = Local_to + "," + _to;
                                }
                            }
                            Local_to = Local_to.TrimEnd('.', ',');
                            Local_to = Local_to.TrimStart('.', ',', ';');
                        }
                        if (Local_to == string.Empty || Local_sendTo.Length > (Local_to.Split(',').Length) + 1)
                        {
                            Local_to = string.Empty;
                            Local_sendTo = _doc.GetItemValue("SendTo"); 
                            foreach (string _to in Local_sendTo)
                            {
                                if (_to.StartsWith("CN="))
                                {
                                    Local_email = _to.Replace("CN=",string.Empty).Replace("/O=",".");
                                    if (Local_email.IndexOf('@')< 0)
                                    {
                                        Local_email = Local_email.Replace('/', '@');
                                    }
                                    Local_to = Local_to + "," + Local_email;
                                }
                                else
                                {
                                    Local_to = Local_to + "," + _to;
                                }
                            }
                            Local_to = Local_to.TrimEnd('.', ',');
                            Local_to = Local_to.TrimStart('.', ',', ';');
                        }
                        if ((Local_to == string.Empty))
                        {
                            Local_to = _doc.GetFirstItem("SendTo").Text;
                            if (Local_to.StartsWith("CN="))
                            {
                                Local_to = Local_to.Replace("CN=",string.Empty).Replace("/O=",".");
                                if (Local_to.IndexOf('@')< 0)
                                {
                                    Local_to = Local_to.Replace('/', '@');
                                }
                            }
                        }                        
                        Local_msg.To = Local_to;                        
                        // The date is read from DeliveredDate and falls back to PostedDate if that
                        // conversion throws; because it sits inside the To try, an earlier failure
                        // in this block skips it.
                        try
                        {
                            Local_msg.Date = Convert.ToDateTime(DisplayString(_doc.GetItemValue("DeliveredDate")));
                        }
                        catch (Exception)
                        {
                            Local_msg.Date = Convert.ToDateTime(DisplayString(_doc.GetItemValue("PostedDate")));
                        }                      
                    }
                    catch (Exception) { }
                    // If DeliveredDate cannot be converted here, the catch keeps whatever date was
                    // already set.
                    try
                    {
                        Local_msg.Date = Convert.ToDateTime(DisplayString(_doc.GetItemValue("DeliveredDate")));
                    }
                    catch (Exception) { } 

                    
                    try
                    {
                        // Only documents that report embedded objects are scanned for $File items,
                        // whose values are the names of the attached files.
                        if (_doc.HasEmbedded == true)
                        {
                            object[] Local_items = _doc.Items;
                            string Local_path = string.Empty;
                            for (int i = 0; i < Local_items.Length; i++)
                            {
                                NotesItem Local_item = (NotesItem)Local_items[i];
                                if (Local_item.Name.Equals("$File"))
                                {
                                    object[] Local_fileNames = (object[])Local_item.Values;
                                    for (int j = 0; j < Local_fileNames.Length; j++)
                                    {
                                        try
                                        {
                                            NotesEmbeddedObject _obj = _doc.GetAttachment(Local_fileNames[j].ToString());
                                            string Local_tempDir = Path.GetFullPath(Path.GetTempPath());
                                            // The decoded attachment name is added to the full
                                            // temp path and resolved, which collapses any relative
                                            // segments in the name.
                                            Local_path = Path.GetFullPath(Local_tempDir + htmlDecode(_obj.Name, "htmlBody"));
                                            // The resolved path must start with the temp folder
                                            // and be longer than it: a name such as
                                            // "..\report.txt" resolves to the parent folder and an
                                            // empty name gives the folder itself, so both are
                                            // skipped.
                                            if (!Local_path.StartsWith(Local_tempDir, StringComparison.OrdinalIgnoreCase) || Local_path.Length == Local_tempDir.Length)
                                            {
                                                continue;
                                            }
                                            _obj.ExtractFile(Local_path);
                                            // The file is attached from the path it was just
                                            // extracted to; a failure skips only this file.
                                            Local_msg.AddAttachment(new Attachment(Local_path));
                                        }
                                        catch (Exception) { }
                                    }
                                }
                            }
                        }

                        // The conversion runs inside the attachment try, so an error while reading
                        // the items skips it and the empty message from the start is returned.
                        Local_mapimsg = MapiMessage.FromMailMessage(Local_msg);
                        // Every message is marked as coming from the internet, and only a message
                        // with attachments also gets the has-attachment flag.
                        if (Local_msg.Attachments.Count > 0)
                        {
                            Local_mapimsg.SetMessageFlags(MapiMessageFlags.MSGFLAG_ORIGIN_INTERNET);                           
                            Local_mapimsg.SetMessageFlags(MapiMessageFlags.MSGFLAG_HASATTACH);
                        }
                        else
                        {
                            Local_mapimsg.SetMessageFlags(MapiMessageFlags.MSGFLAG_ORIGIN_INTERNET);       
                        }
                        try
                        {
                            // The delivery time uses the same fallback as the mail date, falling
                            // back to PostedDate if DeliveredDate cannot be converted.
                            Local_mapimsg.DeliveryTime = Convert.ToDateTime(DisplayString(_doc.GetItemValue("DeliveredDate")));
                        }
                        catch (Exception)
                        {
                            Local_mapimsg.DeliveryTime = Convert.ToDateTime(DisplayString(_doc.GetItemValue("PostedDate")));
                        }
                        try
                        {
                            // The submit time comes only from DeliveredDate, and a failed
                            // conversion leaves it unset.
                            Local_mapimsg.ClientSubmitTime = Convert.ToDateTime(DisplayString(_doc.GetItemValue("DeliveredDate")));
                        }
                        catch (Exception) { }
                    }
                    catch (Exception) { }
                  
                }
                catch (Exception)
                {
                    // A failure outside the stages' own catches is passed on to the caller, instead
                    // of returning the empty MapiMessage created at the start.
                    throw;
                } 
            }            
            // The message is returned whether the stages filled it fully or left some fields
            // unset.
            return Local_mapimsg;
        }

        /// <summary>
        /// Decodes the HTML character references in the text, for example "&amp;amp;" to "&amp;".
        /// </summary>
        private string htmlDecode(string text)
        {
            // Numeric references are decoded as well, so "&#60;" becomes "<".
            return HttpUtility.HtmlDecode(text);
        }

        /// <summary>
        /// Decodes the HTML character references in a message part; the part's name, such as
        /// "htmlBody", says what the text is.
        /// </summary>
        private string htmlDecode(string text, string part)
        {
            // Hands the text to the one-argument overload, so every call decodes through
            // HttpUtility.HtmlDecode.
            return htmlDecode(text);
        }

        /// <summary>
        /// Gives the node's markup as it stands; the caller turns its par, picture and anchor tags
        /// into HTML.
        /// </summary>
        private string convertNodesToMsg(XmlNode node)
        {
            // OuterXml includes the element's tags and attributes and keeps text escaped, so
            // "&lt;" in a text node stays escaped until the body is decoded.
            return node.OuterXml;
        }
    }
}
