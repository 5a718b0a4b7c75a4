/*
 * Holds drive mappings keyed by drive letter; adding a mapping for a letter already present
 * replaces the earlier one.
 */
using System;
using System.Collections.Generic;

namespace ELROVAN.OperatingSystem.DriveManagement
{
    public class DriveMappingList:Dictionary<char,DriveMapping>
    {
        public void Add(DriveMapping item)
        {
            // Null items are dropped without error.
            if(item == null)
                return;

            if(ContainsKey(item.DriveLetter))
                this[item.DriveLetter] = item; //replace current instance
            else
                base.Add(item.DriveLetter, item);
        }
    }
}
