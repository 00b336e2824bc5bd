/*
 * Reads or writes the parameter area of a Harald lock inside an authenticated session. The
 * pre-authenticated step does nothing. The authenticated step loads the cached lock object and the
 * lock's software version, then acts on the requested operation. For Get, it reads the EE data and
 * the parameters and passes the parameters, with lock properties, to the event and to
 * ExtractedLockProperties. For Set, it writes the bytes given to the constructor. After the
 * authenticated step, a fixed pause runs. Any operation other than Get or Set throws NotSupported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;
using DalviDex.AssistedLiving.Model;
using ModelManager = DalviDex.AssistedLiving.DigitalKey.Model.ModelManager;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using SharedCore.Exceptions;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Harald parameter session.
    /// </summary>
    internal class HaraldParameterSession : AbstractAuthenticatedHaraldLockSession
    {     
        #region OBSERVABLE PROPERTIES
        /// <summary>
        /// Carries the raw parameter area, the lock properties and the cached lock object; handlers
        /// run synchronously inside the authenticated step.
        /// </summary>
        public event EventHandler<LockParametersConfiguration> OnExtractedLockParametersConfiguration;
        #endregion

        #region PRIVATE PROPERTIES
        private readonly string DEBUG_TAG = "HaraldParameterSession";
        /// <summary>
        /// Chooses between reading and writing in ExecuteAuthenticatedSession.
        /// </summary>
        private readonly ParameterOperationType Operation;
        /// <summary>
        /// Written to the lock unchanged by a Set; a Get never reads it.
        /// </summary>
        private readonly byte[] SetParameters;
        /// <summary>
        /// The empty list from the initializer is replaced by whatever the constructor receives.
        /// </summary>
        private readonly List<string> ClientIds = new List<string>();
        #endregion

        /// <summary>
        /// Every argument is stored as given; nothing is checked here.
        /// </summary>
        internal HaraldParameterSession(AbstractSessionTransport transport, List<string> clientIds, string lockId, ParameterOperationType operation, IAssistedLivingAuthorization authorization, ISettingsManager settings, IAnalytics analytics, ModelManager model, ServerConnection server, IConnectionStatusManager connectionStatus, SharedCore.Device.INativeImplementations native, byte[] setParameters) : base(transport, lockId, authorization, settings, analytics, model, server, connectionStatus, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
            Operation = operation;
            ClientIds = clientIds;
            SetParameters = setParameters;
        }

        #region EXECUTE PIPELINE
        /// <summary>
        /// No lock traffic happens before authentication in this session.
        /// </summary>
        protected override Task ExecutePreAuthenticatedSession()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Get and Set both require major version 2 or later; older locks only log a warning and
        /// the session still completes.
        /// </summary>
        protected override async Task ExecuteAuthenticatedSession()
        {
            // Used for a Get only, where it feeds both LockProperties and the event payload.
            var lockObject = await GetLockObject();
            
            /// Read the lock software version...
            var swVer = await Communicator.GetSoftwareVersion();
            // Every byte of the reply is logged, but only byte 0, the major version, controls what
            // happens next.
            Logger.Debug(DEBUG_TAG, "SW ver :" + ByteHelper.ByteArrayToString(swVer, swVer.Length));
            int majorSWVersion = swVer[0];
            switch (Operation)
            {
                case ParameterOperationType.Get:
                    if (majorSWVersion >= 2)
                    {
                        /// Now, read the parameters from the lock...
                        var eeData = await Communicator.ReadEEdata();
                        var counters = HaraldBlobHelpers.GetCounters(eeData);
                        var lockData = HaraldBlobHelpers.GetLockData(eeData);
                        // Read after the EE data; these raw bytes are the parameter area that
                        // observers receive.
                        var lockParam = await Communicator.ReadParameters();
                       
                        Logger.Debug(DEBUG_TAG, "Read parameters from lock successfully");

                        /// Now assemble a lock-parameter configuration...
                        var lockProps = new LockProperties(swVer, lockObject);
                        // Observers receive the raw parameter area together with properties built
                        // from the software version and cached lock object.
                        OnExtractedLockParametersConfiguration?.Invoke(this, new LockParametersConfiguration(lockParam, lockProps, lockObject));
                        // Called after the event handlers have returned, with the same
                        // LockProperties instance they received.
                        ExtractedLockProperties(lockProps);
                    }
                    else
                    {
                        Logger.Warn(DEBUG_TAG, "Could not read data from lock due to old lock version");
                    }
                    break;
                case ParameterOperationType.Set:
                    // Same version gate as Get; the bytes are sent without first being compared to
                    // the lock's current parameters.
                    if (majorSWVersion >= 2)
                    {
                        /// Now, write the parameters to the lock...
                        await Communicator.WriteParameters(SetParameters);
                       
                        Logger.Debug(DEBUG_TAG, "Wrote parameters to lock successfully");
                    }
                    else
                    {
                        Logger.Warn(DEBUG_TAG, "Could not write data to lock due to old lock version");
                    }
                    break;
                default:
                    // This exception is thrown only after the software version has already been
                    // read from the lock.
                    throw new SharedCoreException(SharedCoreErrorCode.NotSupported, "Invalid parameter control type: " + this.Operation.ToString());
                    
            }
        }

        /// <summary>
        /// Fixed 3 second pause after the authenticated step, before the session proceeds to
        /// cleanup.
        /// </summary>
        protected override async Task ExecutePostAuthenticatedSession()
        {
            /// Delay a few seconds...
            await Task.Delay(3000);
        }
        #endregion
    }
}
