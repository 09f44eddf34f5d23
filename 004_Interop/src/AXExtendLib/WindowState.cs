namespace Interop.AXExtendLib
{
    /// <summary>
    /// Win32 show commands (SW_*) as read and set through IVideoWindow.
    /// </summary>
    public enum WindowState : int
    {
        Hide = 0,
        Normal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
        ShowNoActivate = 4,
        Show = 5,
        Minimize = 6,
        ShowMinNoActive = 7,
        ShowNA = 8,
        Restore = 9,
        ShowDefault = 10,
    }
}
