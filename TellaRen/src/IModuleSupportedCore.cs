/*
 * Combines the shared core and the assisted-living module interfaces into one core contract and
 * adds session state: screen lock, forced logout flags and reason, and login completion. It also
 * adds a resource logout call and session-invalid subscription. ServerSyncRequest sets
 * ForceResourceLogoutReson before calling LogoutResource.
 */
using System;
using System.Threading.Tasks;
using SharedCore;
using DalviDex.AssistedLiving;

using DalviDex.AssistedLiving.TimeAndAttendance;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.Communication;
using DalviDex.AssistedLiving.PersonalAssistance;

namespace TellaRen
{
    public interface IModuleSupportedCore : IAssistedLivingSupportedCore, ISharedCore, ITimeAndAttendanceSupportedCore, IDigitalKeySupportedCore, IAssistedLivingCommunicationSupportedCore, IPersonalAssistanceSupportedCore
    {
        bool ScreenLockActive { get; set; }
        /// <summary>
        ///     Timestamp of the last screen lock deactivation
        /// </summary>
        DateTime LastScreenLockDeactivationTime { get; set; }
        bool ForcedLogoutSignaled { get; set; }
        bool ForceResourceLogout { get; set; }
        string ForceResourceLogoutReson { get; set; }
        bool LoginCompleted { get; set; }
        Task LogoutResource();
        void SubscribeToSessionInvalid();
        void UnsubscribeToSessionInvalid();
    }
}
