/*
 * Converts a Domino document into Aspose.Email MAPI notes, MAPI tasks and Exchange tasks. Each
 * converter walks the document's items once and copies values by item name, so a later item with a
 * mapped name overwrites an earlier one. If the document has embedded objects, each file named in
 * a "$FILE" item is extracted to the temp folder, read into an attachment and then deleted. The
 * Msg-returning variants save the built item to a memory stream and reload it as a MapiMessage.
 * Small helpers read array values, build temp paths and clean text.
 */
using System;
using System.Text;
using Domino;
using Aspose.Email.Mapi;
using Aspose.Email;
using Aspose.Email.Calendar;
using System.IO;
using System.Text.RegularExpressions;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Exchange.WebService;

namespace NordeLix
{
    public partial class NSFUtility
    {

        /// <summary>
        /// Builds a MapiNote from the document's subject, body, categories and "ExpiresDateTime",
        /// which goes into the note's CreationDate, and from its file attachments.
        /// </summary>
        public MapiNote ToMapiNoteItem(NotesDocument Mail)
        {

            MapiNote mapimessage = new MapiNote();

            // Items is read as a plain Array so each element can be fetched by index and cast to
            // NotesItem.
            Array itemArray = (Array)Mail.Items;

            for (int i = 0; i < itemArray.Length; i++)
            {
                NotesItem item = (NotesItem)itemArray.GetValue(i);


                // Names are compared with ==, which is ordinal and case-sensitive, so an item
                // named "subject" is not picked up.
                if (item.Name == "Subject")
                {
                    mapimessage.Subject = item.Text;
                }
                if (item.Name == "ExpiresDateTime")
                {
                    // Convert.ToDateTime parses with the current culture and throws
                    // FormatException on text it cannot parse. ToUniversalTime treats the
                    // unspecified result as local time, so 10:00 parsed on a UTC+2 machine is
                    // stored as 08:00 UTC.
                    mapimessage.CreationDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                if (item.Name == "Body" || item.Name == "RTBODY")
                {
                    // When both "Body" and "RTBODY" exist, whichever comes later in the item order
                    // is kept.
                    mapimessage.Body = item.Text;
                }
                if (item.Name == "Categories")
                {
                    // Only the first element of the converted value is kept, as the first category.
                    mapimessage.Categories[0] = DisplayString(item.Values);
                }

            }
            // HasEmbedded gates the second pass, so $FILE items are never read when it is false.
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("$FILE"))
                    {
                        object[] attinfo = (object[])item.Values;
                        // One $FILE item can hold several file names, and each one is handled
                        // separately.
                        foreach (object filename in attinfo)
                        {
                            // The steps must run in this order: extract to the temp path, read the
                            // bytes back, then delete the file. The temp path keeps only the
                            // file-name part of the attachment name, so "docs\a.txt" lands at the
                            // temp folder's "a.txt". Two attachments with the same file name share
                            // one path, which works only because each is deleted before the next
                            // is extracted.
                            Mail.GetAttachment(filename.ToString()).ExtractFile(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                            mapimessage.Attachments.Add(Mail.GetAttachment(filename.ToString()).Name, File.ReadAllBytes(TempFilePath(Mail.GetAttachment(filename.ToString()).Name)));
                            File.Delete(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                        }

                    }

                }

            }
            return mapimessage;
        }

        /// <summary>
        /// Builds the same MapiNote as ToMapiNoteItem, then returns it in MSG form as a
        /// MapiMessage.
        /// </summary>
        public MapiMessage ToMapiNote(NotesDocument Mail)
        {

            MapiNote mapimessage = new MapiNote();

            Array itemArray = (Array)Mail.Items;

            for (int i = 0; i < itemArray.Length; i++)
            {
                NotesItem item = (NotesItem)itemArray.GetValue(i);


                if (item.Name == "Subject")
                {
                    mapimessage.Subject = item.Text;
                }
                if (item.Name == "ExpiresDateTime")
                {
                    mapimessage.CreationDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                if (item.Name == "Body" || item.Name == "RTBODY")
                {
                    mapimessage.Body = item.Text;
                }
                if (item.Name == "Categories")
                {
                    mapimessage.Categories[0] = DisplayString(item.Values);
                }
            }
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("$FILE"))
                    {
                        object[] attinfo = (object[])item.Values;
                        foreach (object filename in attinfo)
                        {
                            Mail.GetAttachment(filename.ToString()).ExtractFile(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                            mapimessage.Attachments.Add(Mail.GetAttachment(filename.ToString()).Name, File.ReadAllBytes(TempFilePath(Mail.GetAttachment(filename.ToString()).Name)));
                            File.Delete(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                        }

                    }

                }

            }


            MemoryStream ms = new MemoryStream();
            // Saving as MSG and reading it back turns the note into a MapiMessage.
            mapimessage.Save(ms, NoteSaveFormat.Msg);
            // The stream is left at its end after Save, so it must be rewound or FromStream would
            // find no data.
            ms.Position = 0;
            return MapiMessage.FromStream(ms);

        }

        /// <summary>
        /// Builds a MapiTask from the subject, start, due and completion dates, completion flag,
        /// body and categories, plus the file attachments. Unlike the note converters, only "Body"
        /// is read here, not "RTBODY".
        /// </summary>
        public MapiTask ToMapiTaskItem(NotesDocument Mail)
        {

            MapiTask mapimessage = new MapiTask();

            Array itemArray = (Array)Mail.Items;

            for (int i = 0; i < itemArray.Length; i++)
            {
                NotesItem item = (NotesItem)itemArray.GetValue(i);


                if (item.Name == "Subject")
                {
                    mapimessage.Subject = item.Text;
                }
                if (item.Name == "StartDate")
                {
                    // Uses the same culture-dependent parse and local-to-UTC shift as the note
                    // dates.
                    mapimessage.StartDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                if (item.Name == "DueDateTime")
                {
                    mapimessage.DueDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                // A TaskComplete item of "1" marks the task completed; any other value leaves it in
                // progress.
                if (item.Name == "TaskComplete")
                {
                    mapimessage.Status = item.Text == "1" ? MapiTaskStatus.Completed : MapiTaskStatus.InProgress;


                }
                if (item.Name == "Body")
                {
                    mapimessage.Body = item.Text;
                }
                if (item.Name == "Categories")
                {
                    // Tasks take the item's whole text form as the first category, where the note
                    // converters take only the first value through DisplayString.
                    mapimessage.Categories[0] = item.Text;
                }
                if (item.Name == "DateCompleted")
                {
                    // A DateCompleted item sets the date without touching Status, which still
                    // comes only from TaskComplete.
                    mapimessage.DateCompleted = Convert.ToDateTime(item.Text).ToUniversalTime();
                }


            }
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("$FILE"))
                    {
                        object[] attinfo = (object[])item.Values;
                        foreach (object filename in attinfo)
                        {
                            Mail.GetAttachment(filename.ToString()).ExtractFile(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                            mapimessage.Attachments.Add(Mail.GetAttachment(filename.ToString()).Name, File.ReadAllBytes(TempFilePath(Mail.GetAttachment(filename.ToString()).Name)));
                            File.Delete(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                        }


                    }

                }
            }

            return mapimessage;
        }


        /// <summary>
        /// Builds the same MapiTask as ToMapiTaskItem, then returns it in MSG form as a
        /// MapiMessage.
        /// </summary>
        public MapiMessage ToMapiTask(Domino.NotesDocument Mail)
        {

            MapiTask mapimessage = new MapiTask();

            Array itemArray = (Array)Mail.Items;

            for (int i = 0; i < itemArray.Length; i++)
            {
                NotesItem item = (NotesItem)itemArray.GetValue(i);


                if (item.Name == "Subject")
                {
                    mapimessage.Subject = item.Text;
                }
                if (item.Name == "StartDate")
                {
                    mapimessage.StartDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                if (item.Name == "DueDateTime")
                {
                    mapimessage.DueDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                if (item.Name == "TaskComplete")
                {
                    mapimessage.Status = item.Text == "1" ? MapiTaskStatus.Completed : MapiTaskStatus.InProgress;


                }
                if (item.Name == "Body")
                {
                    mapimessage.Body = item.Text;
                }
                if (item.Name == "Categories")
                {
                    mapimessage.Categories[0] = item.Text;
                }
                if (item.Name == "DateCompleted")
                {
                    mapimessage.DateCompleted = Convert.ToDateTime(item.Text).ToUniversalTime();
                }


            }
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("$FILE"))
                    {
                        object[] attinfo = (object[])item.Values;
                        foreach (object filename in attinfo)
                        {
                            Mail.GetAttachment(filename.ToString()).ExtractFile(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                            mapimessage.Attachments.Add(Mail.GetAttachment(filename.ToString()).Name, File.ReadAllBytes(TempFilePath(Mail.GetAttachment(filename.ToString()).Name)));
                            File.Delete(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                        }

                    }

                }
            }


            MemoryStream ms = new MemoryStream();
            // TaskSaveFormat.Msg is used here in place of the note format, and the stream is
            // rewound before reloading.
            mapimessage.Save(ms, TaskSaveFormat.Msg);
            ms.Position = 0;
            return MapiMessage.FromStream(ms);

        }

        /// <summary>
        /// Builds a MapiTask in the same way and then copies part of it into an ExchangeTask, which
        /// is returned instead.
        /// </summary>
        public ExchangeTask ToMapiETask(NotesDocument Mail)
        {

            MapiTask mapimessage = new MapiTask();

            Array itemArray = (Array)Mail.Items;

            for (int i = 0; i < itemArray.Length; i++)
            {
                NotesItem item = (NotesItem)itemArray.GetValue(i);


                if (item.Name == "Subject")
                {
                    mapimessage.Subject = item.Text;
                }
                if (item.Name == "StartDate")
                {
                    mapimessage.StartDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                if (item.Name == "DueDateTime")
                {
                    mapimessage.DueDate = Convert.ToDateTime(item.Text).ToUniversalTime();
                }
                if (item.Name == "TaskComplete")
                {
                    mapimessage.Status = item.Text == "1" ? MapiTaskStatus.Completed : MapiTaskStatus.InProgress;


                }
                if (item.Name == "Body")
                {
                    mapimessage.Body = item.Text;
                }
                if (item.Name == "Categories")
                {
                    mapimessage.Categories[0] = item.Text;
                }
                if (item.Name == "DateCompleted")
                {
                    mapimessage.DateCompleted = Convert.ToDateTime(item.Text).ToUniversalTime();
                    // The submit flag is set only on the intermediate MapiTask and only when a
                    // DateCompleted item is present.
                    mapimessage.SetMessageFlags(MapiMessageFlags.MSGFLAG_SUBMIT);
                }


            }
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("$FILE"))
                    {
                        object[] attinfo = (object[])item.Values;
                        foreach (object filename in attinfo)
                        {
                            Mail.GetAttachment(filename.ToString()).ExtractFile(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                            mapimessage.Attachments.Add(Mail.GetAttachment(filename.ToString()).Name, File.ReadAllBytes(TempFilePath(Mail.GetAttachment(filename.ToString()).Name)));
                            File.Delete(TempFilePath(Mail.GetAttachment(filename.ToString()).Name));
                        }

                    }

                }
            }



            // Only the subject, start date and due date carry over. Status is NotStarted whatever
            // TaskComplete held, and body, categories and completion date are not copied.
            ExchangeTask eTask = new ExchangeTask()
            {
                Subject = mapimessage.Subject,
                StartDate = mapimessage.StartDate,
                DueDate = mapimessage.DueDate,
                Status = ExchangeTaskStatus.NotStarted

            };
            // Attachments come from the intermediate task, so they have already been extracted
            // from the document and their temp files removed.
            foreach (MapiAttachment attachment in mapimessage.Attachments)
            {
                // Each attachment is rebuilt from its content, under its display name.
                eTask.Attachments.Add(new Aspose.Email.Attachment(new MemoryStream(attachment.Content), attachment.DisplayName));
            }
            return eTask;
        }


        /// <summary>
        /// Returns the first value of a multi-value item as a string, or "" for null. For example,
        /// {"Work","Home"} gives "Work". Any non-null input that is not an object[] throws
        /// InvalidCastException.
        /// </summary>
        public string DisplayString(Object obj)
        {
            if (obj == null)
            {
                return "";
            }
            object[] arr = (Object[])obj;
            return arr[0].ToString();

        }

        /// <summary>
        /// Same as DisplayString, but returns the value at index i, so ({"Work","Home"}, 1) gives
        /// "Home". An index outside the array throws IndexOutOfRangeException.
        /// </summary>
        public string DisplayStringByIndex(Object o, int i)
        {
            if (o == null)
            {
                return "";
            }
            object[] arr = (Object[])o;
            return arr[i].ToString();

        }
        /// <summary>
        /// GetFileName drops any directory part of the name, so files always land directly in the
        /// user's temp folder.
        /// </summary>
        private static string TempFilePath(string name)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetFileName(name));
        }
        /// <summary>
        /// Decodes Base64 text and reads the bytes as UTF-8. Input that is not valid Base64 throws
        /// FormatException.
        /// </summary>
        private string DecodeBase64(string text)
        {
            byte[] decBytes = Convert.FromBase64String(text);
            return Encoding.UTF8.GetString(decBytes);
        }
        /// <summary>
        /// Takes every occurrence of the filter string out of the text, for example "Starts" out
        /// of a calendar subject.
        /// </summary>
        private string ReplaceFilterString(string text, string filter)
        {
            // string.Replace is ordinal and case-sensitive, so "starts" is left in place when the
            // filter is "Starts".
            return text.Replace(filter, string.Empty);
        }
        private string RemoveCharacterReferences(string text)
        {
            // Removes "&#" followed by an optional x and one to five hex or decimal characters. A
            // trailing semicolon is not part of the match, so "a&#65;b<p>c" becomes "a;b\r\nc".
            string pattern = "&#(x)?([0-9|A-F]{1,5})";
            // IgnoreCase lets both "x" and "X" and lowercase hex digits match.
            Regex re = new Regex(pattern, RegexOptions.IgnoreCase);
            // References are removed before "<p>" is turned into a line break. Only the exact
            // lowercase "<p>" is replaced, while "<P>" and "<p class=...>" stay as they are.
            return re.Replace(text, "").Replace("<p>", "\r\n");


        }

    }


}
