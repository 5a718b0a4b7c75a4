/*
 * Enumerates four connection modes; Normal is zero, so it is the default value.
 */
using System;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;

namespace ELROVAN.OperatingSystem
{
    public enum DeviceConnectMethod
    {
        Normal,
        Fast,
        Local,
        Network
    }
}
