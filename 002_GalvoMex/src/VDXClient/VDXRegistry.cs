namespace VDXClient
{
    public static class VDXRegistry
    {
        /// <summary>
        /// HKCU key under which the VDX Start Menu pop-up writes its window handle.
        /// </summary>
        public const string REG_VDXSECTION_MACHINE = @"SOFTWARE\GarriMex\TSVDX\SysTray";

        /// <summary>
        /// DWORD value with the VDX Start Menu pop-up's window handle.
        /// </summary>
        public const string REG_VDXHWND = "handle";
    }
}
