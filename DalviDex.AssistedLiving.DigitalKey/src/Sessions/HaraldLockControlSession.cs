/*
 * Runs a control action on a Harald lock once the base session has authenticated. The
 * authenticated step sets the lock's clock, reads its firmware version and key-file header, and
 * sends and commits a newer key file when one is held for the lock. It then performs the requested
 * lock, unlock, arrive or leave action. On firmware with major version 2 or higher it also reads
 * EE data and parameters, may write updated parameters, creates seeds, counters, lock data,
 * battery and version reports, and refreshes the stored lock's software version. Findings are
 * finally passed to LockInformationExtracted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Server;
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
using SharedResources.Resources;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedCore.Exceptions;
using System.Threading;
using System.Linq;
using System.Net.Http;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Harald lock control session.
    /// </summary>
    internal class HaraldLockControlSession : AbstractAuthenticatedHaraldLockSession
    {       
        #region PRIVATE PROPERTIES
        private readonly string DEBUG_TAG = "HaraldLockControlSession";
        /// <summary>
        /// Raised once at the end of the authenticated step; battery and firmware values in its
        /// arguments stay at their defaults unless the lock's major version is 2 or higher.
        /// </summary>
        internal EventHandler<LockInformationEventArgs> LockInformationExtracted;
        private List<string> SelectedClientIds  {get; set; } = new List<string>();
        private string ObjectHolderId {get; set; } = String.Empty;
        /// <summary>
        /// Selects which action the authenticated step performs; a value outside the four handled
        /// cases throws NotSupported, after the key file has already been synchronised.
        /// </summary>
        private readonly HaraldLockControlType LockControl;
        private RenritoObjectHolderType ObjectHolderType { get; set; }

        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Lock id, authorization, model, server and native services go to the authenticated base;
        /// this class keeps only the control type and the client and object-holder selection.
        /// </summary>
        internal HaraldLockControlSession(AbstractSessionTransport transport, List<string> selectedClientIds, string lockId, string objectHolderId, RenritoObjectHolderType objectHolderType, HaraldLockControlType lockControl ,IAssistedLivingAuthorization authorization, ISettingsManager settings, IAnalytics analytics, ModelManager model, ServerConnection server, IConnectionStatusManager connectionStatus, SharedCore.Device.INativeImplementations native) : base(transport, lockId, authorization, settings, analytics,  model, server, connectionStatus, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
            LockControl = lockControl;
            SelectedClientIds = selectedClientIds;
            ObjectHolderId = objectHolderId;
            ObjectHolderType = objectHolderType;           
    } 
        #endregion

        #region EXECUTE PIPELINE 
        protected override Task ExecutePostAuthenticatedSession()
        {
            UpdateSessionStatus(SharedResource.UpdatingLogs, false);
            return Task.CompletedTask;
        }

        protected override Task ExecutePreAuthenticatedSession()
        {
            return Task.CompletedTask;
        }
        protected override async Task ExecuteAuthenticatedSession()
        {   
            var lockInformation = new LockInformationEventArgs();
            
            /// Set current time...
            await Communicator.SetTime();
            /// Get lock software version...
            var lockFirmwareVersion = await Communicator.GetSoftwareVersion();
            // The first two bytes of the version reply are the major and minor numbers used below
            // to gate EE data reading and the seeds upload.
            Logger.Info(DEBUG_TAG, $"SW ver: {(int)lockFirmwareVersion[0]}.{(int)lockFirmwareVersion[1]}");
            int majorSWVersion = lockFirmwareVersion[0];
            int minorSWVersion = lockFirmwareVersion[1];

            bool DidUpdateKeyFile = false;
            // Fetched before the ZeroList check because its SoftwareVersion goes into the
            // analytics event.
            var lockInUse = await GetLockObject();

            /// Get lock keyfile header...
            var lockKeyFileHeader = await Communicator.ReadKeyFileHeader();
            // A zero value at offset 6 of the header marks a ZeroList lock; the flag is only
            // logged, tracked and passed on to GetKeyFileForLock.
            var isZeroList = (ByteHelper.ByteArrayToInt(lockKeyFileHeader, 6) == 0);           
            if (isZeroList)
            {
                Logger.Info(DEBUG_TAG, "Lock has a ZeroList");
                // The event is tagged with the lock's stored software version, not the one just
                // read from the lock.
                analyticsManager.TrackEvent("ZeroList Lock detected", new Dictionary<string, string>(){{ "SoftwareVersion", lockInUse.SoftwareVersion.ToString()}});
            }           

            /// Get the key file for this lock...
            var KeyFileForLock = await GetKeyFileForLock(this.RenritoObjectId, passthruIsUsed, isZeroList , lockFirmwareVersion);        

            int infoKeyfileVersion;
            // ShouldUpdateKeyFileInLock is asked only when a key file is held for this lock;
            // otherwise the lock's own key-file version is read and reported unchanged.
            if(KeyFileForLock != null && await Communicator.ShouldUpdateKeyFileInLock(KeyFileForLock.Version, lockKeyFileHeader, passthruIsUsed))
            {
                /// Update the keyfile on the lock...
                var sendKeyFileContent = Convert.FromBase64String(KeyFileForLock!.Content);
                UpdateSessionStatus(SharedResource.TextUpdatingAccessListInLock, false);
                await Communicator.SendKeyfile(sendKeyFileContent);
                // Sending and committing are separate steps, and the local copy is removed only
                // after both have returned without throwing.
                await Communicator.CommitKeyfile();

                /// The keyfile has been sent... Remove it...
                await modelManager.RemoveKeyFileByObjectId(RenritoObjectId);
                DidUpdateKeyFile = true;
                // The report records the version just sent: e.g. sending version 12 gives
                // InstalledVersion 12 with DidUpdateLock true.
                infoKeyfileVersion = KeyFileForLock!.Version;
            }
            else
            {
                infoKeyfileVersion = await Communicator.GetKeyFileVersion();
            }
            /// Create info of accesslist version
            CreateLockReport(new KeyFileVersionLockReport()
            {
                LockId = this.RenritoObjectId,
                InstalledVersion = infoKeyfileVersion,
                DidUpdateLock = DidUpdateKeyFile
            });

            /// Send actual control-sequence...
            switch (LockControl)
            {
                case HaraldLockControlType.Lock:
                    UpdateSessionStatus(SharedResource.Locking, false);
                    await Communicator.Lock();
                    CreateLockReport(new LockedLockReport());
                    break;
                case HaraldLockControlType.Unlock:
                    UpdateSessionStatus(SharedResource.Unlocking, false);
                    await Communicator.Unlock();
                    CreateLockReport(new UnlockedLockReport());
                    break;
                // Arrive and Leave send no command to the lock; they only create a report.
                case HaraldLockControlType.Arrive:
                    UpdateSessionStatus(SharedResource.Registrating, false);
                    CreateLockReport(new ArrivedLockReport());
                    break;
                case HaraldLockControlType.Leave:
                    UpdateSessionStatus(SharedResource.Registrating, false);
                    CreateLockReport(new WentLockReport());
                    break;
                default:
                    throw new SharedCoreException(SharedCoreErrorCode.NotSupported, "Invalid lock control type: " + LockControl.ToString());
            }

            /// Only grab data EEROM from locks with a new SW version...
            if(majorSWVersion >= 2)
            {
                /// Get the lock's eedata...
                var eeData = await Communicator.ReadEEdata();
                var counters = HaraldBlobHelpers.GetCounters(eeData);
                var lockData = HaraldBlobHelpers.GetLockData(eeData);
                // Read before any parameter write below, so the parameters report carries the
                // values read before that write.
                var parameterData = await Communicator.ReadParameters();
                

                // Checked only inside the major-version gate: e.g. 2.30 uploads the seeds, while
                // 2.29 logs and skips them.
                if (minorSWVersion >= 30)
                {
                    /// Get Seeds
                    var lockSeeds = await Communicator.GetPassthruSeedsFromLock();
                    Logger.Debug(DEBUG_TAG, "Creating Seeds report");
                    CreateLockReport(new UploadSeedsLockReport()
                    {
                        Seeds = Convert.ToBase64String(lockSeeds)

                    });
                }              
                else
                {
                    Logger.Debug(DEBUG_TAG, "Skipping Seeds report, firmware to old. FW < x.30");
                }

                /// Get the parameter-file from our model...
                var pf = await modelManager.GetParameterFile("harald");
                // Parameters are written only when a parameter file is stored and the helper
                // reports an update is needed; the write area is built from the lock's current
                // data and that file.
                if(pf != null &&  HaraldBlobHelpers.ShouldUpdateParameters(parameterData, pf))
                {
                    var paramArea = HaraldBlobHelpers.CreateParameterArea(parameterData, pf);
                    await Communicator.WriteParameters(paramArea);
                }
                
                Logger.Debug(DEBUG_TAG, "Creating parameters report");
                CreateLockReport(new UploadParametersLockReport()
                {
                    ParameterData = Convert.ToBase64String(parameterData)
                });
                
                Logger.Debug(DEBUG_TAG, "Creating counters report");
                CreateLockReport(new UploadCountersLockReport()
                {
                    CountersData = Convert.ToBase64String(counters)
                });

                Logger.Debug(DEBUG_TAG, "Creating lockData report");
                CreateLockReport(new UploadLockDataLockReport()
                {
                    LockData = Convert.ToBase64String(lockData)
                });

                /// [!!!] [BATTERY]
                lockInformation.BatteryValueBefore = Convert.ToInt32(eeData[HaraldEEDataPositions.BattBefore]);
                // Both values are single bytes read from EE data at fixed positions; they go into
                // the event arguments for every action, but into a battery report only for Lock
                // and Unlock.
                lockInformation.BatteryValueAfter = Convert.ToInt32(eeData[HaraldEEDataPositions.BattAfter]);
                Logger.Info(DEBUG_TAG, $"Lock reporting battery value, Before: {lockInformation.BatteryValueBefore} After: {lockInformation.BatteryValueAfter}");

                if(LockControl == HaraldLockControlType.Lock || LockControl == HaraldLockControlType.Unlock)
                {
                    CreateLockReport(new BatteryStatusLockReport()
                    {
                        ValueBefore = lockInformation.BatteryValueBefore,
                        ValueAfter = lockInformation.BatteryValueAfter
                    });
                }

                /// [!!!] [FW]
                var version = HaraldBlobHelpers.ExtractLockVersionFromEEData(eeData);
                lockInformation.FirmwareVersion = version;
                // The lock object is fetched again here; a null result skips both the comparison
                // and the update.
                var lockObject = await GetLockObject();
                Logger.Info(DEBUG_TAG, $"Extracted lock FW version; {version}");
                if (lockObject != null && !version.Equals(lockObject.SoftwareVersion))
                {
                    Logger.Info(DEBUG_TAG, $"FW version diff detected (lock object claim: {lockObject.SoftwareVersion}). Update lockObject and creating Report for Backend.");
                        
                    /// Send software-version report for the lock...
                    CreateLockReport(new SoftwareVersionLockReport()
                    {
                        SoftwareVersionMajor = version.Major,
                        SoftwareVersionMinor = version.Minor,
                        SoftwareVersionRevision = version.Revision
                    });                      

                    // The stored lock takes the version read from EE data, so the next session
                    // compares against this value.
                    lockObject.SoftwareVersion = (SharedCore.Model.SoftwareVersion)version.Clone();
                    await modelManager.StoreLock(lockObject);
                }
            }
                
            /// Notify observers that lock information is available...
            LockInformationExtracted?.Invoke(this, lockInformation);
        }
        #endregion
    }
}
