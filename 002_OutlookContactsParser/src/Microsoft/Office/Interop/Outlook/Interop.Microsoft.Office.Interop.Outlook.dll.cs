/*
 * Declares, in C#, the Outlook COM types the add-in uses: five event delegates, two dispatch
 * interfaces and one enum. Each carries a TypeIdentifier attribute, so the runtime treats it as
 * equivalent to the Outlook type with the same GUID and name. ComVisible(false) keeps these types
 * from being exposed to COM again, and EditorBrowsable Never hides them from IntelliSense. The
 * wrappers in this program subscribe through the selection-change and close delegates.
 */
namespace Microsoft.Office.Interop.Outlook {
    using System.Runtime.InteropServices;

    /// <summary>
    /// This is the handler shape for an application's completed advanced search. The finished
    /// Search comes in as an input COM interface pointer.
    /// </summary>
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ApplicationEvents_11_AdvancedSearchCom" +
        "pleteEventHandler")]
    public delegate void ApplicationEvents_11_AdvancedSearchCompleteEventHandler([InAttribute()] [MarshalAs(UnmanagedType.Interface)] Search SearchObject);
    
    /// <summary>
    /// ExplorerWrapper hooks this parameterless handler to learn when the explorer's selection
    /// changes.
    /// </summary>
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorerEvents_10_SelectionChangeEventHa" +
        "ndler")]
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    
    /// <summary>
    /// ExplorerWrapper uses this parameterless handler for the explorer's Close event.
    /// </summary>
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorerEvents_CloseEventHandler")]
    public delegate void ExplorerEvents_CloseEventHandler();
    
    /// <summary>
    /// This is the handler for a newly opened explorer, which receives the new Explorer as a COM
    /// interface.
    /// </summary>
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.ExplorersEvents_NewExplorerEventHandl" +
        "er")]
    public delegate void ExplorersEvents_NewExplorerEventHandler([InAttribute()] [MarshalAs(UnmanagedType.Interface)] Explorer Explorer);
    
    /// <summary>
    /// InspectorWrapper uses this handler for the inspector's Close event.
    /// </summary>
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorEvents_CloseEventHandler")]
    public delegate void InspectorEvents_CloseEventHandler();
    
    /// <summary>
    /// This is the handler for a newly opened inspector, which receives the Inspector as a COM
    /// interface.
    /// </summary>
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.InspectorsEvents_NewInspectorEventHan" +
        "dler")]
    public delegate void InspectorsEvents_NewInspectorEventHandler([InAttribute()] [MarshalAs(UnmanagedType.Interface)] Inspector Inspector);
    
    /// <summary>
    /// Declares an attachment's DisplayName as read-write and FileName as read-only, with both
    /// strings marshaled as BSTR.
    /// </summary>
    [ComImport()]
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [GuidAttribute("00063007-0000-0000-C000-000000000046")]
    [TypeIdentifierAttribute()]
    public interface Attachment {
        /// <summary>
        /// The getter and setter repeat the property's dispatch id, so both calls go to the same
        /// COM member.
        /// </summary>
        [DispIdAttribute(12289)]
        string DisplayName {
            [DispIdAttribute(12289)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispIdAttribute(12289)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispIdAttribute(14084)]
        string FileName {
            [DispIdAttribute(14084)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
    
    /// <summary>
    /// Declares a folder's default item type, its child Folders collection, its Name (read-write),
    /// its FolderPath and its Store.
    /// </summary>
    [ComImport()]
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [GuidAttribute("00063006-0000-0000-C000-000000000046")]
    [TypeIdentifierAttribute()]
    public interface MAPIFolder {
        [DispIdAttribute(12550)]
        OlItemType DefaultItemType {
            [DispIdAttribute(12550)]
            get;
        }
        
        /// <summary>
        /// The Folders collection and the Store are returned as COM interface pointers, not as
        /// copied data.
        /// </summary>
        [DispIdAttribute(8451)]
        Folders Folders {
            [DispIdAttribute(8451)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispIdAttribute(12289)]
        string Name {
            [DispIdAttribute(12289)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispIdAttribute(12289)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispIdAttribute(64120)]
        string FolderPath {
            [DispIdAttribute(64120)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        
        [DispIdAttribute(64217)]
        Store Store {
            [DispIdAttribute(64217)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
    /// <summary>
    /// The enum values are fixed explicitly, so they match the numbers COM passes across.
    /// </summary>
    [ComVisibleAttribute(false)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    [TypeIdentifierAttribute("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlDownloadState")]
    public enum OlDownloadState {
        
        olHeaderOnly = 0,
        
        olFullItem = 1,
    }
}
