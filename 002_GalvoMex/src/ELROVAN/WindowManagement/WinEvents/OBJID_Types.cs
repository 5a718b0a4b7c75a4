namespace ELROVAN.WindowManagement.WinEvents
{
    /// <summary>
    /// Object ids passed to a WinEvent callback; OBJID_WINDOW with CHILDID_SELF is the window itself.
    /// </summary>
    public enum OBJID_Types : int
    {
        OBJID_WINDOW = 0,
        OBJID_SYSMENU = -1,
        OBJID_TITLEBAR = -2,
        OBJID_MENU = -3,
        OBJID_CLIENT = -4,
        OBJID_VSCROLL = -5,
        OBJID_HSCROLL = -6,
        OBJID_SIZEGRIP = -7,
        OBJID_CARET = -8,
        OBJID_CURSOR = -9,
        OBJID_ALERT = -10,
        OBJID_SOUND = -11
    }
}
