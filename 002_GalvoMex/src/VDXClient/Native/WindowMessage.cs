namespace Native
{
    public enum WindowMessage : uint
    {
        WM_SYSCOMMAND = 0x0112
    }
}
