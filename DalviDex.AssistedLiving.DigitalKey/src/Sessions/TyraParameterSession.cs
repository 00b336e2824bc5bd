/*
 * Reads or writes a lock's parameter block after authentication, depending on the operation chosen
 * at construction. A Get reads parameters, properties, information and counters from the
 * communicator. It then builds LockProperties from the properties and the lock model, passes them
 * to ExtractedLockProperties and raises OnExtractedLockParametersConfiguration with the combined
 * configuration. A Set writes the bytes supplied at construction. After either operation, the
 * post-authentication step waits three seconds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedResources.Resources;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal class TyraParameterSession : AbstractAuthenticatedTyraLockSession
    {
        private readonly TyraParameterOperationType Operation;

        /// <summary>
        /// Written only by a Set. For a Get it is never read, so it may be null.
        /// </summary>
        private readonly byte[] SetParameters;

        /// <summary>
        /// Raised only by a Get, once all reads and the lock lookup have succeeded.
        /// </summary>
        public event System.EventHandler<LockParametersConfiguration> OnExtractedLockParametersConfiguration;

        #region Members

        private readonly string DEBUG_TAG = "TyraParameterSession";
        /// <summary>
        /// The empty-list initializer is replaced by the constructor argument, so this holds
        /// whatever the caller passed.
        /// </summary>
        private readonly List<string> ClientId = new List<string>();

        #endregion Members

        #region Constructors

        internal TyraParameterSession(SharedCore.Sessions.Transports.AbstractSessionTransport transport, List<string> clientId, string lockId, TyraParameterOperationType operation, IAssistedLivingAuthorization authorization, SharedCore.Settings.ISettingsManager settings, SharedCore.Analytics.IAnalytics analytics, ModelManager model, SharedCore.Device.INativeImplementations native, byte[] parametersToSet)
            : base(transport, lockId, authorization, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");

            Operation = operation;
            ClientId = clientId;
            SetParameters = parametersToSet;
        }

        #endregion Constructors

        #region Session implementation

        protected override Task ExecutePreAuthenticatedSession()
        {
            return Task.CompletedTask;
        }

        protected override async Task ExecuteAuthenticatedSession()
        {
            switch (Operation)
            {
                case TyraParameterOperationType.Get:
                    var parameters = await Communicator.GetParameters();
                    // The parameter bytes are masked before logging. A null result would throw
                    // here at parameters.Length.
                    Logger.Debug(DEBUG_TAG, "Parameters:" + ByteHelper.ByteArrayToString(parameters, parameters.Length).MaskWithStars());

                    // Each read is awaited before the next, so a failure in any of them stops the
                    // rest and no configuration event is raised.
                    var properties = await Communicator.GetProperties();
                    var information = await Communicator.GetInformation();
                    var counters = await Communicator.GetCounters();

                    var lockForTyraParam = await GetLockObject();

                    var lockProperties = new LockProperties(properties, lockForTyraParam);
                    ExtractedLockProperties(lockProperties);

                    OnExtractedLockParametersConfiguration?.Invoke(this, new LockParametersConfiguration(parameters, lockProperties, lockForTyraParam));
                    break;

                case TyraParameterOperationType.Set:
                    await Communicator.SetParameters(SetParameters);
                    break;

                default:
                    // Any operation value other than Get or Set throws an
                    // InternalCommunicationError out of the authenticated step.
                    throw new SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.InternalCommunicationError, $"Invalid parameter control type: {Operation.ToString()}");
            }
        }

        protected override async Task ExecutePostAuthenticatedSession()
        {
            // this gives more time before transport is killed, so the next lock command does not fail
            await Task.Delay(3000);
        }

        #endregion Session implementation
    }
}
