/*
 * Internal schedule entry holding a schedule id and a start and end TimeSpan.
 */
using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal class LockAccessScheduleItem : BaseObject
    {
        public string ScheduleId { get; internal set; } = string.Empty;

        public TimeSpan StartTime { get; internal set; }

        public TimeSpan EndTime { get; internal set; }
    }
}
