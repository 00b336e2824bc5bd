/*
 * Runs one authenticated session with a lock in a fixed order. It looks up the lock object and
 * brings the lock's blacklist up to the model's version, then runs the subclass pre-step. It then
 * logs in, answers the lock's challenge with the matching access item, and reads properties and
 * information. Finally it runs the subclass session body, logs out and runs the post-step.
 * Subclasses plug in only through the three abstract steps. Any failure is thrown out of Execute,
 * so every later step is skipped, including logout.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractAuthenticatedTyraLockSession : AbstractTyraLockSession
    {
        #region Declarations

        private readonly string DEBUG_TAG = "AbstractAuthenticatedTyraLockSession";

        /// <summary>
        /// Supplies the current user id that Execute sends to the lock at login.
        /// </summary>
        protected readonly IAssistedLivingAuthorization resourceAuthorization;

        #endregion

        #region Construction

        internal AbstractAuthenticatedTyraLockSession(AbstractSessionTransport transport, string lockId, IAssistedLivingAuthorization authentication, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native)
            : base(transport, lockId, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
            resourceAuthorization = authentication;
            SkipLogout = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// When true, Execute returns straight after ExecuteAuthenticatedSession, without logging
        /// out and without running ExecutePostAuthenticatedSession; the constructor starts it
        /// false.
        /// </summary>
        protected bool SkipLogout { get; set; }
        #endregion

        /// <summary>
        /// Stays null until Execute has authenticated and read the lock's property bytes, so code
        /// running before that point cannot rely on it.
        /// </summary>
        internal LockProperties LockProperties { get; private set; }

        /// <summary>
        /// Built after LockProperties and takes it as input, so it cannot be created earlier in
        /// Execute.
        /// </summary>
        internal LockInformation LockInformation { get; private set; }

        #region Virtuals

        /// <summary>
        /// Runs before login, so LockProperties and LockInformation are not yet set when this step
        /// executes.
        /// </summary>
        protected abstract Task ExecutePreAuthenticatedSession();

        protected abstract Task ExecuteAuthenticatedSession();

        protected abstract Task ExecutePostAuthenticatedSession();
        #endregion  

        #region Executors

        protected override async Task<bool> Execute()
        {
            Logger.Debug(DEBUG_TAG, "Executing!");

            var lockObject = await GetLockObject();
            if (lockObject == null ) throw new DigitalKeyException(DigitalKeyErrorCode.MissingLock, "Missing lock object for id : "+RenritoObjectId);

            // Handle blacklist (if any for lock!)
            var lockBlacklistObject = await modelManager.GetLockBlacklistForLock(RenritoObjectId);
            // A lock with no blacklist in the local model skips both the update and the
            // installed-version report.
            if (lockBlacklistObject == null)
            {
                Logger.Debug(DEBUG_TAG, "No blacklist defined in local model for lock: "+RenritoObjectId);
            }
            else
            {
                UpdateSessionStatus(SharedResources.Resources.SharedResource.UpdatingBlocklist);

                var lockBListVersion = await Communicator.GetBlacklistVersion();
                var didUpdateBlacklist = false;

                Logger.Debug(DEBUG_TAG, "Lock's blacklist version: " + lockBListVersion);

                // Only an older lock version triggers an upload. For example, lock 5 and model 7
                // updates, while lock 7 or 8 is left alone and still reported with DidUpdateLock
                // false.
                if (lockBListVersion < lockBlacklistObject.Version)
                {
                    Logger.Debug(DEBUG_TAG, "Lock model blacklist version " + lockBlacklistObject.Version + " cause for an update of lock id: " + RenritoObjectId);

                    await Communicator.UpdateBlacklist(lockBlacklistObject.Content);
                    didUpdateBlacklist = true;
                    
                    // The version is read back from the lock rather than assumed from the upload;
                    // any mismatch stops the session with InstallBlacklistFailed.
                    lockBListVersion = await Communicator.GetBlacklistVersion();

                    Logger.Debug(DEBUG_TAG, "After update, lock report blacklist version " + lockBListVersion);

                    if (lockBListVersion != lockBlacklistObject.Version)
                        throw new DigitalKeyException(DigitalKeyErrorCode.InstallBlacklistFailed, "Updated blacklist version (" + lockBListVersion + ") does NOT match expected model value (" + lockBlacklistObject.Version + ")");
                }

                CreateLockReport(new LockBlacklistInstalledVersionLockReport()
                {
                    LockId = RenritoObjectId,
                    InstalledVersion = lockBListVersion,
                    DidUpdateLock = didUpdateBlacklist,
                    BlacklistId = lockBlacklistObject.ObjectId
                });
            }

            await ExecutePreAuthenticatedSession();

            UpdateSessionStatus(SharedResources.Resources.SharedResource.Authenticating);

            // Handle authentication
            var userId = Convert.ToInt32(resourceAuthorization.CurrentUserId);
            // Convert.ToInt32 throws FormatException when the stored device id is not a number,
            // which aborts the session before login.
            var phoneId = Convert.ToInt32(settingsManager.GetCoreSetting<string>(SharedSettingTypes.DeviceId));

            var availableAccessItems = await modelManager.GetAllAccessItemForLock(lockObject.ObjectId);
            // The lock is told how many access items the phone holds and answers with the index it
            // challenges.
            var accessItemIndex = await Communicator.Login(userId, phoneId, availableAccessItems.Count);
            Logger.Debug(DEBUG_TAG, "Login complete -- challenged by access item index " + accessItemIndex.ToString().MaskWithStars());

            // The match is by each item's AccessItemIndex, not by list position. If the lock
            // challenges index 4 and no item carries index 4, the session stops with
            // MissingAccess.
            var accessItem = availableAccessItems.FirstOrDefault(a => a.AccessItemIndex == accessItemIndex);
            if (accessItem == null)
            {
                Logger.Debug(DEBUG_TAG, "Missing access item for challenged index: " + accessItemIndex.ToString().MaskWithStars());
                throw new DigitalKeyException(DigitalKeyErrorCode.MissingAccess);
            }

            // Property and information reads follow this call, so they happen only after the
            // challenge has been answered.
            await Communicator.Authenticate(accessItem.Content);

            var propertiesBytes = await Communicator.GetProperties();
            LockProperties = new LockProperties(propertiesBytes, lockObject);

            var infoBytes = await Communicator.GetInformation();
            LockInformation = new LockInformation(infoBytes, LockProperties, lockObject);

            ExtractedLockProperties(LockProperties);

            Logger.Debug(DEBUG_TAG, "Extracted Lock properties: " + LockProperties);

            await ExecuteAuthenticatedSession();

            // Logout and the post-step are tied together: skipping one skips the other.
            if (!SkipLogout)
            {
                await Communicator.Logout();
                await ExecutePostAuthenticatedSession();
            }

            return true;
        }
        #endregion
    }
}
