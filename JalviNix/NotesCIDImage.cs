/*
 * Bundles an image record: type, CID and image strings plus an XmlNode and attribute collection,
 * all set by the constructor and settable afterwards.
 */
using System;
using System.Xml;

namespace JalviNix
{
    class NotesCIDImage
    {
        /// <summary>
        /// Stores each argument as given, with no checks; the attribute collection reference is
        /// kept rather than copied.
        /// </summary>
        public NotesCIDImage(String type, String cid, String image, XmlNode node, XmlAttributeCollection attributes)
        {
            this.Type = type;
            this.CID = cid;
            this.Image = image;
            this.XmlNode = node;
            this.Attributes = attributes;
        }
        public String Type { get; set; }
        public String CID { get; set; }
        public String Image { get; set; }
        public XmlNode XmlNode { get; set; }
        public XmlAttributeCollection Attributes { get; set; }

    }
}
