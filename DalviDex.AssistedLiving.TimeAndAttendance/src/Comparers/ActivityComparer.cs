using System;
using System.Collections.Generic;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Comparers
{
    /// <summary>
    /// Orders activities by start time; activities without a start time come last.
    /// </summary>
    public class ActivityComparer : IComparer<Activity>
    {
        public int Compare(Activity x, Activity y)
        {
            var xStart = x?.StartTime ?? DateTime.MaxValue;
            var yStart = y?.StartTime ?? DateTime.MaxValue;
            return xStart.CompareTo(yStart);
        }
    }
}
