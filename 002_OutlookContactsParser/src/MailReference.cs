/*
 * Represents one received mail in a list. Its bound Open command reopens the item by its Outlook
 * entry ID, and its comparison sorts newer mail before older mail.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;

namespace OutlookContactsParser
{
    public class MailReference: IComparable<MailReference>
    {
        public string Subject { get; set; }
        public string ItemId { get; set; }
        public string SenderName { get; set; }
        public DateTime ReceivedTime { get; set; }

        public bool IsCurrentWeek { get { return Utils.IsSameWeek(ReceivedTime, DateTime.Now); } set { } }
        public string Group { get { return string.Format(CultureInfo.GetCultureInfo("ru-RU"), "{0}", Utils.PrettyDate(ReceivedTime)); } set { } }
        public ICommand Open { get; set; }

    public MailReference(ThisAddIn main)
        {
            Open = new CommandClass((parameter) =>
            {
                
                // GetItemFromID throws if the item was deleted or moved since the list was built,
                // and then nothing is opened; non-mail items are ignored by the cast.
                try
                {
                    MailItem mail = main.Application.GetNamespace("MAPI").GetItemFromID(ItemId) as MailItem;
                    if (mail != null)
                        mail.Display(false);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            });
        }

        /// <summary>
        /// Sorts newest first. If other arrived at 10:00 and this at 09:00, other minus this is +1
        /// hour and the result is 1, so this sorts after other. Equal times give 0.
        /// </summary>
        public int CompareTo(MailReference other)
        {
            return (other.ReceivedTime - ReceivedTime).CompareTo(TimeSpan.Zero);
        }
    }
}
