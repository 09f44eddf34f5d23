/*
 * Declares two COM interfaces that let .NET code call an Outlook item collection and an Outlook
 * session. Each member is tied to its COM member by a DispId. ComImport with a fixed Guid binds
 * each interface to an existing COM interface, so .NET code never implements these and only
 * receives them from COM calls. MarshalAs attributes set the form each value takes across the
 * boundary: BStr for strings, Struct for VARIANT arguments, and IDispatch or IUnknown for returned
 * object pointers. _Items.Session hands back a _NameSpace, and both interfaces expose Application,
 * Class, Parent and Session at the same DispIds.
 */
namespace Interop.Outlook {
    using System.Runtime.InteropServices;
    
    
    [Guid("00063041-0000-0000-C000-000000000046"), TypeLibType(((short)(4160))), InterfaceType(((short)(2)))]
    [ComImport()]
    public interface _Items {
        
        /// <summary>
        /// Index is sent as a VARIANT, so any value COM can convert may be passed; the item comes
        /// back as an IDispatch pointer typed as object, so callers must cast or bind late.
        /// </summary>
        [DispId(81)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Item([MarshalAs(UnmanagedType.Struct)] object Index);
        
        [DispId(95)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([MarshalAs(UnmanagedType.Struct)] object Type);
        
        [DispId(98)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Find([MarshalAs(UnmanagedType.BStr)] string Filter);
        
        /// <summary>
        /// FindNext takes no filter, so it relies on search state kept inside the COM collection
        /// from the latest Find on this same object.
        /// </summary>
        [DispId(99)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object FindNext();
        
        /// <summary>
        /// GetFirst, GetNext, GetLast and GetPrevious take no position argument, so the position is
        /// held by the COM collection and shared by all four calls on one object reference.
        /// </summary>
        [DispId(86)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetFirst();
        
        [DispId(88)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetLast();
        
        [DispId(87)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetNext();
        
        [DispId(89)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetPrevious();
        
        /// <summary>
        /// Unlike Item, Remove accepts only an int index, not a VARIANT.
        /// </summary>
        [DispId(84)]
        void Remove(int Index);
        
        [DispId(93)]
        void ResetColumns();
        
        /// <summary>
        /// The result is typed as _Items, so it can be sorted, restricted again or walked with the
        /// Get and Find calls in turn.
        /// </summary>
        [DispId(100)]
        Interop.Outlook._Items Restrict([MarshalAs(UnmanagedType.BStr)] string Filter);
        
        [DispId(92)]
        void SetColumns([MarshalAs(UnmanagedType.BStr)] string Columns);
        
        /// <summary>
        /// Descending is a VARIANT, so a bool must be passed boxed as object.
        /// </summary>
        [DispId(97)]
        void Sort([MarshalAs(UnmanagedType.BStr)] string Property, [MarshalAs(UnmanagedType.Struct)] object Descending);
        
        [DispId(61440)]
        Interop.Outlook._Application Application {
            get;
        }
        
        [DispId(61450)]
        object Class {
            get;
        }
        
        [DispId(80)]
        int Count {
            get;
        }
        
        /// <summary>
        /// The getter marshals as VARIANT_BOOL, the COM boolean form, rather than the default
        /// 4-byte Win32 BOOL.
        /// </summary>
        [DispId(206)]
        bool IncludeRecurrences {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            set;
        }
        
        [DispId(61441)]
        object Parent {
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(90)]
        object RawTable {
            // Comes back as a raw IUnknown pointer, not an IDispatch one.
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
        }
        
        [DispId(61451)]
        Interop.Outlook._NameSpace Session {
            get;
        }
    }
    
    [Guid("00063002-0000-0000-C000-000000000046"), TypeLibType(((short)(4160))), InterfaceType(((short)(2)))]
    [ComImport()]
    public interface _NameSpace {
        
        [DispId(8458)]
        object CreateRecipient([MarshalAs(UnmanagedType.BStr)] string RecipientName);
        
        [DispId(8459)]
        MAPIFolder GetDefaultFolder(Interop.Outlook.OlDefaultFolders FolderType);
        
        /// <summary>
        /// EntryIDStore is a VARIANT, so it is passed as object while the folder ID is a BSTR
        /// string.
        /// </summary>
        [DispId(8456)]
        Interop.Outlook.MAPIFolder GetFolderFromID([MarshalAs(UnmanagedType.BStr)] string EntryIDFolder, [MarshalAs(UnmanagedType.Struct)] object EntryIDStore);
        
        [DispId(8457)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetItemFromID([MarshalAs(UnmanagedType.BStr)] string EntryIDItem, [MarshalAs(UnmanagedType.Struct)] object EntryIDStore);
        
        [DispId(8455)]
        object GetRecipientFromID([MarshalAs(UnmanagedType.BStr)] string EntryID);
        
        [DispId(8460)]
        Interop.Outlook.MAPIFolder GetSharedDefaultFolder([MarshalAs(UnmanagedType.Struct)] object Recipient, Interop.Outlook.OlDefaultFolders FolderType);
        
        [DispId(8454)]
        void Logoff();
        
        /// <summary>
        /// All four arguments are VARIANTs, so each one is passed as object.
        /// </summary>
        [DispId(8453)]
        void Logon([MarshalAs(UnmanagedType.Struct)] object Profile, [MarshalAs(UnmanagedType.Struct)] object Password, [MarshalAs(UnmanagedType.Struct)] object ShowDialog, [MarshalAs(UnmanagedType.Struct)] object NewSession);
        
        [DispId(8462)]
        Interop.Outlook.MAPIFolder PickFolder();
        
        [DispId(8471)]
        void RefreshRemoteHeaders();
        
        [DispId(8473)]
        void AddStore([MarshalAs(UnmanagedType.Struct)] object Store);
        
        /// <summary>
        /// RemoveStore names the store by a MAPIFolder, whereas AddStore and AddStoreEx take the
        /// store as a VARIANT.
        /// </summary>
        [DispId(8474)]
        void RemoveStore(Interop.Outlook.MAPIFolder Folder);
        
        [DispId(64013)]
        void Dial([MarshalAs(UnmanagedType.Struct)] object ContactItem);
        
        [DispId(64197)]
        void AddStoreEx([MarshalAs(UnmanagedType.Struct)] object Store, [MarshalAs(UnmanagedType.Struct)] object Type);
        
        [DispId(8461)]
        object AddressLists {
            get;
        }
        
        [DispId(61440)]
        Interop.Outlook._Application Application {
            get;
        }
        
        [DispId(61450)]
        object Class {
            get;
        }
        
        [DispId(8449)]
        object CurrentUser {
            get;
        }
        
        [DispId(64193)]
        object ExchangeConnectionMode {
            get;
        }
        
        [DispId(8451)]
        object Folders {
            get;
        }
        
        /// <summary>
        /// Exposed as an IUnknown pointer, so it carries no IDispatch members for late binding.
        /// </summary>
        [DispId(61696)]
        object MAPIOBJECT {
            [return: MarshalAs(UnmanagedType.IUnknown)]
            get;
        }
        
        [DispId(64076)]
        bool Offline {
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
        }
        
        [DispId(61441)]
        object Parent {
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
        
        [DispId(61451)]
        Interop.Outlook._NameSpace Session {
            get;
        }
        
        [DispId(8472)]
        object SyncObjects {
            get;
        }
        
        /// <summary>
        /// Type returns a BSTR that the marshaler turns into a .NET string.
        /// </summary>
        [DispId(8452)]
        string Type {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
