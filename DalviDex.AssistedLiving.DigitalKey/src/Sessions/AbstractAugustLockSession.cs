/*
 * Binds the August communicator to the generic lock-communicator session. Each session builds its
 * own new AugustLockCommunicator and hands it, with the lock id and shared services, to a base
 * typed on the August communicator and protocol.
 */
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractAugustLockSession : AbstractLockCommunicatorSession<AugustLockCommunicator, AugustLockProtocol>
    {
        private readonly string DEBUG_TAG = "AbstractAugustLockSession";

        internal AbstractAugustLockSession(string lockId, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native) : base(new AugustLockCommunicator(), lockId, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, $"Created!");
        }
    }
}
