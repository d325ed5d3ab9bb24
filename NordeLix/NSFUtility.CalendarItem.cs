/*
 * Converts one Domino calendar document into an Aspose MAPI calendar item. It first collects To
 * and CC recipients, then picks the message class from the $BusyTimeType value. It then copies
 * reminder, sequence, UID, categories, body, location, subject and dates, each guarded so that a
 * missing item keeps the default. When the start date text fails to parse, it falls back to the
 * raw date values. For busy type 8 it shifts those dates by a per-subject counter kept in the
 * shared dicStart field across calls. Finally it copies embedded file attachments through a
 * temporary file.
 */
namespace NordeLix
{
    using System;
    using Aspose.Email.Mapi;

    public partial class NSFUtility
    {
        public MapiCalendar ToMapiCalendarItem(Domino.NotesDocument Mail)
        {
            MapiCalendar Calendar = new MapiCalendar();
            // The recipient collection is filled here but is used only by the busy type 5
            // constructor below.
            MapiRecipientCollection mailRecipientCollection = new MapiRecipientCollection();
            try
            {
                foreach (string recipient in Mail.GetItemValue("Recipients")) // Get recipients
                {
                    try
                    {
                        if (recipient != string.Empty)
                        {
                            // Domino names become address-like strings: "CN=User/O=Org" becomes
                            // "User@Org". Empty entries are skipped, and a failing entry is
                            // dropped without stopping the loop.
                            mailRecipientCollection.Add(recipient.Replace("CN=", string.Empty).Replace("/O=", "@"), string.Empty, MapiRecipientType.MAPI_TO);
                        }
                    }
                    catch (Exception) { }
                }

                foreach (string recipient in Mail.GetItemValue("CopyTo")) // Get CopyTo Recipients
                {
                    try
                    {
                        if (recipient != string.Empty)
                        {
                            mailRecipientCollection.Add(recipient.Replace("CN=", string.Empty).Replace("/O=", "@"), string.Empty, MapiRecipientType.MAPI_CC);
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }

            // The organizer is read outside any try, so an unreadable From item throws out of the
            // method.
            string OrganizerName = (string)Mail.GetItemValue("From")[0];

            if (OrganizerName.Contains("CN="))
            {
                // Every remaining slash also becomes @: "CN=User/OU=Sales/O=Org" becomes
                // "User/OU=Sales@Org", then "User@OU=Sales@Org".
                OrganizerName = OrganizerName.Replace("CN=", string.Empty).Replace("/O=", "@").Replace("/", "@");
            }
            OrganizerName = OrganizerName.Replace('/', '@');

            string busyTimeType = (string)Mail.GetItemValue("$BusyTimeType")[0];

            // Busy type 8 gives a Request, 10 an all-day Out of Office, 5 a Meeting Request with
            // organizer and recipients, and 7 an Appointment. Any other value, including a missing
            // one, gives Meeting Canceled. The DateTime.Now dates are overwritten further down.
            if (busyTimeType == "8")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "IPM.SAMC.Microsoft Schedule.Request", DateTime.Now, DateTime.Now);
            }
            else if (busyTimeType == "10")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "IPM.SAMC.Microsoft Schedule.Out of Office", DateTime.Now, DateTime.Now);
                Calendar.IsAllDay = true;
            }
            else if (busyTimeType == "5")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "IPM.SAMC.Microsoft Schedule.Meeting.Request", DateTime.Now, DateTime.Now, OrganizerName, mailRecipientCollection);
            }
            else if (busyTimeType == "7")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "IPM.SAMC.Microsoft Schedule.Appointment", DateTime.Now, DateTime.Now);
            }
            else
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "IPM.SAMC.Microsoft Schedule.Meeting.Canceled", DateTime.Now, DateTime.Now);
            }

            bool isAlarmSet = false;
            // The reminder is on only when the Alarm text parses as a boolean true, so text such
            // as "1" leaves it off.
            Calendar.ReminderSet = bool.TryParse(Mail.GetItemValue("Alarm")[0], out isAlarmSet) && isAlarmSet;

            if (Calendar.ReminderSet)
            {
                try
                {
                    // If AlarmOffset does not parse as an integer, ReminderDelta and the file
                    // parameter are both left unset.
                    Calendar.ReminderDelta = int.Parse(Mail.GetItemValue("AlarmOffset")[0]);
                    Calendar.ReminderFileParameter = (string)Mail.GetItemValue("Alarm")[0];
                }
                catch (Exception) { }
            }

            try { Calendar.Sequence = int.Parse(Mail.GetItemValue("Sequence")[0]); }
            catch (Exception) { }
            try { Calendar.Uid = (string)Mail.GetItemValue("ApptUNID")[0]; }
            catch (Exception) { }
            try { Calendar.Categories = Array.ConvertAll((object[])Mail.GetItemValue("Categories"), Convert.ToString); }
            catch (Exception) { }
            try { Calendar.Body = Mail.GetFirstItem("Body").Text; }
            catch (Exception) { }
            try { Calendar.Location = (string)Mail.GetItemValue("Location")[0]; }
            catch (Exception) { }

            // The subject is passed through ReplaceFilterString with "Starts" before it is stored.
            // The stored subject is also part of the dicStart key below.
            try { Calendar.Subject = ReplaceFilterString(Mail.GetFirstItem("Subject").Text, "Starts"); }
            catch (Exception) { }
            // Parsed dates are converted to UTC. A parse failure resets StartDate to default, and
            // that value selects the fallback below.
            try { Calendar.StartDate = Convert.ToDateTime(Mail.GetFirstItem("StartDateTime").Text).ToUniversalTime(); }
            catch (Exception) { Calendar.StartDate = default(DateTime); }
            try
            {
                Calendar.EndDate = Convert.ToDateTime(Mail.GetFirstItem("EndDateTime").Text).ToUniversalTime();
                // The message is flagged as read only when the end date parses.
                Calendar.SetMessageFlags(MapiMessageFlags.MSGFLAG_EVERREAD);
            }
            catch (Exception) { }
            // Runs only when the start date text did not parse, so StartDate was reset to its
            // default; the raw item values are then read without a catch, so a missing date item
            // throws out of the method.
            if (Calendar.StartDate == default(DateTime))
            {
                string strStartSubject = string.Empty;
                // The Duration values are joined into the key suffix only for busy type 8.
                object[] MailDurations = (object[])Mail.GetItemValue("Duration");
                if ((string)Mail.GetItemValue("$BusyTimeType")[0] == "8")
                {
                    foreach (object Duration in MailDurations)
                    {
                        strStartSubject += Duration.ToString();
                    }
                    // Each repeat of the same subject and duration key moves the dates one more
                    // day. The first document stores 1 and keeps the raw dates. The second adds 1
                    // day and stores 2, and the third adds 2 days and stores 3.
                    if (dicStart.Contains(Calendar.Subject + strStartSubject))
                    {
                        Calendar.StartDate = Convert.ToDateTime((object)Mail.GetItemValue("StartDateTime")[0]).AddDays((int)dicStart[Calendar.Subject + strStartSubject]);
                        Calendar.EndDate = Convert.ToDateTime((object)Mail.GetItemValue("EndDateTime")[0]).AddDays((int)dicStart[Calendar.Subject + strStartSubject]);
                        dicStart[Calendar.Subject + strStartSubject] = (int)dicStart[Calendar.Subject + strStartSubject] + 1;
                    }
                    else
                    {
                        dicStart.Add(Calendar.Subject + strStartSubject, 1);
                        Calendar.StartDate = Convert.ToDateTime((object)Mail.GetItemValue("StartDateTime")[0]);
                        Calendar.EndDate = Convert.ToDateTime((object)Mail.GetItemValue("EndDateTime")[0]);
                    }
                }
                else
                {
                    // In the fallback branches, dates come from the raw item values and are not
                    // converted to UTC.
                    Calendar.StartDate = Convert.ToDateTime((object)Mail.GetItemValue("StartDateTime")[0]);
                    Calendar.EndDate = Convert.ToDateTime((object)Mail.GetItemValue("EndDateTime")[0]);
                }
            }
            if (Mail.HasEmbedded)
            {
                foreach (Domino.NotesItem notesItem in (object[])Mail.Items)
                {
                    if (notesItem.Name.Equals("$File"))
                    {
                        // Each value of a $File item names one attachment, which is fetched by
                        // that name.
                        object[] AttachmentItem = (object[])notesItem.Values;
                        for (int i = 0; i < AttachmentItem.Length; i++)
                        {
                            var attachment = Mail.GetAttachment(AttachmentItem[i].ToString());
                            string attachmentName = attachment.Name;
                            // Only the file name part is kept, so the extracted copy lands
                            // directly in the temp folder. It is deleted once its bytes are added
                            // to the calendar item.
                            string tempFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileName(attachmentName));
                            attachment.ExtractFile(tempFile);
                            Calendar.Attachments.Add(attachmentName, System.IO.File.ReadAllBytes(tempFile));
                            System.IO.File.Delete(tempFile);
                        }
                    }
                }
            }

            return Calendar;
        }
    }
}
