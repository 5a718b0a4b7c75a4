/*
 * Looks up the local group names for a Windows login with one call to
 * Netapi32.GetUserNetLocalGroups and returns its list.
 */
using System;
using System.Collections.Generic;
using ELROVAN.OperatingSystem.Interop;

namespace ELROVAN.OperatingSystem.Utils
{
    public static class ActiveDirectoryHelper
    {
        public static List<string> GetLocalGroupMemberShip(string windowsLogin)
        {
            return Netapi32.GetUserNetLocalGroups(string.Empty, windowsLogin, 0);
        }
    }
}
