using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    /// <summary>
    /// Response class holding whether the update of locked vs lifted door handle status is successful.
    /// </summary>
    public class SetRequiresLiftedDoorHandleBeforeLockingResponse : AbstractResponse
    {
        /// <summary>
        /// True if successful, otherwise false if failed for some reason.
        /// </summary>
        public bool Success { get; internal set; }
    }
}
