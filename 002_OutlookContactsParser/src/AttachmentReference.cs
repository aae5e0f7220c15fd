/*
 * Models one mail attachment for a WPF list: the caller fills plain properties, and the computed
 * ones are derived again on each read. Icon comes from FileName's extension through FileIcon, and
 * Group and IsCurrentWeek come from ReceivedTime. Their empty setters let bindings target them
 * without storing anything.
 */
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Office.Interop.Outlook;
using System.ComponentModel;
using System.Windows.Forms.Integration;
using System;
using System.Windows.Controls;
using System.Globalization;
using System.Windows;

namespace OutlookContactsParser
{
    public class AttachmentReference
    {
        public ICommand Open { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string SenderName { get; set; }
        public DateTime ReceivedTime { get; set; }
        public string MailID { get; set; }

        public BitmapImage Icon {
            get
            {
                System.Drawing.Icon icon = FileIcon.IconFromExtension(FileName);
                return icon == null ? null : FileIcon.ToWPFImage(icon);
            }
            set
            {
            }
        }

        public bool IsCurrentWeek { get { return Utils.IsSameWeek(ReceivedTime, DateTime.Now); } set { } }
        public string Group { get { return string.Format(CultureInfo.GetCultureInfo("ru-RU"), "{0}", Utils.PrettyDate(ReceivedTime)); } set { } }

        public AttachmentReference(ThisAddIn main)
        {
            Open = new CommandClass((parameter) =>
            {
                try
                {
                    // Open resolves MailID through the MAPI namespace and shows the mail without
                    // blocking. A COM failure or a non-mail item opens nothing.
                    MailItem mail = main.Application.GetNamespace("MAPI").GetItemFromID(MailID) as MailItem;
                    if (mail != null)
                        mail.Display(false);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            });
        }
    }
}
