/*
 * Declares the COM types through which managed code drives Outlook. An _Application object hands
 * out _NameSpace sessions and new items, and MAPIFolder exposes a folder's settings and items
 * along with copy, move and delete operations. Both interfaces are ComImport declarations, so the
 * runtime binds them to objects Outlook already implements, matched by GUID, and routes each call
 * by its DispId rather than by member name or order. The two enums supply integer codes, and
 * OlItemType is the one the interfaces exchange. Strings cross as BSTRs and bools as
 * VARIANT_BOOLs, as the MarshalAs attributes direct.
 */
namespace Interop.Outlook {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Values 0 to 7 are contiguous. CreateItem takes one and DefaultItemType returns one, and an
    /// integer outside that range still converts to this enum without error but matches no named
    /// member.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public enum OlItemType
    {
        
        // enum member olMailItem
        olMailItem = 0,
        
        // enum member olAppointmentItem
        olAppointmentItem = 1,
        
        // enum member olContactItem
        olContactItem = 2,
        
        // enum member olTaskItem
        olTaskItem = 3,
        
        // enum member olJournalItem
        olJournalItem = 4,
        
        // enum member olNoteItem
        olNoteItem = 5,
        
        // enum member olPostItem
        olPostItem = 6,
        
        // enum member olDistributionListItem
        olDistributionListItem = 7,
    }
    
    /// <summary>
    /// Can't be created with new; a reference comes from casting a COM object that Outlook returns,
    /// and the cast is checked against the GUID above.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("00063006-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    public interface MAPIFolder {
        
        /// <summary>
        /// Readable and writable, with both accessors on the same DispId; the getter's result
        /// arrives as a BSTR and becomes a .NET string.
        /// </summary>
        [DispId(12289)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Name { [DispId(12289)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(12289)] set; }
        
        [DispId(12292)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Description { [DispId(12292)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(12292)] set; }
        
        /// <summary>
        /// Read-only, like StoreID below.
        /// </summary>
        [DispId(61470)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string EntryID { [DispId(61470)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        /// <summary>
        /// Lets code holding only a folder reach back to the root application object.
        /// </summary>
        [DispId(61440)]
        _Application Application { [DispId(61440)] get; }
        
        /// <summary>
        /// Typed as object and marshalled as IDispatch, so a caller must cast it or late-bind
        /// before using any member.
        /// </summary>
        [DispId(61441)]
        object Parent {
            [DispId(61441)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        /// <summary>
        /// The folder's contents, typed as _Items.
        /// </summary>
        [DispId(12544)]
        _Items Items { [DispId(12544)] get; }
        
        /// <summary>
        /// DisplayMode is a plain object, so it travels as a VARIANT, and the result is just as
        /// untyped.
        /// </summary>
        [DispId(12545)]
        object GetExplorer(object DisplayMode);
        
        [DispId(12548)]
        void Display();
        
        /// <summary>
        /// Returns the new copy as a MAPIFolder, while MoveTo below returns nothing.
        /// </summary>
        [DispId(61490)]
        MAPIFolder CopyTo(MAPIFolder DestinationFolder);
        
        [DispId(61492)]
        void MoveTo(MAPIFolder DestinationFolder);
        
        /// <summary>
        /// Outlook's integer result is converted to OlItemType; a value with no named member still
        /// comes through.
        /// </summary>
        [DispId(12550)]
        OlItemType DefaultItemType { [DispId(12550)] get; }
        
        [DispId(12551)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DefaultMessageClass { [DispId(12551)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(12552)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string StoreID { [DispId(12552)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(12561)]
        object UserPermissions {
            [DispId(12561)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        /// <summary>
        /// Marshalled as VARIANT_BOOL, where true is -1 rather than 1; the attribute makes the
        /// runtime map it to a .NET bool both ways.
        /// </summary>
        [DispId(12562)]
        bool WebViewOn { [DispId(12562)] [return: MarshalAs(UnmanagedType.VariantBool)] get; [DispId(12562)] set; }
        
        [DispId(12563)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string WebViewURL { [DispId(12563)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(12563)] set; }
        
        [DispId(12564)]
        bool WebViewAllowNavigation { [DispId(12564)] [return: MarshalAs(UnmanagedType.VariantBool)] get; [DispId(12564)] set; }
        
        [DispId(12565)]
        void AddToPFFavorites();
        
        /// <summary>
        /// A plain integer count, read-only.
        /// </summary>
        [DispId(13827)]
        int UnReadItemCount { [DispId(13827)] get; }
        
        /// <summary>
        /// Views, Folders, CurrentView and Class are typed as object with no marshalling attribute,
        /// so callers cast them to a usable interface themselves.
        /// </summary>
        [DispId(12553)]
        object Views { [DispId(12553)] get; }
        
        [DispId(8451)]
        object Folders { [DispId(8451)] get; }
        
        [DispId(8704)]
        object CurrentView { [DispId(8704)] get; }
        
        [DispId(61450)]
        object Class { [DispId(61450)] get; }
        
        [DispId(61451)]
        _NameSpace Session { [DispId(61451)] get; }
        
        /// <summary>
        /// Takes no arguments and returns nothing, so any failure reaches the caller as an
        /// exception from the COM call.
        /// </summary>
        [DispId(61509)]
        void Delete();
        
        [DispId(64070)]
        bool CustomViewsOnly { [DispId(64070)] [return: MarshalAs(UnmanagedType.VariantBool)] get; [DispId(64070)] set; }
        
        [DispId(64075)]
        bool InAppFolderSyncObject { [DispId(64075)] [return: MarshalAs(UnmanagedType.VariantBool)] get; [DispId(64075)] set; }
        
        [DispId(64120)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FolderPath { [DispId(64120)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(64145)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string FullFolderPath { [DispId(64145)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        /// <summary>
        /// Both parameters are object and so travel as VARIANTs.
        /// </summary>
        [DispId(64097)]
        void AddToFavorites(
                    object fNoUI, 
                    object Name);
        
        [DispId(64110)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string AddressBookName { [DispId(64110)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(64110)] set; }
        
        [DispId(64111)]
        bool ShowAsOutlookAB { [DispId(64111)] [return: MarshalAs(UnmanagedType.VariantBool)] get; [DispId(64111)] set; }
        
        [DispId(64182)]
        bool IsSharePointFolder { [DispId(64182)] [return: MarshalAs(UnmanagedType.VariantBool)] get; }
        
        /// <summary>
        /// Unlike the other folder settings, this one is typed object for both get and set rather
        /// than bool.
        /// </summary>
        [DispId(64194)]
        object ShowItemCount { [DispId(64194)] get; [DispId(64194)] set; }
        
        /// <summary>
        /// Marshalled as IUnknown rather than IDispatch, so unlike Parent it offers no late-bound
        /// members; a caller has to query it for another interface.
        /// </summary>
        [DispId(61696)]
        object MAPIOBJECT {
            [DispId(61696)]
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
        }
    }
    
    /// <summary>
    /// Values are explicit and not contiguous: 3 to 6, 9 to 13, 16, then 18 to 23. A loop from 3 to
    /// 23 would hit integers such as 7, 14 or 17 that name no member.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(0)))]
    public enum OlDefaultFolders
    {
        
        // enum member olFolderDeletedItems
        olFolderDeletedItems = 3,
        
        // enum member olFolderOutbox
        olFolderOutbox = 4,
        
        // enum member olFolderSentMail
        olFolderSentMail = 5,
        
        // enum member olFolderInbox
        olFolderInbox = 6,
        
        // enum member olFolderCalendar
        olFolderCalendar = 9,
        
        // enum member olFolderContacts
        olFolderContacts = 10,
        
        // enum member olFolderJournal
        olFolderJournal = 11,
        
        // enum member olFolderNotes
        olFolderNotes = 12,
        
        // enum member olFolderTasks
        olFolderTasks = 13,
        
        // enum member olFolderDrafts
        olFolderDrafts = 16,
        
        // enum member olPublicFoldersAllPublicFolders
        olPublicFoldersAllPublicFolders = 18,
        
        // enum member olFolderConflicts
        olFolderConflicts = 19,
        
        // enum member olFolderSyncIssues
        olFolderSyncIssues = 20,
        
        // enum member olFolderLocalFailures
        olFolderLocalFailures = 21,
        
        // enum member olFolderServerFailures
        olFolderServerFailures = 22,
        
        // enum member olFolderJunk
        olFolderJunk = 23,
    }
    
    /// <summary>
    /// The root object: it reaches sessions through GetNamespace and Session and makes new items
    /// through CreateItem.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    [System.Runtime.InteropServices.GuidAttribute("00063001-0000-0000-C000-000000000046")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(((short)(2)))]
    public interface _Application {
        
        [DispId(61440)]
        _Application Application { [DispId(61440)] get; }
        
        [DispId(61441)]
        object Parent {
            [DispId(61441)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(61450)]
        object Class { [DispId(61450)] get; }
        
        /// <summary>
        /// The enum is sent as its integer, so olMailItem goes as 0. The result comes back as an
        /// IDispatch object that the caller must cast to a specific item interface.
        /// </summary>
        [DispId(266)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItem(OlItemType ItemType);
        
        /// <summary>
        /// TemplatePath goes as a BSTR while InFolder is a VARIANT, and the new item comes back as
        /// IDispatch, as with CreateItem.
        /// </summary>
        [DispId(267)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateItemFromTemplate(
                    [MarshalAs(UnmanagedType.BStr)] string TemplatePath, 
                    object InFolder);
        
        /// <summary>
        /// Returns the same _NameSpace type as the Session property.
        /// </summary>
        [DispId(272)]
        _NameSpace GetNamespace([MarshalAs(UnmanagedType.BStr)] string Type);
        
        [DispId(273)]
        object ActiveExplorer();
        
        [DispId(274)]
        object ActiveInspector();
        
        [DispId(275)]
        void Quit();
        
        [DispId(276)]
        object Assistant { [DispId(276)] get; }
        
        [DispId(277)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateObject([MarshalAs(UnmanagedType.BStr)] string ObjectName);
        
        /// <summary>
        /// Read-only here, though MAPIFolder's Name has a setter. DispIds are scoped to each
        /// interface, so sharing 12289 does not link the two.
        /// </summary>
        [DispId(12289)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Name { [DispId(12289)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(278)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Version { [DispId(278)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(280)]
        object COMAddIns { [DispId(280)] get; }
        
        [DispId(281)]
        object Explorers { [DispId(281)] get; }
        
        [DispId(282)]
        object Inspectors { [DispId(282)] get; }
        
        [DispId(283)]
        object LanguageSettings { [DispId(283)] get; }
        
        [DispId(284)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ProductCode { [DispId(284)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        
        [DispId(285)]
        object AnswerWizard { [DispId(285)] get; }
        
        [DispId(286)]
        object FeatureInstall { [DispId(286)] get; [DispId(286)] set; }
        
        [DispId(287)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object ActiveWindow();
        
        /// <summary>
        /// Typed as _NameSpace, the same type GetNamespace returns.
        /// </summary>
        [DispId(61451)]
        _NameSpace Session { [DispId(61451)] get; }
        
        [DispId(64098)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CopyFile([MarshalAs(UnmanagedType.BStr)] string FilePath, [MarshalAs(UnmanagedType.BStr)] string DestFolderPath);
        
        /// <summary>
        /// Only Scope is typed as a string; the filter, subfolder flag and tag are VARIANTs, and so
        /// is the result.
        /// </summary>
        [DispId(64101)]
        object AdvancedSearch(
                    [MarshalAs(UnmanagedType.BStr)] string Scope, 
                    object Filter, 
                    object SearchSubFolders, 
                    object Tag);
        
        /// <summary>
        /// The answer crosses as VARIANT_BOOL and is mapped to a .NET bool.
        /// </summary>
        [DispId(64108)]
        [return: MarshalAs(UnmanagedType.VariantBool)]
        bool IsSearchSynchronous([MarshalAs(UnmanagedType.BStr)] string LookInFolders);
        
        /// <summary>
        /// The argument is passed both in and out, so whatever Outlook writes back replaces the
        /// caller's variable after the call. It must therefore be a variable, not a constant.
        /// </summary>
        [DispId(64072)]
        void GetNewNickNames([In, Out] ref object pvar);
        
        /// <summary>
        /// Typed as object like the other collections here, so callers cast it before use.
        /// </summary>
        [DispId(64153)]
        object Reminders { [DispId(64153)] get; }
    }
}
