/*
 * Runs one authenticated control command against a lock, then reads back and reports the lock's
 * state. ExecuteAuthenticatedSession sends the chosen command (lock, unlock, arrive or leave) and
 * may start a B3FOTA transfer while the engine runs. For lock and unlock it then blocks for up to
 * 30 seconds on an AutoResetEvent, which the communicator's OnLockControlled handler sets after
 * storing the result. Next it stops any running B3FOTA, reads counters, information and
 * parameters, may write updated parameters, and restarts B3FOTA. It queues reports, updates the
 * stored lock object where capabilities or versions changed, and raises OnLockInformationExtracted
 * before a final B3FOTA wait and stop.
 */
using SharedResources.Resources;
using System;
using System.Threading;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Sessions.Transports;
using SharedCore.Settings;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
	/// <summary>
	/// This session extends the <see cref="AbstractB3fotaTransferTyraLockSession"/>. The session handles
	/// the lock and unlock commands towards Tyra locks. Lock and unlock is executed depending
	/// on the given instance, when the session is created and the session is given a <see cref="TyraLockControlType"/>.
	/// After the lock control, logs, counters and parameters are read from the lock and reported.
	/// </summary>
	internal class TyraLockControlSession : AbstractB3fotaTransferTyraLockSession
	{
		private readonly string DEBUG_TAG = "TyraLockControlSession";
		/// <summary>
		/// Starts unset and is set only by LockControlled; one WaitOne consumes the signal. If the
		/// event arrives before the wait begins, the handle stays signalled, so the result is not
		/// lost.
		/// </summary>
		private readonly AutoResetEvent LockControlledEventReceived = new AutoResetEvent(false);
		/// <summary>
		/// Fixed at construction; it selects both the command sent and which of the later reports
		/// are created.
		/// </summary>
		private readonly TyraLockControlType LockControl;
		/// <summary>
		/// Written by the communicator's event before the wait handle is set and read after the
		/// wait returns; stays null until the first event arrives.
		/// </summary>
		private LockControlledEventArgs lockControlResult = null;

		/// <summary>
		/// Raised once near the end of a session that gets that far, carrying battery values,
		/// firmware version and the possible-depassivation flag.
		/// </summary>
		internal event EventHandler<LockInformationEventArgs> OnLockInformationExtracted;

		internal TyraLockControlSession(
			AbstractSessionTransport transport,
			string lockId,
			TyraLockControlType lockControl,
			IAssistedLivingAuthorization authorization,
			ISettingsManager settings,
			IAnalytics analytics,
			Model.ModelManager model,
			INativeImplementations native) : base(transport, lockId, authorization, settings, analytics, model, native)
		{
			Logger.Debug(DEBUG_TAG, "Created!");
			LockControl = lockControl;

			// Subscribed in the constructor, so the handler is in place before any command is
			// sent.
			Communicator.OnLockControlled += (sender, e) =>
			{
				LockControlled(e);
			};

		}

		/// <summary>
		/// The result is stored before Set so that the waiting thread reads the new value once it
		/// is released.
		/// </summary>
		void LockControlled(LockControlledEventArgs e)
		{
			Logger.Debug(DEBUG_TAG, $"Received lock controlled event with Command Status Success == {e.Success} EngineControl == {e.LockEngineControlSuccessfull}");
			lockControlResult = e;
			LockControlledEventReceived.Set();
		}

		protected override async Task ExecuteAuthenticatedSession()
		{
			Logger.Debug(DEBUG_TAG, $"Executing authenticated session");
			var extractedLockInformation = new LockInformationEventArgs();

			// Arrive and Leave queue their report as soon as the command call returns; only Lock
			// and Unlock later wait for a lock controlled event.
			switch (LockControl)
			{
				case TyraLockControlType.Lock:
					{
						UpdateSessionStatus(SharedResource.Locking);
						await Communicator.Lock();
						break;
					}
				case TyraLockControlType.Unlock:
					{
						UpdateSessionStatus(SharedResource.Unlocking);
						await Communicator.Unlock();
						break;
					}
				case TyraLockControlType.Arrive:
					{
						UpdateSessionStatus(SharedResource.Registrating);

						await Communicator.RegisterArrive();

						CreateLockReport(new ArrivedLockReport());
						break;
					}
				case TyraLockControlType.Leave:
					{
						UpdateSessionStatus(SharedResource.Registrating);
						await Communicator.RegisterLeave();

						CreateLockReport(new WentLockReport());
						break;
					}
				default:
					// Any other enum value aborts the session before anything is sent to the lock.
					throw new SharedCoreException(SharedCoreErrorCode.SessionInvalidConfiguration, $"Invalid lock control type: {LockControl.ToString()}");
			}

			// This read only decides whether B3FOTA may run during engine control; the lock object
			// is read again before the logs are parsed.
			var lockBeforeControl=await GetLockObject();

			if(lockBeforeControl.SupportsB3fotaDuringEngineControl())
			{
				
				Logger.Debug(DEBUG_TAG, $"Initate first B3FOTA sync during engine ctrl!");
				// A failed start is only logged, and the session carries on with the command.
				var b3=await B3fotaStart();
				if (!b3)
				{

					Logger.Warn(DEBUG_TAG, $"B3FOTA engine-run didn't start!");
				}

			}

			if (LockControl == TyraLockControlType.Lock || LockControl == TyraLockControlType.Unlock)
			{
				Logger.Debug(DEBUG_TAG, $"Awaiting lock control event!");
				// The blocking WaitOne runs inside Task.Run so the async caller is not held for up
				// to 30 seconds; the result is negated, so true means the timeout elapsed, and the
				// exception carries the control type as an int.
				if (await Task.Run(() => { return !LockControlledEventReceived.WaitOne(TimeSpan.FromSeconds(30)); }))
				{
					// Lock control result is not received on time
					throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothLockControlEventFailed, (int)LockControl);
				}

				// Check if Command Status was a "Success"
				if (lockControlResult != null && lockControlResult.Success)
				{
					// Fire additional report if the lock engine control failed after successfull update
					if (LockControl == TyraLockControlType.Unlock && lockControlResult.LockEngineControlSuccessfull)
					{
						UpdateSessionStatus(SharedResource.UpdatingLogsOKToOpen);
						CreateLockReport(new UnlockedLockReport());
					}
					else if (LockControl == TyraLockControlType.Lock && lockControlResult.LockEngineControlSuccessfull)
					{
						CreateLockReport(new LockedLockReport());
					}
					else if (!lockControlResult.LockEngineControlSuccessfull)
					{
						// The command succeeded but the engine did not: a failure report with the
						// lock or unlock error code is queued and the session continues instead of
						// throwing.
						CreateLockReport(new CommunicationFailedLockReport()
						{
							ErrorCode = LockControl == TyraLockControlType.Lock ? (int)DigitalKeyErrorCode.BluetoothLockControlLockFailed : (int)DigitalKeyErrorCode.BluetoothLockControlUnlockFailed,
							MinorErrorCode = DigitalKeyMinorErrorCode.NONE
						});
					}
				}
				else if (lockControlResult != null && !lockControlResult.Success)
				{
					// Respond with error
					if (LockControl == TyraLockControlType.Unlock)
					{
						throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothLockControlUnlockFailed);
					}
					else if (LockControl == TyraLockControlType.Lock)
					{
						throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothLockControlLockFailed);
					}
					else
					{
						throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothLockControlFailed);
					}
				}
			}
			// Any B3FOTA transfer started during engine control is stopped before the counters,
			// information and parameters are requested.
			var b3fotaActive=IsB3fotaActive();	
			
			if (b3fotaActive)
			{
				// Immediate stop of B3FOTA

				Logger.Debug(DEBUG_TAG, $"Stopping B3FOTA after engine ctrl");
				await B3fotaStop();
				Logger.Debug(DEBUG_TAG, $"Stopped B3FOTA after engine ctrl");

			}
            
            Logger.Debug(DEBUG_TAG, $"Reading logs and counters from lock!");
			var lockObject = await GetLockObject();
			// Counters, information and parameters are requested in this order, and each raw
			// result is parsed together with the lock object.
			var countersRaw = await Communicator.GetCounters();
			var lockCounters = new LockCounters(countersRaw, lockObject);
			var lockDataRaw = await Communicator.GetInformation();
			var lockInformation = new LockInformation(lockDataRaw, LockProperties, lockObject);
			var parameterDataRaw = await Communicator.GetParameters();
			var parameterData = new LockParametersConfiguration(parameterDataRaw, LockProperties, lockObject);

			// When no "tyra" parameter file exists, or ShouldUpdateParameters says no update is
			// needed, nothing is written to the lock.
			ParameterFile paramFile = await modelManager.GetParameterFile("tyra");
			if (paramFile != null && TyraBlobHelpers.ShouldUpdateParameters(parameterData.GetParameters(), paramFile))
			{
				// The new area is built from the parameters just read plus the file; the
				// parameters report below still encodes the values read before this write.
				byte[] updateFileData = TyraBlobHelpers.CreateParameterArea(parameterData.GetParameters(), paramFile);
				await Communicator.SetParameters(updateFileData);
			}

			Logger.Debug(DEBUG_TAG, $"Re-initiate B3FOTA sync post normal lock-ctrl process!");
			// A failed restart is only logged; the reports below are queued either way.
			var b3restart=await B3fotaStart();
			if(!b3restart)
			{

				Logger.Warn(DEBUG_TAG, $"B3FOTA re-initiation didn't start!");
			}

			//Log relevant response params

			Logger.Debug(DEBUG_TAG, $"Creating parameters report");
			CreateLockReport(new UploadParametersLockReport()
			{
				ParameterData = parameterData.ToBase64String()
			});

			Logger.Debug(DEBUG_TAG, $"Creating counters report");
			CreateLockReport(new UploadCountersLockReport()
			{
				CountersData = lockCounters.ToBase64String()
			});

			Logger.Debug(DEBUG_TAG, $"Creating lockData report");
			CreateLockReport(new UploadLockDataLockReport()
			{
				LockData = lockInformation.ToBase64String()
			});

			// Assign current lock properties to session
			ExtractedLockProperties(LockProperties);
			// Convert.ToInt32 turns the reported battery readings into the ints the event args
			// hold.
			extractedLockInformation.BatteryValueBefore = Convert.ToInt32(lockInformation.BatteryValueBefore);
			extractedLockInformation.BatteryValueAfter = Convert.ToInt32(lockInformation.BatteryValueAfter);
			// Left null when the lock does not report resistance support, so consumers can tell
			// "unsupported" from a zero reading.
			extractedLockInformation.BatteryResistorValueAfter = LockProperties.SupportsBatteryResistance ? lockInformation.BatteryResistorValueAfter : null;

			Logger.Info(DEBUG_TAG, $"Lock reporting battery value, Before: {lockInformation.BatteryValueBefore} After: {lockInformation.BatteryValueAfter}");
			Logger.Info(DEBUG_TAG, $"Lock reporting SupportBatteryResistor: {LockProperties.SupportsBatteryResistance}, Value: {(LockProperties.SupportsBatteryResistance ? lockInformation.BatteryResistorValueAfter : null)}");

			// Optional fields of the battery report become null whenever the lock or its readings
			// do not support them.
			if (LockControl == TyraLockControlType.Lock || LockControl == TyraLockControlType.Unlock)
			{
				// Report for battery status is only sent when command is lock or unlock
				CreateLockReport(new BatteryStatusLockReport()
				{
					ValueBefore = lockInformation.BatteryValueBefore,
					ValueAfter = lockInformation.BatteryValueAfter,
					TemperatureCelsius = lockInformation.SupportsTemperatureValue ? lockInformation.TemperatureValueCelsius : (int?)null,
					ResistorValueAfter = LockProperties.SupportsBatteryResistance ? lockInformation.BatteryResistorValueAfter : (int?)null,
					EnergyCost = LockProperties.SupportsMotorEffect ? lockInformation.MotorEffect : (int?)null

				});
			}

			var lockFirmwareVersion = LockProperties.LockVersion;
			var lockBootloaderVersion = LockProperties.BootloaderVersion;

			Logger.Info(DEBUG_TAG, "Extracted lock SW version; " + lockFirmwareVersion?.ToString());
			extractedLockInformation.FirmwareVersion = lockFirmwareVersion;

			//Report if lock supports B3FOTA or not
			if (lockObject != null && lockObject.B3FotaSupported != LockProperties.SupportsB3fota)
			{
				Logger.Info(DEBUG_TAG, $"Detected change in B3Fota support {lockObject.B3FotaSupported} -> {LockProperties.SupportsB3fota}");
				CreateLockReport(new B3FotaSupportedLockReport()
				{
					IsB3FotaSupported = LockProperties.SupportsB3fota
				});

				// Store/update B3FOTA support
				lockObject.B3FotaSupported = LockProperties.SupportsB3fota;
				await modelManager.StoreLock(lockObject);
			}

			//Report if lock supports BatteryResistor or not
			if (lockObject != null && lockObject.BatteryResistorSupported != LockProperties.SupportsBatteryResistance)
			{
				Logger.Info(DEBUG_TAG, $"Detected change in BatteryResistor support {lockObject.BatteryResistorSupported} -> {LockProperties.SupportsBatteryResistance}");
				CreateLockReport(new BatteryResistorSupportedLockReport()
				{
					IsResistorSupported = LockProperties.SupportsBatteryResistance
				});

				// Store/update Battery Resistor support
				lockObject.BatteryResistorSupported = LockProperties.SupportsBatteryResistance;
				await modelManager.StoreLock(lockObject);
			}

			//Report if lock supports MeasuringEnergyCost or not
			if (lockObject != null && lockObject.MeasuringEnergyCostSupported != LockProperties.SupportsMotorEffect)
			{
				Logger.Info(DEBUG_TAG, $"Detected change in MeasuringEnergyCost support {lockObject.MeasuringEnergyCostSupported} -> {LockProperties.SupportsMotorEffect}");
				CreateLockReport(new MeasuringEnergyCostSupportedLockReport()
				{
					IsMeasuringEnergyCostSupported = LockProperties.SupportsMotorEffect
				});

				// Store/update energy cost support
				lockObject.MeasuringEnergyCostSupported = LockProperties.SupportsMotorEffect;
				await modelManager.StoreLock(lockObject);
			}

			//Report if lock firmware version differs from the locks current firmware version in DK
			if (lockObject != null && !lockFirmwareVersion.Equals(lockObject.SoftwareVersion))
			{
				Logger.Info(DEBUG_TAG, $"Firmware version diff detected (lock object claim: {lockObject.SoftwareVersion}). Update lockObject and creating Report for Backend.");
				CreateLockReport(new SoftwareVersionLockReport()
				{
					SoftwareVersionMajor = lockFirmwareVersion.Major,
					SoftwareVersionMinor = lockFirmwareVersion.Minor,
					SoftwareVersionRevision = lockFirmwareVersion.Revision
				});

				lockObject.SoftwareVersion.Major = lockFirmwareVersion.Major;
				lockObject.SoftwareVersion.Minor = lockFirmwareVersion.Minor;
				lockObject.SoftwareVersion.Revision = lockFirmwareVersion.Revision;
				await modelManager.StoreLock(lockObject);
			}

			//Report if lock BootloaderVersion differs from the locks current BootloaderVersion in DK
			if (lockObject != null)
			{
				// The comparison against false means a null bootloader version yields null rather
				// than false, so no report is created for it.
				if (lockBootloaderVersion?.Equals(lockObject.BootloaderVersion) == false)
				{
					Logger.Info(DEBUG_TAG, $"Bootloader version diff detected (lock object claim: {lockObject.BootloaderVersion}). Update lockObject and creating Report for Backend.");
					CreateLockReport(new BootloaderVersionLockReport()
					{
						Major = lockBootloaderVersion.Major,
						Minor = lockBootloaderVersion.Minor,
						Revision = lockBootloaderVersion.Revision,
					});

					lockObject.BootloaderVersion.Major = lockBootloaderVersion.Major;
					lockObject.BootloaderVersion.Minor = lockBootloaderVersion.Minor;
					lockObject.BootloaderVersion.Revision = lockBootloaderVersion.Revision;
					await modelManager.StoreLock(lockObject);
				}
			}

			// Send temperature value report if Lock supports temperature logging
			if (lockInformation.SupportsTemperatureValue)
			{
				CreateLockReport(new TemperatureValueLockReport()
				{
					ValueCelsius = lockInformation.TemperatureValueCelsius
				});
			}

			//Mark possible Battery Depassivation if Lock doesnot support Battery Usage measurement and
			//BatteryValue is less than the lock's depassivation level (190 when the lock has none)
			var batteryDepassivationLevel = lockObject?.BatteryDepassivationLevel != 0 ? lockObject?.BatteryDepassivationLevel : 190;
			// All five conditions must hold; the branch only sets a flag in the event args for
			// subscribers and sends nothing to the lock itself.
			if (lockObject?.BatteryResistorSupported == false && 
				settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.EnableBatteryDepassivation) && 
				lockFirmwareVersion.Major == 13 &&
				lockInformation.BatteryValueAfter < batteryDepassivationLevel &&
				(LockControl == TyraLockControlType.Lock || LockControl == TyraLockControlType.Unlock))
			{
                Logger.Debug(DEBUG_TAG, $"Attempting Lock battery depassivation, BatteryValue: {lockInformation.BatteryValueAfter} LockControlType: {LockControl}");
				extractedLockInformation.IsLockPossiblyDepassivated = true;
			}
			else
            {
                Logger.Debug(DEBUG_TAG, $"No Lock battery depassivation since, Enabled: {settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.EnableBatteryDepassivation)} BatteryValue: {lockInformation.BatteryValueAfter} MajorVersion: {lockFirmwareVersion.Major}");
            }

			// Raised after every report above has been queued, so subscribers see the final
			// battery and version data for this session.
			OnLockInformationExtracted?.Invoke(this, extractedLockInformation);

			// If B3FOTA is still running, the session first runs ExecuteExtendedExecution and then
			// stops B3FOTA only if that call has not already ended it.
			if (IsB3fotaActive())
			{
				Logger.Debug(DEBUG_TAG, $"Authentication session over -- any wait?");
                await ExecuteExtendedExecution();
				Logger.Debug(DEBUG_TAG, $"Authentication session over!");

				if (IsB3fotaActive())
				{
					await B3fotaStop();
				}

			}
		}
	}


}
