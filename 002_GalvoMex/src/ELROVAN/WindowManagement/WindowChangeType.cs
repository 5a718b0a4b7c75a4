using System;

namespace ELROVAN.WindowManagement
{
    [Flags]
    public enum WindowChangeType
    {
        NoChange = 0,
        Created = 1,
        ChangedScreen = 2,
        Maximized = 4,
        Minimized = 8,
        Windowed = 16,
        Moved = 32,
        Visibility = 64,
        Enabled = 128,
        TitleChanged = 256
    }
}
