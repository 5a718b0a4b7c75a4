namespace Native.Enums
{
    public enum SHOWWINDOWCOMMANDS : int
    {
        SW_HIDE = 0,
        SW_SHOWNORMAL = 1
    }
}
