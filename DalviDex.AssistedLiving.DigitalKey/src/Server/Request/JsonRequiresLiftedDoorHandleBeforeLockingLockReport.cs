/*
 * Maps a lock's flag for whether the door handle must be lifted before locking to JSON, after the
 * lock report base fields are mapped.
 */
using Newtonsoft.Json;
using SharedCore.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Server.Request
{
    internal class JsonRequiresLiftedDoorHandleBeforeLockingLockReport : JSONLockReportRequest
    {
        [JsonProperty("RequiresLiftedDoorHandleBeforeLocking")]
        internal bool RequiresLiftedDoorHandleBeforeLocking { get; set; }

        /// <summary>
        /// The base mapping must succeed before the flag is read. An object of another report type
        /// yields false, with the base fields possibly already written.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject)) return false;
            if (modelObject is RequiresLiftedDoorHandleBeforeLockingLockReport report)
            {
                RequiresLiftedDoorHandleBeforeLocking = report.RequiresLiftedDoorHandleBeforeLocking;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject)) return false;
            if (modelObject is RequiresLiftedDoorHandleBeforeLockingLockReport report)
            {
                report.RequiresLiftedDoorHandleBeforeLocking = RequiresLiftedDoorHandleBeforeLocking;
                return true;
            }
            return false;
        }
    }
}
