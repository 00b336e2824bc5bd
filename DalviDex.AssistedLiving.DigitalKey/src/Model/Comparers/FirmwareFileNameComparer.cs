/*
 * Orders firmware files by name using ordinal comparison, and a null file or null name sorts
 * before any non-null name.
 */
using System;
using System.Collections.Generic;

namespace DalviDex.AssistedLiving.DigitalKey.Model.Comparers
{
    /// <summary>
    /// Orders firmware files by name.
    /// </summary>
    public class FirmwareFileNameComparer : IComparer<FirmwareFile>
    {
        public int Compare(FirmwareFile x, FirmwareFile y)
        {
            return string.Compare(x?.Name, y?.Name, StringComparison.Ordinal);
        }
    }
}
