// Stand-in for Outlook's mailbox (store, folders, mail items, recipients, attachments), held in
// memory as read from the mailbox file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    /// <summary>
    /// The base of the object model's collections.
    /// </summary>
    public class ItemList<T> : IEnumerable
    {
        /// <summary>
        /// Only enumeration is offered here; Outlook's collections also have a Count and a
        /// one-based Item accessor.
        /// </summary>
        private readonly List<T> items;

        internal ItemList(IEnumerable<T> items)
        {
            this.items = new List<T>(items);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class OutlookStore : Store
    {
        internal OutlookStore(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; private set; }
        internal OutlookFolder RootFolder { get; set; }

        public MAPIFolder GetRootFolder()
        {
            return RootFolder;
        }
    }

    public class OutlookFolder : Folder
    {
        private readonly OutlookFolder parent;
        private readonly OutlookStore store;

        internal OutlookFolder(OutlookStore store, OutlookFolder parent, string name, OlItemType itemType)
        {
            this.store = store;
            this.parent = parent;
            Name = name;
            DefaultItemType = itemType;
            SubFolders = new List<OutlookFolder>();
            ItemList = new List<object>();
        }

        public string Name { get; set; }
        public OlItemType DefaultItemType { get; private set; }

        /// <summary>
        /// The store's root folder is "\\Store"; each folder below it adds "\Name".
        /// </summary>
        public string FolderPath
        {
            get { return parent == null ? "\\\\" + store.DisplayName : parent.FolderPath + "\\" + Name; }
        }

        public Store Store
        {
            get { return store; }
        }

        public Folders Folders
        {
            get { return new OutlookFolders(SubFolders); }
        }

        internal List<OutlookFolder> SubFolders { get; private set; }
        internal List<object> ItemList { get; private set; }

        /// <summary>
        /// This folder and every folder below it.
        /// </summary>
        internal IEnumerable<OutlookFolder> AllFolders()
        {
            return new[] { this }.Concat(SubFolders.SelectMany(f => f.AllFolders()));
        }
    }

    public class OutlookFolders : ItemList<OutlookFolder>, Folders
    {
        internal OutlookFolders(IEnumerable<OutlookFolder> folders) : base(folders)
        {
        }
    }

    public class OutlookMailItem : MailItem
    {
        internal OutlookMailItem(string entryId, string subject, string body,
            string senderName, string senderEmailAddress, DateTime receivedTime, OlDownloadState downloadState,
            IEnumerable<Recipient> recipients, IEnumerable<Attachment> attachments)
        {
            EntryID = entryId;
            Subject = subject;
            Body = body;
            SenderName = senderName;
            SenderEmailAddress = senderEmailAddress;
            ReceivedTime = receivedTime;
            DownloadState = downloadState;
            Recipients = new OutlookRecipients(recipients);
            Attachments = new OutlookAttachments(attachments);
        }

        public string EntryID { get; private set; }
        public string Subject { get; private set; }
        public string Body { get; private set; }
        public string SenderName { get; private set; }
        public string SenderEmailAddress { get; private set; }
        public DateTime ReceivedTime { get; private set; }
        public OlDownloadState DownloadState { get; private set; }
        public Recipients Recipients { get; private set; }
        public Attachments Attachments { get; private set; }

        public string To
        {
            get { return DisplayRecipients(1); }
        }

        public string CC
        {
            get { return DisplayRecipients(2); }
        }

        /// <summary>
        /// This host shows no windows.
        /// </summary>
        public void Display(object Modal = null)
        {
        }

        private string DisplayRecipients(int type)
        {
            return string.Join("; ", Recipients.Cast<Recipient>().Where(r => r.Type == type)
                .Select(r => string.IsNullOrEmpty(r.Name) ? r.Address : r.Name));
        }
    }

    public class OutlookRecipient : Recipient
    {
        internal OutlookRecipient(string name, string address, int type)
        {
            Name = name;
            Address = address;
            Type = type;
        }

        public string Name { get; private set; }
        public string Address { get; private set; }
        public int Type { get; private set; }
    }

    public class OutlookRecipients : ItemList<Recipient>, Recipients
    {
        internal OutlookRecipients(IEnumerable<Recipient> recipients) : base(recipients)
        {
        }
    }

    public class OutlookAttachment : Attachment
    {
        internal OutlookAttachment(string fileName, string displayName)
        {
            FileName = fileName;
            DisplayName = displayName;
        }

        public string DisplayName { get; set; }
        public string FileName { get; private set; }
    }

    public class OutlookAttachments : ItemList<Attachment>, Attachments
    {
        internal OutlookAttachments(IEnumerable<Attachment> attachments) : base(attachments)
        {
        }
    }
}
