/*
 * Runs an authenticated session against a Harald lock in a fixed order: pre-session hook, login,
 * subclass work, then logout and post-session hook. When the lock refuses the login, it reads a
 * challenge from the lock and gets a passthru answer, from the server or else from a stored
 * offline passthru. It writes that answer back to the lock and files a report of which kind was
 * used. GetKeyFileForLock lets subclasses choose the access list to write: the cached key file, a
 * fresh download, a generated default list, or null to leave the lock's list alone. Progress is
 * shown through UpdateSessionStatus and failures are tracked through the analytics manager.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Sessions.Transports;
using SharedCore.Settings;
using SharedResources.Resources;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Server.Response;
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    internal abstract class AbstractAuthenticatedHaraldLockSession : AbstractHaraldLockSession
    {
        private readonly string DEBUG_TAG = "AbstractAuthenticatedHaraldLockSession";

        /// <summary>
        /// Set to true only after a passthru answer has been written to the lock in Execute;
        /// subclasses can pass it to GetKeyFileForLock so that a passthru login triggers a key file
        /// download.
        /// </summary>
        protected bool passthruIsUsed = false;
        /// <summary>
        /// Supplies CurrentUserId, the user identity sent to the lock at login.
        /// </summary>
        protected readonly IAssistedLivingAuthorization resourceAuthorization;

        /// <summary>
        /// When true, GetKeyFileForLock tries the server download even if no passthru was used and
        /// the lock holds no zero list.
        /// </summary>
        public bool ForceKeyfileDownload { get; set; } = false;

        /// <summary>
        /// When true, Execute skips both the lock logout and ExecutePostAuthenticatedSession after
        /// the authenticated session succeeds.
        /// </summary>
        protected bool SkipLogout { get; set; }

        internal AbstractAuthenticatedHaraldLockSession(AbstractSessionTransport transport, string lockId, IAssistedLivingAuthorization authorization, ISettingsManager settings, IAnalytics analytics, ModelManager model, ServerConnection server, IConnectionStatusManager connectionStatus, INativeImplementations native) : base(transport, lockId, settings, analytics, model, server, connectionStatus, native)
        {
            Logger.Debug(DEBUG_TAG, $"Created!");

            this.resourceAuthorization = authorization;

            this.SkipLogout = false;
        }

        /// <summary>
        /// Override this to execute before session
        /// </summary>
        protected abstract Task ExecutePreAuthenticatedSession();

        /// <summary>
        /// Override this in subclasses to execute this session.
        /// </summary>
        /// <exception cref="Exception">Throw an exception to abort session</exception>
        protected abstract Task ExecuteAuthenticatedSession();

        /// <summary>
        /// Override this to execute after session
        /// </summary>
        protected abstract Task ExecutePostAuthenticatedSession();

        /// <summary>
        /// Executes this session.
        /// </summary>
        /// <returns></returns>
        protected override async Task<bool> Execute()
        {
            Logger.Info(DEBUG_TAG, "Executing!");

            // The pre-session hook runs before login is attempted, so an exception there ends the
            // session before any authentication.
            await ExecutePreAuthenticatedSession().ConfigureAwait(false);

            // Sending Login
            this.UpdateSessionStatus(SharedResource.Authenticating);

            // Login identifies the user by CurrentUserId and this device by its stored Bluetooth
            // address; a false result starts the passthru path below instead of ending the
            // session.
            bool loginSucceded = await this.Communicator.Login(this.resourceAuthorization.CurrentUserId, this.settingsManager.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress)).ConfigureAwait(false);

            if (!loginSucceded)
            {
                // Declared outside the try so the catch can tell an offline passthru from an
                // online one when building the error code.
                Passthru passthru = null;

                try
                {
                    /*
                     * Login failed due to no access in lock. Try using an available passthru
                     */
                    Logger.Info(DEBUG_TAG, "Trying with Passthru for LockId: " + this.RenritoObjectId);

                    this.UpdateSessionStatus(SharedResource.TextMissingAccessUsingPassthru);

                    /* Escaping challengecode since it could potentially contain '+', '-', '/' and '_' as per RFC4648, which are
                     * base64 characters not supported by default by our formatting function on server side. 
                     * Escaping is even more needed in context of a URI GET request.                     
                     */
                    byte[] challengeRaw = await this.Communicator.GetPassthruChallengeFromLock().ConfigureAwait(false);
                    string challengeEncoded = Convert.ToBase64String(challengeRaw);
                    // Example: a challenge encoding to "ab+/cd==" is escaped to
                    // "ab%2B%2Fcd%3D%3D", so it travels as a single URI query value.
                    string challengeEscaped = Uri.EscapeDataString(challengeEncoded);

                    // Null comes back only when the online request failed and no offline passthru
                    // is stored; the NoAvaiblePassthru thrown for it is caught below and rethrown
                    // as MissingAccess.
                    passthru = await this.GetPassthruForLock(this.RenritoObjectId, challengeEscaped).ConfigureAwait(false);
                    if (passthru == null)
                    {
                        throw new DigitalKeyException(DigitalKeyErrorCode.NoAvaiblePassthru);
                    }

                    // The written answer stands in for the refused login; passthruIsUsed is set
                    // only after this call returns, so an error while fetching or writing leaves
                    // it false.
                    await this.Communicator.WritePassthruResponseToLock(passthru.PassthruCode).ConfigureAwait(false);

                    passthruIsUsed = true;

                    // The report kind records whether the answer came from the server or from the
                    // stored offline passthru.
                    if (passthru.IsOfflinePassthru)
                    {
                        this.CreateLockReport(new OfflinePassthruUsedLockReport() { LockId = this.RenritoObjectId });
                    }
                    else
                    {
                        this.CreateLockReport(new PassthruUsedLockReport() { LockId = this.RenritoObjectId });
                    }
                }
                catch (Exception exception)
                {
                    // Every failure in the passthru path, including NoAvaiblePassthru from above,
                    // ends here: it is tracked with the lock's software version, shown to the user
                    // and rethrown as MissingAccess.
                    Lock theLock = await GetLockObject().ConfigureAwait(false);
                    analyticsManager.TrackEvent("Failed using Passthru", new Dictionary<string, string>()
                    {
                        {"SoftwareVersion",  theLock.SoftwareVersion.ToString() }
                    });

                    this.UpdateSessionStatus(SharedResource.TextMissingAccessDisconnecting);

                    Logger.Error(DEBUG_TAG, $"Login against LockId {this.RenritoObjectId} failed, due to {exception.Message} ", exception);
                    // The detail code is 1 when no passthru reached the lock, 2 when an offline
                    // one was written and 3 when an online one was written; ?? binds before ?:, so
                    // the test reads (IsOfflinePassthru ?? false) ? 2 : 3.
                    throw new DigitalKeyException(DigitalKeyErrorCode.MissingAccess, (passthruIsUsed ? (passthru?.IsOfflinePassthru ?? false ? 2 : 3) : 1));
                }

            }

            // Reached only after a successful login or passthru; an exception from the subclass
            // propagates and skips the logout and post-session hook below.
            await ExecuteAuthenticatedSession().ConfigureAwait(false);

            // Here only in the case of success
            this.UpdateSessionStatus(SharedResource.Finalizing);

            // Logging out
            if (!this.SkipLogout)
            {
                await this.Communicator.Logout().ConfigureAwait(false);
                await ExecutePostAuthenticatedSession().ConfigureAwait(false);
            }
            // Failure is reported only by throwing, so a run that gets here always returns true.
            return true;
        }

        /// <summary>
        /// A null result tells the caller to keep the list already in the lock; otherwise the
        /// result is the cached or downloaded key file or a generated default list.
        /// lockFirmwareVersion is read only when a default list is built.
        /// </summary>
        protected async Task<KeyFile> GetKeyFileForLock(string lockId, bool passthruIsUsed, bool zeroListInLock, byte[] lockFirmwareVersion)
        {
            //Download KeyFile
            KeyFile keyFile = null;

            // The cached copy is the fallback when no download is wanted or the download fails.
            keyFile = await modelManager.GetKeyFileByObjectId(lockId).ConfigureAwait(false);
            if (keyFile != null)
            {
                Logger.Info(DEBUG_TAG, "Keyfile found in cache");
            }

            // A download is tried only when a passthru was used, the lock holds a zero list, or
            // ForceKeyfileDownload is set; otherwise the cached file goes straight to the size
            // check.
            if (passthruIsUsed || zeroListInLock || ForceKeyfileDownload)
            {
                try
                {
                    this.UpdateSessionStatus(SharedResource.TextGettingAccessListFromServer);

                    Logger.Info(DEBUG_TAG, $"Trying to download keyfile for LockId {lockId} online. Since PassthruUsed: {passthruIsUsed} ZeroListInLock: {zeroListInLock}");

                    var connectionStatus = await this.connectionStatusManager.GetConnectionStatus<ServerConnection>();

                    if (connectionStatus != ServerConnectionState.Connected)
                    {
                        // Without a server connection, this throw sends control to the catch
                        // below, which keeps the cached key file.
                        throw new SharedCoreException(SharedCoreErrorCode.NoInternetConnection);
                    }

                    KeyFile theKeyFile = await this.serverConnection.GetKeyFile(lockId).ConfigureAwait(false);
                    if (theKeyFile != null)
                    {
                        // A downloaded file replaces both the stored cache and the local value; a
                        // null reply leaves the cached one in place.
                        await modelManager.StoreKeyFile(theKeyFile).ConfigureAwait(false);
                        keyFile = theKeyFile;
                    }
                }
                catch (Exception exception)
                {
                    // Download errors are logged and swallowed, so the method carries on with
                    // whatever was cached.
                    Logger.Error(DEBUG_TAG, $"Failed to get keyfile for LockId {lockId} online, Because: {exception.Message}", exception);
                }
            }

            if (keyFile != null)
            {
                byte[] keyFileContent = Convert.FromBase64String(keyFile.Content);
                // Decoded content of 32 bytes or fewer counts as a zero list from the backend; for
                // example, a 24-byte content goes to the else branch, while a 33-byte one is
                // returned as is.
                bool keyFileTooSmall = keyFileContent.Length <= 32;

                if (!keyFileTooSmall)
                {
                    Logger.Info(DEBUG_TAG, "Keyfile has proper size");
                    return keyFile;
                }
                else
                {
                    var theLock1 = await GetLockObject().ConfigureAwait(false);
                    analyticsManager.TrackEvent("ZeroList KeyFile from Backend detected", new Dictionary<string, string>()
                    {
                        {"SoftwareVersion",  theLock1.SoftwareVersion.ToString() }
                    });

                    // Only a lock that itself holds a zero list gets the generated default;
                    // otherwise null keeps the lock's existing list rather than replacing it with
                    // an empty one.
                    if (zeroListInLock)
                    {
                        Logger.Info(DEBUG_TAG, $"Keyfile not large enough and ZeroList in Lock. Replacing with default KeyFile");

                        return await CreateDefaultKeyFile(lockId, lockFirmwareVersion).ConfigureAwait(false);
                    }

                    Logger.Info(DEBUG_TAG, $"Keyfile not large enough, but already has a proper Keyfile. Let keep it. Returning no Keyfile");
                    return null;
                }
            }
            else
            {
                // With no key file at all, the same rule holds: a default list only for a
                // zero-list lock, else null.
                if (zeroListInLock)
                {
                    Logger.Info(DEBUG_TAG, $"No Keyfile available. But ZeroList in Lock. Replacing with default KeyFile");

                    return await CreateDefaultKeyFile(lockId, lockFirmwareVersion).ConfigureAwait(false);
                }

                Logger.Info(DEBUG_TAG, $"No Keyfile available. And Lock contains Keyfile, lets keep it that way. Returning no KeyFile ");
                return null;
            }
        }

        /// <summary>
        /// Creates default key file (zero list equivalent).
        /// </summary>
        /// <returns></returns>
        private async Task<KeyFile> CreateDefaultKeyFile(string lockId, byte[] lockFirmwareVersion)
        {
            Logger.Info(DEBUG_TAG, "Preparing default keyfile to replace ZeroList");

            // With the ten header bytes below, four entries give 10 + 4 × 6 = 34 bytes in format 6
            // and 10 + 4 × 8 = 42 bytes in format 4.
            int deviceInKeyFile = 4;

            // Format 6 is the default; only the firmware check below lowers it to 4.
            byte keyFileFormat = 0x06;

            // Check firmware version, outdated firmware boards needs keyFileFormat 4 or they will reject our keyfile.
            if (lockFirmwareVersion[0] == 0x02 || lockFirmwareVersion[0] == 0x04 || lockFirmwareVersion[0] == 0x05)
            {
                if (lockFirmwareVersion[1] < 0x1E)
                {
                    keyFileFormat = 0x04;

                    var theLock1 = await GetLockObject().ConfigureAwait(false);
                    analyticsManager.TrackEvent("Out-of-date lock detected, DataVersion 0x04, when preparing default keyfile", new Dictionary<string, string>()
                    {
                        {"SoftwareVersion",  theLock1.SoftwareVersion.ToString() }
                    });
                }
            }

            // Header bytes go first, in the order shown; the device entries are appended after
            // them.
            List<Byte> byteList = new()
            {
                // KeyFile encoding format
                keyFileFormat,

                // Data version (iButton= 0x13, RC=0x07) (ListApiId 19)
                0x13,

                // Address length: 5 bytes = 40 bits
                0x05,

                // Number of iButtons (numI)
                0x0A,

                // Number of RefC (numR)
                0x0B,

                // Number of LF devices (numLF)
                0x0C,

                // Number of devices in the list
                (Byte)deviceInKeyFile,

                // Reject MSB First addresses
                0x00,

                // Number of matched digits (one byte, 0 to 4)
                0x01,

                // Time source: host clock
                0x00
            };

            // The cryptographic generator fills the five bytes after the 0xFF marker in each
            // entry, so each default file gets fresh keys.
            RandomNumberGenerator rng = RandomNumberGenerator.Create();
            for (int j = 0; j < deviceInKeyFile; j++)
            {
                byte[] deviceKeyWithPhoneNumMatch = new byte[6];
                deviceKeyWithPhoneNumMatch[0] = 0xFF; // First key byte is set to 0xff to let the backend know that this is an application key
                rng.GetBytes(deviceKeyWithPhoneNumMatch, 1, deviceKeyWithPhoneNumMatch.Length - 1); // Generate <deviceKeySize> random bytes for device key

                byteList.AddRange(deviceKeyWithPhoneNumMatch); // Add <deviceKeySize> bytes of deviceKeyWithPhoneNumMatch to KeyFile

                // The test against 4 matches the 0x04 format chosen above, so only that format
                // gets two extra bytes per entry.
                if (keyFileFormat == 4)
                {
                    byteList.AddRange(new byte[] { 0xFF, 0xFF }); // Add Phone Num Match bytes (0xFF, 0xFF) to KeyFile (only in keyfileformat 4)
                }
            }

            // ObjectId and Version are fixed, so generated default files differ only in their
            // random keys.
            return new KeyFile()
            {
                ObjectId = "1",
                LockId = lockId,
                Version = 1,
                Content = Convert.ToBase64String(byteList.ToArray())
            };
        }

        /// <summary>
        /// Tries the server first and falls back to a stored offline passthru; null means both were
        /// unavailable.
        /// </summary>
        private async Task<Passthru> GetPassthruForLock(string LockId, string escapedChallengeCode)
        {
            // Attempt to use Online passthru
            try
            {
                this.UpdateSessionStatus(SharedResource.TextGettingOnlinePassthru);

                var connectionStatus = await this.connectionStatusManager.GetConnectionStatus<ServerConnection>();

                if (connectionStatus != ServerConnectionState.Connected)
                {
                    // Throwing here sends a missing connection down the same offline fallback as a
                    // failed request.
                    throw new SharedCoreException(SharedCoreErrorCode.NoInternetConnection);
                }

                // The server's passthru text is base64 and is decoded to the raw bytes written to
                // the lock; a decode error also falls back to offline.
                JSONPassThruResponse json = await serverConnection.GetPassthru(LockId, escapedChallengeCode).ConfigureAwait(false);

                return new Passthru()
                {
                    PassthruCode = Convert.FromBase64String(json.Passthru),
                    IsOfflinePassthru = false //since online
                };
            }
            catch (Exception e)
            {
                // The online failure is logged and tracked but not rethrown, so the offline lookup
                // below always runs after it.
                Logger.Error(DEBUG_TAG, $"Failed to get Passthru for LockId {LockId} online, Because: {e.Message}", e);
                analyticsManager.TrackEvent("PassthruOnline failed", new Dictionary<string, string>()
                {
                    {"Reson", e.Message},
                });
            }

            // Attempt to use Offline passthru
            Logger.Debug(DEBUG_TAG, $"Checking if OfflinePassthru exists for LockId {LockId}");
            // The offline passthru is looked up by the same lock id, and its Content is
            // base64-decoded the same way.
            OfflinePassthru offlinePassthru = await modelManager.GetOfflinePassthruByObjectId(LockId).ConfigureAwait(false);
            if (offlinePassthru != null)
            {
                Logger.Debug(DEBUG_TAG, $"Found OfflinePassthru for LockId {LockId} using it");
                var theLock = await GetLockObject().ConfigureAwait(false);
                analyticsManager.TrackEvent("Attempting to use Offline Passthru", new Dictionary<string, string>()
                {
                    {"SoftwareVersion",  theLock.SoftwareVersion.ToString() }
                });

                return new Passthru()
                {
                    PassthruCode = Convert.FromBase64String(offlinePassthru.Content),
                    IsOfflinePassthru = true
                };
            }

            return null;
        }
    }
}
