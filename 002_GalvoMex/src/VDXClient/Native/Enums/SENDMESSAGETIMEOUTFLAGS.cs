using System;

namespace Native.Enums
{
    [Flags]
    public enum SENDMESSAGETIMEOUTFLAGS : uint
    {
        SMTO_ABORTIFHUNG = 0x0002
    }
}
