/*
 * Resource kinds with fixed values; Unknown sits at 0xFFFF, well apart from 0–2.
 */
using System;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    internal enum ResourceType
    {
        Any = 0,
        Disk = 1,
        Print = 2,
        Unknown = 0xFFFF
    }
}
