using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Grouper.CustomControls.GHTML {
    #region COM Interfaces

    /// <summary>
    /// Aspect flags combine bitwise, and each is a single power of two.
    /// </summary>
    [Flags]
    internal enum DVASPECT {
        CONTENT = 0x1,
        THUMBNAIL = 0x2,
        ICON = 0x4,
        DOCPRINT = 0x8,
        OPAQUE = 0x10,
        TRANSPARENT = 0x20
    }

    [ComImport, Guid("3050f3f0-98b5-11cf-bb82-00aa00bdce0b"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICustomDoc {
        /// <summary>
        /// PreserveSig with a void return means no failure HRESULT is turned into an exception.
        /// </summary>
        [PreserveSig]
        void SetUIHandler(IDocHostUIHandler theUIHandler);
    }

    /// <summary>
    /// The hosting side of the browser: context menu, host info, UI and accelerator hooks.
    /// </summary>
    [ComImport, Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostUIHandler {
        [PreserveSig] uint ShowContextMenu(uint dwID, ref Point ppt, [MarshalAs(UnmanagedType.IUnknown)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved);
        void GetHostInfo(ref DOCHOSTUIINFO theHostUIInfo);
        void ShowUI(uint dwID, ref object pActiveObject, ref object pCommandTarget, ref object pFrame, ref object pDoc);
        void HideUI();
        void UpdateUI();
        void EnableModeless(int fEnable);
        void OnDocWindowActivate(int fActivate);
        void OnFrameWindowActivate(int fActivate);
        void ResizeBorder(ref Win32NameSpace.W32.RECT prcBorder, int pUIWindow, int fRameWindow);
        [PreserveSig] uint TranslateAccelerator(ref Message lpMsg, ref Guid pguidCmdGroup, uint nCmdID);
        void GetOptionKeyPath(ref string pchKey, uint dw);
        object GetDropTarget(ref object pDropTarget);
        [return: MarshalAs(UnmanagedType.IDispatch)] object GetExternal();
        [PreserveSig] uint TranslateUrl(uint dwTranslate, [MarshalAs(UnmanagedType.LPWStr)] string URLIn, [MarshalAs(UnmanagedType.LPWStr)] ref string URLOut);
        IDataObject FilterDataObject(IDataObject pDO);
    }

    /// <summary>
    /// Exposes methods that show messages and Help.
    /// </summary>
    [ComImport, Guid("C4D244B0-D43E-11CF-893B-00AA00BDCE1A"),
     InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDocHostShowUI {
        /// <summary>
        /// Allows the container to overrides the display of a message box for a host.
        /// </summary>
        /// <param name="hwnd">window handle for an owner window to use for displaying UI</param>
        /// <param name="lpstrText">text to be displayed in the message box</param>
        /// <param name="lpstrCaption">caption text for the message box</param>
        /// <param name="dwType">to be used for flags MB_OK,  MB_YESNOCANCEL, and MB_YESNO</param>
        /// <param name="lpstrHelpFile">the name of the help file</param>
        /// <param name="dwHelpContext">the context ID in the help file</param>
        /// <param name="lpResult">the values IDOK, IDCANCEL, IDABORT, IDRETRY, IDIGNORE, IDYES, or IDNO</param>
        /// <returns>S_OK, S_FALSE, or E_NOTIMPL</returns>
        [PreserveSig]
        uint ShowMessage(IntPtr hwnd, [MarshalAs(UnmanagedType.BStr)] string lpstrText,
                                 [MarshalAs(UnmanagedType.BStr)] string lpstrCaption, uint dwType,
                                 [MarshalAs(UnmanagedType.BStr)] string lpstrHelpFile, uint dwHelpContext,
                                 out int lpResult);

        /// <summary>
        /// Allows the container to override the display of Help UI for a host
        /// </summary>
        /// <param name="hwnd">window handle of the active in-place object's parent window</param>
        /// <param name="pszHelpFile">fully qualified path to the Help file</param>
        /// <param name="uCommand">Help command</param>
        /// <param name="dwData">specified additional data, depending on the value of uCommand</param>
        /// <param name="ptMouse">value specifying where the user clicked elsewhere in the host</param>
        /// <param name="pDispatchObjectHit">dispatch interface for the object at ptMouse</param>
        /// <returns>S_OK, S_FALSE, E_NOTIMPL</returns>
        [PreserveSig]
        uint ShowHelp(IntPtr hwnd, [MarshalAs(UnmanagedType.BStr)] string pszHelpFile, uint uCommand,
                              uint dwData, Point ptMouse,
                              [MarshalAs(UnmanagedType.IDispatch)] object pDispatchObjectHit);
    }

    #endregion

    #region helper classes

    /// <summary>
    /// cbSize must be set to the marshalled size of this struct before handing it to the browser,
    /// or it may be rejected.
    /// </summary>
    public struct DOCHOSTUIINFO {
        public uint cbSize;
        public DOCHOSTUIFLAG dwFlags;
        public DOCHOSTUIDBLCLK dwDoubleClick;
        [MarshalAs(UnmanagedType.BStr)]
        public string pchHostCss;
        [MarshalAs(UnmanagedType.BStr)]
        public string pchHostNS;
    }

    #endregion

    #region structures

    /// <summary>
    /// Flags are OR-ed into DOCHOSTUIINFO.dwFlags; 0x8000 is not used by any member here.
    /// </summary>
    [Flags]
    public enum DOCHOSTUIFLAG {
        DIALOG = 0x00000001,
        DISABLE_HELP_MENU = 0x00000002,
        NO3DBORDER = 0x00000004,
        SCROLL_NO = 0x00000008,
        DISABLE_SCRIPT_INACTIVE = 0x00000010,
        OPENNEWWIN = 0x00000020,
        DISABLE_OFFSCREEN = 0x00000040,
        FLAT_SCROLLBAR = 0x00000080,
        DIV_BLOCKDEFAULT = 0x00000100,
        ACTIVATE_CLIENTHIT_ONLY = 0x00000200,
        OVERRIDEBEHAVIORFACTORY = 0x00000400,
        CODEPAGELINKEDFONTS = 0x00000800,
        URL_ENCODING_DISABLE_UTF8 = 0x00001000,
        URL_ENCODING_ENABLE_UTF8 = 0x00002000,
        ENABLE_FORMS_AUTOCOMPLETE = 0x00004000,
        ENABLE_INPLACE_NAVIGATION = 0x00010000,
        IME_ENABLE_RECONVERSION = 0x00020000,
        THEME = 0x00040000,
        NOTHEME = 0x00080000,
        NOPICS = 0x00100000,
        NO3DOUTERBORDER = 0x00200000,
        DELEGATESIDOFDISPATCH = 0x00400000
    }

    /// <summary>
    /// Browse and author are the two document host modes.
    /// </summary>
    public enum DOCHOSTUITYPE {
        BROWSE = 0,
        AUTHOR = 1
    }

    public enum DOCHOSTUIDBLCLK {
        DEFAULT = 0,
        SHOWPROPERTIES = 1,
        SHOWCODE = 2
    }

    #endregion
}
