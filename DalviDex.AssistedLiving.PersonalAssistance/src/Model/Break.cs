/*
 * A break with a start and end time, tied to its workshift by WorkshiftId.
 */
using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.PersonalAssistance.Model
{
    /// <summary>
    /// A break within a workshift.
    /// </summary>
    public class Break : IdentifiableObject
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// Empty string, not null, until set.
        /// </summary>
        public String WorkshiftId { get; set; } = string.Empty;
    }
}
