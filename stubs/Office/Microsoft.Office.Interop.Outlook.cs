// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): the members the add-in
// calls, beside the project's own embedded declarations of Attachment, MAPIFolder, OlDownloadState
// and the event delegates.
using System;
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public interface Application
    {
        Explorer ActiveExplorer();
        NameSpace Session { get; }
        NameSpace GetNamespace(string Type);
        Search AdvancedSearch(string Scope, object Filter, object SearchSubFolders, object Tag);
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }

        event ApplicationEvents_11_AdvancedSearchCompleteEventHandler AdvancedSearchComplete;
    }

    public interface NameSpace
    {
        object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
        Store DefaultStore { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface Store
    {
        MAPIFolder GetRootFolder();
    }

    public interface Folder : MAPIFolder
    {
    }

    public interface Folders : IEnumerable
    {
    }

    public interface ExplorerEvents_Event
    {
        event ExplorerEvents_CloseEventHandler Close;
    }

    public interface Explorer : ExplorerEvents_Event
    {
        MAPIFolder CurrentFolder { get; }
        Selection Selection { get; }

        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
    }

    public interface InspectorEvents_Event
    {
        event InspectorEvents_CloseEventHandler Close;
    }

    public interface Inspector : InspectorEvents_Event
    {
        object CurrentItem { get; }
    }

    public interface Explorers : IEnumerable
    {
        event ExplorersEvents_NewExplorerEventHandler NewExplorer;
    }

    public interface Inspectors : IEnumerable
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Selection : IEnumerable
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    /// <summary>
    /// Every member here is read-only, while in Outlook a MailItem's Subject, Body, To and CC can
    /// also be set, and the interface has many more members.
    /// </summary>
    public interface MailItem
    {
        string Body { get; }
        string Subject { get; }
        string SenderEmailAddress { get; }
        string SenderName { get; }
        string To { get; }
        string CC { get; }
        string EntryID { get; }
        DateTime ReceivedTime { get; }
        OlDownloadState DownloadState { get; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        void Display(object Modal = null);
    }

    public interface Recipients : IEnumerable
    {
    }

    /// <summary>
    /// Type is 1 for To and 2 for CC.
    /// </summary>
    public interface Recipient
    {
        string Address { get; }
        string Name { get; }
        int Type { get; }
    }

    public interface Attachments : IEnumerable
    {
    }

    public interface Search
    {
        string Tag { get; }
        Results Results { get; }
    }

    public interface Results : IEnumerable
    {
    }

    public interface ContactItem
    {
    }

    public enum OlItemType
    {
        olMailItem = 0,
        olContactItem = 2,
    }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderJunk = 23,
    }
}
