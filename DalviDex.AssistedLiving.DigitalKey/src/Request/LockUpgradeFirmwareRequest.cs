/*
 * Runs a lock firmware upgrade as one logged-in request. First it checks that Bluetooth is on and
 * the phone battery is at least half charged, then loads the firmware file and looks up the lock.
 * It may try a transfer first, in case the lock is already in boot mode. If that step is skipped
 * or fails non-fatally, it reads the lock version (Harald locks only), puts the lock into boot
 * mode, waits one second and transfers. Each step is a nested request that shares this request's
 * Token, LockId, ClientIds and Core, and its connection events are passed on as
 * FirmwareUpgradeStateChanged values. Fatal failures queue a communication-failed report before
 * the error propagates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Exceptions;

using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Request;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	public class LockUpgradeFirmwareRequest : AbstractLoggedInRequest<LockUpgradeFirmwareResponse, IDigitalKeySupportedCore>
	{
		const string DEBUG_TAG = "LockUpgradeFirmwareRequest";

		public string LockId { get; set; } = string.Empty;

		/// <summary>
		/// Passed to every nested request, and copied with ToArray into each report request.
		/// </summary>
		public List<string> ClientIds { get; set; } = new List<string>();

		public FirmwareFile FirmwareFile { get; set; }

		/// <summary>
		/// Seeds the local assumeLockIsAlreadyInBootmode flag in ProcessRequest; Tyra locks force
		/// that flag on whatever this holds.
		/// </summary>
		public bool AttemptTransferBeforeBootmode { get; set; }

		/// <summary>
		/// Set by ProcessRequest before any transfer runs; AttemptFirmwareTransfer reads and
		/// updates it after a successful transfer.
		/// </summary>
		private Lock lockObject;

		public event Action<FirmwareUpgradeState> FirmwareUpgradeStateChanged;
		/// <summary>
		/// Passes on the transfer request's progress unchanged: percentage complete and estimated
		/// time left.
		/// </summary>
		public event Action<int, TimeSpan> FirmwareTransferProgressChanged;

		protected override async Task VerifyPreconditions()
		{
			await base.VerifyPreconditions();

			if (!Core.NativeImplementations.IsBluetoothEnabled())
			{
				throw new SharedCoreException(SharedCoreErrorCode.BluetoothDisabled);
			}

			// Prevent firmware upgrade if ChargeLevel is below 50%
			if (SharedEssentials.GetBattery.ChargeLevel < 0.5)
			{
				Logger.Info(DEBUG_TAG, $"Device battery charge level: {SharedEssentials.GetBattery.ChargeLevel}, current power source: {SharedEssentials.GetBattery.PowerSource}. Firmware upgrade not allowed");
				throw new SharedCoreException(SharedCoreErrorCode.FirmwareUpgradeInsufficientBatteryCharge);
			}
			else
			{
				Logger.Info(DEBUG_TAG, $"Device battery charge level: {SharedEssentials.GetBattery.ChargeLevel}, current power source: {SharedEssentials.GetBattery.PowerSource}. Allowing Firmware upgrade");
			}
		}

		public override RequestDependency[] GetRequestDependencies()
		{
			return new RequestDependency[1];
		}

		protected override async Task<LockUpgradeFirmwareResponse> ProcessRequest()
		{
			Logger.Info(DEBUG_TAG, $"Time to start the upgrade process for lock {LockId}");
			if (FirmwareFile == null)
			{
				throw new SharedCoreException(SharedCoreErrorCode.MissingFile);
			}

			// Bootloader-only files are rejected before any content is loaded or the lock is
			// looked up.
			if (FirmwareFile.ContentType == FirmwareContentType.BootloaderOnly)
			{
				throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareFileNotSupported);
			}

			// Content must be loaded before either transfer path, because the nested transfer uses
			// FirmwareFile and ExtractFirmwareVersion is read afterwards.
			await FirmwareFile.LoadContent(Core.DigitalKeyManager.Model);

			lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);

			if (lockObject == null)
			{
				throw new DigitalKeyException(DigitalKeyErrorCode.MissingLock, $"No such lock object ({LockId}) found");
			}

			var assumeLockIsAlreadyInBootmode = AttemptTransferBeforeBootmode;

			if (lockObject.Protocol == LockProtocolType.Tyra)
			{
				// since TyraProtocol the lock *might* be in boot-mode already and we know that the protocol properly
				// returns an error we can assume that we have a mechanism that will protect us from attempting to
				// transfer FW while lock is *not* in boot-mode ;)
				Logger.Info(DEBUG_TAG, "Tyra-lock detected -- enable lock-already-in-boot-mode-protection mechanism ;)");
				assumeLockIsAlreadyInBootmode = true;
			}

			// One transport is chosen here and used for both the boot-mode request and every
			// transfer attempt.
			var upgradeLockTransport = lockObject.ExtractUpgradeLockTransport(Core.NativeImplementations);

			if (assumeLockIsAlreadyInBootmode)
			{
				Logger.Info(DEBUG_TAG, $"Lock COULD be in boot-mode already!");
				// If this early transfer succeeds, the method returns at once and boot mode is
				// never requested. On failure, only BluetoothConnectionFailed aborts; any other
				// error, including exceptions that are not DigitalKeyException, falls through to
				// the boot-mode path.
				try
				{
					await AttemptFirmwareTransfer(upgradeLockTransport);
					FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.RebootLockAfterTransfer);

					Logger.Info(DEBUG_TAG, $"Firmare transfer SUCCESS attempting a pre-boot-mode transfer! Good stuff!");

					return new LockUpgradeFirmwareResponse();
				}
				catch (Exception e)
				{
					Logger.Info(DEBUG_TAG, $"Opps -- Exception while attempting to pre-boot mode transfer FW: {e.Message}");

					if (e is DigitalKeyException digitalKeyException)
					{
						Logger.Info(DEBUG_TAG, $"Exception identified as RenritoException with errorCode {digitalKeyException.ErrorCode}");

						var errorCode = digitalKeyException.GetEnumErrorCode();

						if (errorCode == DigitalKeyErrorCode.BluetoothConnectionFailed)
						{
							Logger.Warn(DEBUG_TAG, $"Fatal error -- aborting Upgrade...");

							CreateSessionFailedReport(e);

							throw e;
						}
						else
						{
							Logger.Info(DEBUG_TAG, $"ErrorCode not intepreted as fatal (at this point)");
						}
					}

					Logger.Info(DEBUG_TAG, $"Exception not identified as a deal breaker -- most likley lock was NOT in boot-mode. Let's proceed as normal...");
				}
			}

			Logger.Info(DEBUG_TAG, $"Attempting to enter boot-mode");

			try
			{
				SoftwareVersion version = null;

				// Only Harald locks get their version read first; other protocols pass a null
				// version to EnterBootmode.
				if (lockObject.Protocol == LockProtocolType.Harald)
				{
					version = await ExtractLockVersion(lockObject);
				}

				await EnterBootmode(upgradeLockTransport, version);
				Logger.Info(DEBUG_TAG, $"Boot-mode request completed successfully!");
			}
			catch (Exception e)
			{
				Logger.Info(DEBUG_TAG, $"Opps -- Exception while attempting to set lock in boot mode: {e.Message}");

				if (e is DigitalKeyException digitalKeyException)
				{
					Logger.Info(DEBUG_TAG, $"Exception identified as RenritoException with errorCode {digitalKeyException.ErrorCode}");

					var errorCode = digitalKeyException.GetEnumErrorCode();

					// These four codes end the upgrade with the original exception; any other
					// code, or a non-DigitalKeyException, goes on to the check below.
					switch (errorCode)
					{
						case DigitalKeyErrorCode.BluetoothConnectionFailed:
						case DigitalKeyErrorCode.MissingAccess:
						case DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed:
						case DigitalKeyErrorCode.FirmwareUpgradeNotSupported:
							{
								Logger.Warn(DEBUG_TAG, $"Fatal error code! Aborting Upgrade...");
								CreateSessionFailedReport(e);

								throw digitalKeyException;
							}
						default:
							Logger.Info(DEBUG_TAG, $"Error code not intepreted as fatal (at this point)");
							break;
					}
				}

				// If the early transfer was already tried, a failed boot-mode request leaves no
				// other route, so the upgrade stops. Otherwise a non-fatal boot-mode error is
				// ignored and the transfer is still attempted, for example for a non-Tyra lock
				// with AttemptTransferBeforeBootmode false.
				if (assumeLockIsAlreadyInBootmode)
				{
					Logger.Warn(DEBUG_TAG, $"Opps! Since we assumed that this lock COULD be in boot-mode earlier, there's no reason to proceed... ");
					CreateSessionFailedReport(e);

					throw new DigitalKeyException(DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed, e);
				}
				else
				{
					Logger.Info(DEBUG_TAG, $"Boot-mode exception not identified as a deal breaker -- proceed!");
				}
			}

			Logger.Info(DEBUG_TAG, $"Let's transfer that firwmare shall we?");
			try
			{
				// NOTE: added a delay here to avoid the goddamn -'30-Error which seems to
				// NOTE: err when writting to the FW_Continue char std!
				//
				// This *should* give a bit of healing time...
				await Task.Delay(1000);

				await AttemptFirmwareTransfer(upgradeLockTransport);

				FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.RebootLockAfterTransfer);

				Logger.Info(DEBUG_TAG, $"Firmare transfer SUCCESS without error!");

				return new LockUpgradeFirmwareResponse();
			}
			catch (Exception e)
			{
				Logger.Error(DEBUG_TAG, $"Opps -- Exception attempting to transfer FW: {e}", e);
				CreateSessionFailedReport(e);

				throw new DigitalKeyException(DigitalKeyErrorCode.LegacyFirmwareUpgradeFailed, e);
			}
		}


		/// <summary>
		/// Checks the protocol again, so for non-Harald locks it returns null without contacting
		/// the lock. It also returns null when the parameters response has no LockProperties.
		/// Connecting maps to WakeLock and a completed connection maps to ReadingLockParameters.
		/// </summary>
		async Task<SoftwareVersion> ExtractLockVersion(Lock lockObject)
		{
			Logger.Info(DEBUG_TAG, $"Try to extract lock-version before going into boot-mode");
			SoftwareVersion version = null;

			if (lockObject.Protocol == LockProtocolType.Harald)
			{
				Logger.Info(DEBUG_TAG, $"Harald-style; extract params and then go from there...");
				var request = new LockParametersRequest
				{
					Token = Token,
					LockId = LockId,
					ClientIds = ClientIds,
					Type = LockParametersRequestType.Get
				};

				request.SetExecutingCore(Core);

				request.IsConnecting += () => FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.WakeLock);
				request.ConnectionComplete += (ConnectionResult connectionResult) => FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.ReadingLockParameters);

				var lockParametersResponse = await request.Process();
				if (lockParametersResponse.LockProperties != null)
				{
					version = lockParametersResponse.LockProperties.LockVersion;
				}

				Logger.Info(DEBUG_TAG, $"Found Lock-SW via params in Harald-lock; {version}");
			}

			return version;
		}


		/// <summary>
		/// The connection transport is left as Unknown, while the chosen upgrade transport is
		/// passed separately as BootModeLockTransport. The nested request's events map to WakeLock,
		/// SettingBootMode and ButtonPressForBootloader, the last when the lock asks for a button
		/// press.
		/// </summary>
		async Task EnterBootmode(LockTransportType upgradeLockTransport, SoftwareVersion version)
		{
			Logger.Info(DEBUG_TAG, $"Try to set the lock in boot-mode, known lock-version: {version}");

			var request = new LockBootModeRequest
			{
				Token = Token,
				LockId = LockId,
				ClientIds = ClientIds,
				Version = version,
				LockTransport = LockTransportType.Unknown,
				BootModeLockTransport = upgradeLockTransport,
				WaitForDisconnect = true
			};

			request.SetExecutingCore(Core);

			request.IsConnecting += () => FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.WakeLock);
			request.ConnectionComplete += (ConnectionResult connectionResult) => FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.SettingBootMode);
			request.RequireButtonPress += () => FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.ButtonPressForBootloader);

			await request.Process();
		}


		/// <summary>
		/// StartingRequest is raised on connecting, and TransferingFirmware only when the
		/// connection result is Successfull, so a failed connection raises nothing further here.
		/// All work after Process returns runs only when the transfer did not throw.
		/// </summary>
		async Task AttemptFirmwareTransfer(LockTransportType upgradeLockTransport)
		{
			Logger.Info(DEBUG_TAG, $"Let's try to transfer the firwmare using transport: {upgradeLockTransport}");

			var request = new LockTransferFirmwareRequest
			{
				Token = Token,
				LockId = LockId,
				ClientIds = ClientIds,
				LockTransport = upgradeLockTransport,
				FirmwareFile = FirmwareFile,
				WaitForDisconnect = true
			};

			request.SetExecutingCore(Core);

			request.IsConnecting += () => FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.StartingRequest);
			request.ConnectionComplete += (ConnectionResult connectionResult) =>
			{
				if (connectionResult == ConnectionResult.Successfull)
				{
					FirmwareUpgradeStateChanged?.Invoke(FirmwareUpgradeState.TransferingFirmware);
				}
			};
			request.OnProgressChange += (percentageComplete, timeLeft) => FirmwareTransferProgressChanged?.Invoke(percentageComplete, timeLeft);

			await request.Process();

			// The new version comes from the firmware file rather than from the lock. It is stored
			// on the lock record before the backend report is built from its Major, Minor and
			// Revision.
			var newVersion = FirmwareFile.ExtractFirmwareVersion();
			Logger.Info(DEBUG_TAG, $"Lock was upgraded from {lockObject.SoftwareVersion} to {newVersion}");
			lockObject.SoftwareVersion = newVersion;
			await Core.DigitalKeyManager.Model.StoreLock(lockObject);

			Logger.Info(DEBUG_TAG, $"Creating software version lock report for Backend.");

			var report = new SoftwareVersionLockReport
			{
				LockId = LockId,
				SoftwareVersionMajor = newVersion.Major,
				SoftwareVersionMinor = newVersion.Minor,
				SoftwareVersionRevision = newVersion.Revision
			};

			var updateRequest = new CreateLockReportRequest(report, ClientIds.ToArray())
			{
				Token = Token
			};

			updateRequest.SetExecutingCore(Core);

			// The report request is not awaited, so the method returns without waiting for the
			// backend report.
			updateRequest.Process().ForgetOrThrow(nameof(AttemptFirmwareTransfer));

			Logger.Info(DEBUG_TAG, $"Great success! Firwmare is upgraded and we're done...");
		}


		/// <summary>
		/// Never allow cancel for FirmwareUpgrades
		/// </summary>
		public override bool IsCancellable()
		{
			return false;
		}


		/// <summary>
		/// Add a report to the local storage, which will later be sent to the backend, and 
		/// setup a backend LoggedIn session during which the communication failed.
		/// </summary>
		internal void CreateSessionFailedReport(Exception exception)
		{
			// A non-DigitalKeyException yields error code Unknown and minor code NONE in the
			// report; LocationId is always sent empty.
			var digitalKeyException = exception as DigitalKeyException;

			Logger.Debug(DEBUG_TAG, $"Adding comm-fail report for submission to backend 'later'");

			var updateRequest = new CreateLockReportRequest(new CommunicationFailedLockReport
			{
				ErrorCode = digitalKeyException?.ErrorCode ?? (int)DigitalKeyErrorCode.Unknown,
				MinorErrorCode = digitalKeyException?.MinorErrorCode ?? DigitalKeyMinorErrorCode.NONE,
				LockId = LockId,
				LocationId = string.Empty
			}, ClientIds.ToArray())
			{
				Token = Token
			};

			updateRequest.ImmediateSync = false;

			updateRequest.SetExecutingCore(Core);

			// Not awaited, so callers throw right after this returns without waiting for the
			// report to be stored.
			updateRequest.Process().ForgetOrThrow(nameof(CreateSessionFailedReport));
		}
	}
}
