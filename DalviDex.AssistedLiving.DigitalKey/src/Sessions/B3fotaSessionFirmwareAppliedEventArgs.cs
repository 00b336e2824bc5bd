using System;
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Internal BT-interface EVentARgs for the B3FOTA apply command 
    /// </summary>
    internal class B3fotaSessionFirmwareAppliedEventArgs : EventArgs
    {

        /// <summary>
        /// Given SyncId (can be -1 if not used)
        /// </summary>
        public int SyncId { get; set; }

        /// <summary>
        /// Enum result from "Apply" 
        /// </summary>
        public Communicators.B3fotaTransferCompleteResult Result { get; set; }

        /// <summary>
        /// If the apply action executed successfully
        /// </summary>
        public bool WasSuccess => Result == Communicators.B3fotaTransferCompleteResult.OK;

        /// <summary>
        /// If state for B3FOTA is applied successfully, this will indicate which version
        /// </summary>
        public SoftwareVersion AppliedFirmwareVersion { get; set; } = new SoftwareVersion();
    }
}
