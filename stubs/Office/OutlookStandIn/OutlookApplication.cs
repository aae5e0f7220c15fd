// Stand-in for the Outlook application and its MAPI namespace: one store read from a mailbox file
// (JSON), with its AdvancedSearch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OutlookStandIn
{
    public class OutlookApplication : Application
    {
        private readonly OutlookNameSpace session;
        private readonly OutlookExplorers explorers = new OutlookExplorers();
        private readonly OutlookInspectors inspectors = new OutlookInspectors();

        private OutlookApplication(JObject mailbox)
        {
            session = new OutlookNameSpace(mailbox);
        }

        public static OutlookApplication Load(string path)
        {
            return FromJson(File.ReadAllText(path));
        }

        public static OutlookApplication FromJson(string json)
        {
            // Dates stay strings here and are read as local times, as Outlook gives them.
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return new OutlookApplication(JObject.Load(reader));
        }

        public event ApplicationEvents_11_AdvancedSearchCompleteEventHandler AdvancedSearchComplete;

        public NameSpace Session
        {
            get { return session; }
        }

        public Explorers Explorers
        {
            get { return explorers; }
        }

        public Inspectors Inspectors
        {
            get { return inspectors; }
        }

        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
                throw new COMException("Unknown namespace type: " + Type);
            return session;
        }

        /// <summary>
        /// No explorer is open in this host.
        /// </summary>
        public Explorer ActiveExplorer()
        {
            return null;
        }

        /// <summary>
        /// Runs the search at once over the mail items of the folders in the scope and raises
        /// AdvancedSearchComplete before returning it.
        /// </summary>
        public Search AdvancedSearch(string Scope, object Filter, object SearchSubFolders, object Tag)
        {
            Func<MailItem, bool> filter = DaslFilter.Parse(Convert.ToString(Filter));
            bool subFolders = SearchSubFolders is bool && (bool)SearchSubFolders;

            List<OutlookFolder> folders = new List<OutlookFolder>();
            foreach (string path in DaslFilter.ParseScope(Scope))
            {
                OutlookFolder folder = session.FindFolder(path);
                if (folder == null)
                    throw new COMException("The scope names no folder of this mailbox: " + path);
                foreach (OutlookFolder f in subFolders ? folder.AllFolders() : new[] { folder })
                    if (!folders.Contains(f))
                        folders.Add(f);
            }

            List<object> results = folders.SelectMany(f => f.ItemList).OfType<MailItem>().Where(filter).Cast<object>().ToList();
            OutlookSearch search = new OutlookSearch(Convert.ToString(Tag), new OutlookResults(results));
            // In Outlook the search runs in the background and this event comes after
            // AdvancedSearch has returned, so a caller can store the returned Search before any
            // handler runs; here every handler runs inside the call, before the caller has the
            // Search.
            AdvancedSearchComplete?.Invoke(search);
            return search;
        }
    }

    public class OutlookNameSpace : NameSpace
    {
        private readonly OutlookStore store;
        private readonly Dictionary<OlDefaultFolders, OutlookFolder> defaultFolders = new Dictionary<OlDefaultFolders, OutlookFolder>();
        private readonly Dictionary<string, object> itemsById = new Dictionary<string, object>();

        internal OutlookNameSpace(JObject mailbox)
        {
            store = new OutlookStore((string)mailbox["store"] ?? "Mailbox");
            store.RootFolder = new OutlookFolder(store, null, store.DisplayName, OlItemType.olMailItem);
            ReadFolders(store.RootFolder, mailbox["folders"]);
        }

        public Store DefaultStore
        {
            get { return store; }
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            OutlookFolder folder;
            if (!defaultFolders.TryGetValue(FolderType, out folder))
                throw new COMException("The mailbox has no default folder " + FolderType + ".");
            return folder;
        }

        /// <summary>
        /// Finds the item in any folder; an unknown ID fails as in Outlook, with MAPI_E_NOT_FOUND.
        /// </summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            object item;
            // EntryIDStore is ignored here because there is one store; Outlook uses it to choose
            // the store to look in.
            if (EntryIDItem == null || !itemsById.TryGetValue(EntryIDItem, out item))
                throw new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
            return item;
        }

        internal OutlookFolder FindFolder(string path)
        {
            return store.RootFolder.AllFolders().FirstOrDefault(f => string.Equals(f.FolderPath, path, StringComparison.OrdinalIgnoreCase));
        }

        private void ReadFolders(OutlookFolder parent, JToken folders)
        {
            if (folders == null)
                return;
            foreach (JObject jFolder in folders)
            {
                OlItemType itemType = jFolder["itemType"] != null
                    ? (OlItemType)Enum.Parse(typeof(OlItemType), (string)jFolder["itemType"]) : OlItemType.olMailItem;
                OutlookFolder folder = new OutlookFolder(store, parent, (string)jFolder["name"], itemType);
                parent.SubFolders.Add(folder);

                if (jFolder["default"] != null)
                    defaultFolders.Add((OlDefaultFolders)Enum.Parse(typeof(OlDefaultFolders), (string)jFolder["default"]), folder);

                // The file describes mail items only.
                if (jFolder["items"] != null)
                    foreach (JObject jItem in jFolder["items"])
                    {
                        OutlookMailItem item = ReadMailItem(jItem, folder.FolderPath + "#" + folder.ItemList.Count);
                        itemsById.Add(item.EntryID, item);
                        folder.ItemList.Add(item);
                    }

                ReadFolders(folder, jFolder["folders"]);
            }
        }

        private static OutlookMailItem ReadMailItem(JObject jItem, string place)
        {
            // An absent entry ID is made from the item's place in the mailbox, so it stays the
            // same from one load to the next.
            string entryId = (string)jItem["entryId"];
            if (string.IsNullOrEmpty(entryId))
                using (MD5 md5 = MD5.Create())
                    entryId = "00000000" + string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(place)).Select(b => b.ToString("X2")));

            // Outlook's "none" date stands for an absent time.
            DateTime receivedTime = jItem["receivedTime"] != null
                ? DateTime.Parse((string)jItem["receivedTime"], CultureInfo.InvariantCulture) : new DateTime(4501, 1, 1);
            OlDownloadState downloadState = jItem["downloadState"] != null
                ? (OlDownloadState)Enum.Parse(typeof(OlDownloadState), (string)jItem["downloadState"]) : OlDownloadState.olFullItem;

            List<Recipient> recipients = new List<Recipient>();
            foreach (JObject jRecipient in jItem["recipients"] ?? new JArray())
            {
                string type = (string)jRecipient["type"] ?? "to";
                if (type != "to" && type != "cc")
                    throw new InvalidDataException("Unknown recipient type: " + type);
                recipients.Add(new OutlookRecipient((string)jRecipient["name"], (string)jRecipient["address"], type == "to" ? 1 : 2));
            }

            List<Attachment> attachments = new List<Attachment>();
            foreach (JObject jAttachment in jItem["attachments"] ?? new JArray())
                attachments.Add(new OutlookAttachment((string)jAttachment["fileName"],
                    (string)jAttachment["displayName"] ?? (string)jAttachment["fileName"]));

            return new OutlookMailItem(entryId, (string)jItem["subject"], (string)jItem["body"],
                (string)jItem["senderName"], (string)jItem["senderEmailAddress"], receivedTime, downloadState,
                recipients, attachments);
        }
    }
}
