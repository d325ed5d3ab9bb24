/*
 * Converts a Notes document into an Aspose MapiMessage that holds a calendar item. ToMapiCalendar
 * reads items such as SendTo, CopyTo, From, MeetingType, Alarm and the start and end times, builds
 * a MapiCalendar whose message class follows MeetingType, and copies $File attachments through
 * temp files. Most item reads sit in their own try block, so a missing or malformed item leaves
 * that property at its default and the conversion continues. When the start time cannot be parsed,
 * dates come through the appointmentIndex field, which keeps a per-key counter across calls. The
 * calendar is saved to MSG in memory and reloaded, and the sender address is set on the reloaded
 * message.
 */
using Domino;
using System.IO;
using System;
using Aspose.Email.Mapi;

namespace NordeLix
{
    public partial class NSFUtility
    {
        public MapiMessage ToMapiCalendar(NotesDocument Mail)
        {
            MapiCalendar Calendar = new MapiCalendar();
            MapiRecipientCollection recipients = new MapiRecipientCollection();

            // The outer try covers both loops, so a failed cast of SendTo also skips every CopyTo
            // recipient, while the inner try drops only the one recipient that fails.
            try
            {
                foreach (string recipient in (object[])Mail.GetItemValue("SendTo"))
                {
                    try
                    {
                        if (recipient != string.Empty)
                        {
                            // Slashes are removed and spaces become "@", so "Sales Team/Corp"
                            // becomes "Sales TeamCorp" and then "Sales@TeamCorp".
                            recipients.Add(recipient.Replace("/", string.Empty).Replace(" ", "@"), string.Empty, MapiRecipientType.MAPI_TO);
                        }
                    }
                    catch (Exception ex) { }
                }

                foreach (string recipient in (object[])Mail.GetItemValue("CopyTo"))
                {
                    try
                    {
                        if (recipient != string.Empty)
                            recipients.Add(recipient.Replace("/", string.Empty).Replace(" ", "@"), string.Empty, MapiRecipientType.MAPI_CC);
                    }
                    catch (Exception ex) { }
                }
            }
            catch (Exception ex) { }

            string from = DisplayString(Mail.GetItemValue("From"));
            // A hierarchical name such as "CN=Sales Team/O=Corp" loses its slashes and "CN=", and
            // its "O=" becomes "@", which gives "Sales Team@Corp".
            if (from.Contains("/"))
            {
                from = from.Replace("/", string.Empty).Replace("CN=", string.Empty).Replace("O=", "@");
            }
            from = from.Replace('/', '@');

            string meetingType = DisplayString(Mail.GetItemValue("MeetingType"));
            // MeetingType picks the calendar's message class; only "3" passes the sender and the
            // collected recipients to the constructor, and "2" also marks the item all-day.
            if (meetingType == "1")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "MEETING", System.DateTime.Now, System.DateTime.Now);
            }
            else if (meetingType == "2")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "APPT", System.DateTime.Now, System.DateTime.Now);
                Calendar.IsAllDay = true;

            }
            else if (meetingType == "3")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "MEETING REQ", System.DateTime.Now, System.DateTime.Now, from, recipients);
            }
            else if (meetingType == "4")
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "MEETING RESP", System.DateTime.Now, System.DateTime.Now);
            }
            else
            {
                Calendar = new MapiCalendar(string.Empty, string.Empty, "Notes.IpmnotescontactReminder", System.DateTime.Now, System.DateTime.Now);
            }

            bool isAlarmSet = false;
            // TryParse accepts only "True" or "False" text, ignoring case, so any other Alarm
            // value leaves the reminder off.
            Calendar.ReminderSet = bool.TryParse(DisplayString(Mail.GetItemValue("Alarm")), out isAlarmSet) && isAlarmSet;
            if (Calendar.ReminderSet)
            {
                try
                {
                    // Both reminder settings share one try, so a RepeatCount that is not an
                    // integer also leaves the alarm sound unset.
                    Calendar.ReminderDelta = int.Parse(DisplayString(Mail.GetItemValue("RepeatCount")));
                    Calendar.ReminderFileParameter = DisplayString(Mail.GetItemValue("AlarmSound"));
                }
                catch (Exception ex)
                { }
            }
            try
            {
                Calendar.Sequence = int.Parse(DisplayString(Mail.GetItemValue("AppointmentSeq")));
            }
            catch (Exception ex)
            { }

            //Set Meeting UID
            try
            {
                Calendar.Uid = DisplayString(Mail.GetItemValue("icaluid"));
            }
            catch (Exception ex)
            { }
            //Set Category list from mail's "Categories" item
            try
            {
                // Each value of the multi-valued Categories item is turned into a string through
                // Convert.ToString.
                Calendar.Categories = Array.ConvertAll((object[])Mail.GetItemValue("Categories"), Convert.ToString);
            }
            catch (Exception ex)
            { }

            //Set email's body
            try
            {
                Calendar.Body = Mail.GetFirstItem("Body").Text;
            }
            catch (Exception ex)
            { }

            //Set Appointment location
            try
            {
                Calendar.Location = DisplayString(Mail.GetItemValue("Location"));
            }
            catch (Exception ex)
            { }

            //Set appointment subject
            try
            {
                Calendar.Subject = ReplaceFilterString(Mail.GetFirstItem("Subject").Text, "\r");
            }
            catch (Exception ex)
            { }

            //Set Start Time
            try
            {
                // Dates are converted to UTC. A parse failure resets the default value, which the
                // fallback below checks for.
                Calendar.StartDate = Convert.ToDateTime(Mail.GetFirstItem("StartDateTime").Text).ToUniversalTime();
            }
            catch (Exception ex)
            {
                Calendar.StartDate = default(DateTime);
            }

            //Set End Time
            try
            {
                Calendar.EndDate = Convert.ToDateTime(Mail.GetFirstItem("EndDateTime").Text).ToUniversalTime();
                // The submit flag is set only when the end date parses, because a failed parse
                // jumps past this line.
                Calendar.SetMessageFlags(MapiMessageFlags.MSGFLAG_SUBMIT);
            }
            catch (Exception ex)
            { }

            // The default value is left only by the reset in the start-date catch, and the
            // conversions in this block have no try, so their failures reach the caller.
            if (Calendar.StartDate == default(DateTime))
            {
                string refKey = string.Empty;

                object[] refValues = (object[])Mail.GetItemValue("$REF");

                if (DisplayString(Mail.GetItemValue("Form")) == "Appointment")
                {
                    foreach (object refValue in refValues)
                    {
                        // The $REF values are joined and appended to the subject to form the key
                        // that appointmentIndex counts.
                        refKey += refValue.ToString();
                    }
                    // If the key was seen before, its stored count selects which value of the
                    // multi-valued date items to read; the first match reads index 1 and raises
                    // the count to 2, and the next one reads index 2.
                    if (appointmentIndex.Contains(Calendar.Subject + refKey) == true)
                    {
                        Calendar.StartDate = Convert.ToDateTime(DisplayStringByIndex(Mail.GetItemValue("StartDateTime"), (int)appointmentIndex[Calendar.Subject + refKey]));
                        Calendar.EndDate = Convert.ToDateTime(DisplayStringByIndex(Mail.GetItemValue("EndDateTime"), (int)appointmentIndex[Calendar.Subject + refKey]));
                        appointmentIndex[Calendar.Subject + refKey] = (int)appointmentIndex[Calendar.Subject + refKey] + 1;
                    }
                    else
                    {
                        // On the first sighting the key starts at 1, and the dates come from
                        // DisplayString over the full items.
                        appointmentIndex.Add(Calendar.Subject + refKey, 1);

                        Calendar.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("StartDateTime")));
                        Calendar.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("EndDateTime")));
                    }
                }
                else
                {
                    Calendar.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("StartDateTime")));
                    Calendar.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("EndDateTime")));
                }
            }

            //Process attachments, if any
            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    //Get attachment values
                    if (item.Name.Equals("$File"))
                    {
                        foreach (object file in (object[])item.Values)
                        {
                            // The attachment is written to the temp folder under its own file
                            // name, read back into memory, and the temp copy is deleted after it
                            // is added.
                            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(Mail.GetAttachment(file.ToString()).Name));
                            Mail.GetAttachment(file.ToString()).ExtractFile(tempFile);
                            Calendar.Attachments.Add(Mail.GetAttachment(file.ToString()).Name, File.ReadAllBytes(tempFile));

                            //cleanup temp copy of the file
                            File.Delete(tempFile);
                        }
                    }
                }
            }
            MemoryStream convertedAppt = new MemoryStream();
            // The MSG is written into memory and the position is reset to 0, so that FromStream
            // reads from the start of the stream and not from its end.
            Calendar.Save(convertedAppt, Aspose.Email.Calendar.AppointmentSaveFormat.Msg);
            convertedAppt.Position = 0;
            MapiMessage objmapimsg = MapiMessage.FromStream(convertedAppt);
            // The sender is set on the reloaded message, using the address built from the From
            // item.
            objmapimsg.SenderEmailAddress = from;
            return objmapimsg;
        }
    }
}
