/*
 * Builds a MapiCalendar appointment from a Notes document by copying its body, location, subject,
 * times, reminder, sequence, id, chair, attendees and embedded files into the calendar's
 * properties. Each field is read in its own try block, so a missing or malformed item leaves that
 * property at its default and the rest continue. When no start time is read directly, the times
 * come from multi-valued date items, and the shared recurrenceIndex picks which entry to use. That
 * state lives on the NSFUtility instance, so documents of one repeating series must pass through
 * the same instance, in order, to get successive dates.
 */
using System;
using Domino;
using System.IO;
using Aspose.Email;
using Aspose.Email.Mapi;

namespace NordeLix
{
    public partial class NSFUtility
    {
        public MapiCalendar ToCalendar(NotesDocument Mail)
        {
            MapiCalendar cal = new MapiCalendar();
            // Empty catches throughout mean a failed read leaves that property unset rather than
            // aborting the conversion.
            try
            {
                cal.Body = Mail.GetFirstItem("Body").Text;
            }
            catch (System.Exception ex)
            { }
            try
            {
                cal.Location = DisplayString(Mail.GetItemValue("<unreadable-1>"));
            }
            catch (System.Exception ex)
            { }
            try
            {
                cal.Subject = ReplaceFilterString(Mail.GetFirstItem("<unreadable-2>").Text, "<unreadable-3>");
            }
            catch (System.Exception ex)
            { }
            try
            {
                cal.StartDate = Convert.ToDateTime(Mail.GetFirstItem("<unreadable-4>").Text);
            }
            catch (System.Exception ex)
            { }
            try
            {
                cal.EndDate = Convert.ToDateTime(Mail.GetFirstItem("<unreadable-5>").Text);
                // Runs only if the end date converted, since a throw on the line above skips it.
                cal.SetMessageFlags(MapiMessageFlags.MSGFLAG_SUBMIT);
            }
            catch (System.Exception ex)
            { }

            // A default start date means the direct read failed, so the dates are read from the
            // item values instead.
            if (cal.StartDate == default(DateTime))
            {
                string repeatKey = string.Empty;
                object[] instanceDates = (object[])Mail.GetItemValue("<unreadable-6>");
                string repeats = DisplayString(Mail.GetItemValue("<unreadable-7>"));
                // For a repeating series, the key is the filtered subject (before the chair is
                // appended below) joined with all instance dates, so every document of one series
                // maps to the same counter.
                if (repeats == "<unreadable-8>")
                {
                    foreach (object date in instanceDates)
                    {
                        repeatKey += date.ToString();
                    }
                    // First document of a series adds the key with 1 and uses the first value; the
                    // next reads index 1 and stores 2, the one after reads index 2, and so on.
                    if (recurrenceIndex.Contains(cal.Subject + repeatKey))
                    {
                        cal.StartDate = Convert.ToDateTime(DisplayStringByIndex(Mail.GetItemValue("<unreadable-4>"), (int)recurrenceIndex[cal.Subject + repeatKey]));
                        cal.EndDate = Convert.ToDateTime(DisplayStringByIndex(Mail.GetItemValue("<unreadable-5>"), (int)recurrenceIndex[cal.Subject + repeatKey]));
                        recurrenceIndex[cal.Subject + repeatKey] = (int)recurrenceIndex[cal.Subject + repeatKey] + 1;
                    }
                    else
                    {
                        recurrenceIndex.Add(cal.Subject + repeatKey, 1);
                        cal.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("<unreadable-4>")));
                        cal.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("<unreadable-5>")));
                    }
                }
                else
                {
                    cal.StartDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("<unreadable-4>")));
                    cal.EndDate = Convert.ToDateTime(DisplayString(Mail.GetItemValue("<unreadable-5>")));
                }
            }

            bool reminder = false;
            // ReminderSet is true only when the text parses as a boolean and is true; unparsable
            // text gives false.
            cal.ReminderSet = bool.TryParse(DisplayString(Mail.GetItemValue("<unreadable-9>")), out reminder) && reminder;
            if (cal.ReminderSet)
            {
                try
                {
                    cal.ReminderDelta = int.Parse(DisplayString(Mail.GetItemValue("<unreadable-10>")));
                    cal.ReminderFileParameter = DisplayString(Mail.GetItemValue("<unreadable-11>"));
                }
                catch (System.Exception ex)
                { }
            }
            try
            {
                cal.Sequence = int.Parse(DisplayString(Mail.GetItemValue("<unreadable-12>")));
            }
            catch (System.Exception ex)
            { }
            try
            {
                cal.Uid = DisplayString(Mail.GetItemValue("<unreadable-13>"));
            }
            catch (System.Exception ex)
            { }

            string attendees = string.Empty;
            // The chair is cleaned and appended to the subject after the recurrence lookup, so it
            // does not affect the recurrence key.
            string chair = DisplayString(Mail.GetItemValue("<unreadable-14>"));
            if (chair.Contains("<unreadable-15>"))
            {
                chair = chair.Replace("<unreadable-15>", string.Empty).Replace("<unreadable-16>", string.Empty).Replace("<unreadable-17>", "<unreadable-18>");
            }
            cal.Subject = cal.Subject + "<unreadable-19>" + chair + "<unreadable-20>";
            // Convert.ToDateTime gives an Unspecified kind, which ToUniversalTime treats as local
            // time.
            cal.StartDate = cal.StartDate.ToUniversalTime();
            cal.EndDate = cal.EndDate.ToUniversalTime();
            try
            {
                // If the item is missing or not an array, the whole block is skipped and the body
                // keeps no attendee header; a failing entry is only skipped.
                foreach (object attendee in (object[])Mail.GetItemValue("<unreadable-21>"))
                {
                    try
                    {
                        attendees = attendees + attendee.ToString() + "<unreadable-22>";
                    }
                    catch (System.Exception ex)
                    { }
                }
                attendees = attendees.Replace("<unreadable-15>", string.Empty).Replace("<unreadable-23>", "<unreadable-18>");
                cal.Body = "<unreadable-24>" + attendees + "<unreadable-25>" + cal.Body;
            }
            catch (System.Exception ex)
            { }

            if (Mail.HasEmbedded)
            {
                foreach (NotesItem item in (object[])Mail.Items)
                {
                    if (item.Name.Equals("<unreadable-26>"))
                    {
                        object[] fileNames = (object[])item.Values;
                        for (int k = 0; k < fileNames.Length; k++)
                        {
                            // Each attachment is extracted to a temp file named after it, read
                            // into memory and deleted; exceptions here are not caught and reach
                            // the caller.
                            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(Mail.GetAttachment(fileNames[k].ToString()).Name));
                            Mail.GetAttachment(fileNames[k].ToString()).ExtractFile(tempFile);
                            cal.Attachments.Add(Mail.GetAttachment(fileNames[k].ToString()).Name, File.ReadAllBytes(tempFile));
                            File.Delete(tempFile);
                        }
                    }
                }
            }

            return cal;
        }
    }
}
