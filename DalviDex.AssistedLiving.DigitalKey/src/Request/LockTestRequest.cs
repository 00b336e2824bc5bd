/*
 * Repeatedly unlocks and then locks one lock until the request is cancelled, pausing after each
 * attempt. During each pause it publishes a status text. The text holds the attempt count, the
 * last success and failure times, and a tally of errors. ProcessRequest resets the shared
 * counters, ControlLock updates them, and Fallback reads them to build the status. Cancel stops
 * the cycle and cuts a pending pause short. The request refuses to start when Bluetooth is
 * disabled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Time;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class LockTestRequest : AbstractLoggedInRequest<LockTestResponse, IDigitalKeySupportedCore>
	{
		private const string DEBUG_TAG = "LockTestRequest";

		public string LockId { get; set; } = string.Empty;
		/// <summary>
		/// Holds a source only while a Fallback delay is running, so that Cancel can end the wait
		/// early; otherwise it is null.
		/// </summary>
		protected CancellationTokenSource? FallbackCancellationToken;
		protected ControlClientLockRequest? CurrentControlRequest;

		public List<string> ClientId { get; set; }= new List<string>();

		/// <summary>
		/// Counts every control attempt, whether it succeeded or failed.
		/// </summary>
		protected int NbrOfControls;

		/// <summary>
		/// DateTime.MinValue means no such control has happened yet, and Fallback then leaves that
		/// line out of the status.
		/// </summary>
		protected DateTime LastSuccessfulControl;
		protected DateTime LastFailedControl;

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
			if (!this.Core.NativeImplementations.IsBluetoothEnabled())
			{
				throw new SharedCore.Exceptions.SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.FunctionalityDisabled);
			}
        }

        protected int UnlockFallbackSeconds = 10;
		protected int LockFallbackSeconds = 10;
		/// <summary>
		/// Maps an error key (an exception message or an error code name) to the number of times it
		/// has occurred.
		/// </summary>
		protected Dictionary<string, int> ExceptionTracker = new Dictionary<string, int>();
		protected override async Task<LockTestResponse> ProcessRequest()
		{
			Logger.Debug(DEBUG_TAG, $"Time to start testing for lock {this.LockId}");

			var lockObject = await this.Core.DigitalKeyManager.Model.GetLockByObjectId(this.LockId);
			if (lockObject == null)
			{
				throw new DigitalKeyException(DigitalKeyErrorCode.MissingLock, $"No such lock object ({this.LockId}) found");
			}

			// The counters are reset at the start, so rerunning the same instance begins from a
			// clean tally.
			this.NbrOfControls = 0;
			this.LastSuccessfulControl = DateTime.MinValue;
			this.LastFailedControl = DateTime.MinValue;
			this.ExceptionTracker = new Dictionary<string, int>();
			// Each round runs unlock, an UnlockFallbackSeconds pause, lock, then a
			// LockFallbackSeconds pause. Cancellation is checked before every step, so a cancel
			// stops at the next step instead of finishing the round. The loop ends only through
			// cancellation.
			while (!this.HasBeenCancelled)
			{
				if (!this.HasBeenCancelled)
				{
					await this.ControlLock(LockControlRequestType.Unlock);
				}

				if (!this.HasBeenCancelled)
				{
					await this.Fallback(this.UnlockFallbackSeconds);
				}

				if (!this.HasBeenCancelled)
				{
					await this.ControlLock(LockControlRequestType.Lock);
				}

				if (!this.HasBeenCancelled)
				{
					await this.Fallback(this.LockFallbackSeconds);
				}
			}

			return new LockTestResponse();
		}

		private async Task ControlLock(LockControlRequestType type)
		{
			Logger.Info(DEBUG_TAG, $"Attempt to control lock (type: {type})");
			var controlRequest = new ControlClientLockRequest
			{
				ClientIds = this.ClientId,
				LockId = this.LockId,
				Token = this.Token,
				Type = type
			};
			controlRequest.SetExecutingCore(this.Core);
			// Failures are caught and tallied rather than rethrown, so one failed control does not
			// end the test.
			try
			{
				await controlRequest.Process();
				this.LastSuccessfulControl = TimeManager.GetTimeLocal();
			}
			catch (Exception ex)
			{
				Logger.Warn(DEBUG_TAG, $"Opps -- failed trying control ({ex.Message})", ex);
				string error = ex.Message;
				if (ex is AssistedLivingException aex)
				{
					// An AssistedLivingException is keyed by its enum error code, so the same code
					// is grouped together even when the messages differ.
					error = aex.GetEnumErrorCode().ToString() ?? string.Empty;
				}

				// TryGetValue leaves count at 0 for a new key. The first failure therefore stores
				// 1, and a second failure with the same key stores 2.
				this.ExceptionTracker.TryGetValue(error, out var count);
				this.ExceptionTracker[error] = count + 1;

				this.LastFailedControl = TimeManager.GetTimeLocal();
			}
			this.NbrOfControls++;
		}

		private async Task Fallback(int seconds)
		{
			Logger.Info(DEBUG_TAG, $"Fallback for {seconds}s");
			string message = $"Fallback for {seconds}s{Environment.NewLine}";
			message += $"NbrOfControls: {this.NbrOfControls}{Environment.NewLine}";
			if (this.LastSuccessfulControl != DateTime.MinValue)
			{
				message += $"Last success: {this.LastSuccessfulControl}{Environment.NewLine}";
			}

			if (this.LastFailedControl != DateTime.MinValue)
			{
				message += $"Last failure: {this.LastFailedControl}{Environment.NewLine}";
			}

			if (this.ExceptionTracker.Count > 0)
			{
				message += $"---{Environment.NewLine}";
				foreach (var key in this.ExceptionTracker.Keys)
				{
					message += $"{key}: {this.ExceptionTracker[key]}{Environment.NewLine}";
				}
			}

			this.UpdateStatus(message, true);
			// A fresh source is created for each pause, because a cancelled source cannot be
			// reused.
			this.FallbackCancellationToken = new CancellationTokenSource();
			try
			{
				// Cancelling the token makes Task.Delay throw. The catch below absorbs that, so a
				// cancelled pause returns normally.
				await Task.Delay(TimeSpan.FromSeconds(seconds), this.FallbackCancellationToken.Token);
				Logger.Info(DEBUG_TAG, $"Fallback done!");
			}
			catch (Exception ex)
			{
				Logger.Warn(DEBUG_TAG, $"Failed during fallback", ex);
			}

			this.FallbackCancellationToken = null;
		}

		public override bool Cancel()
		{
			Logger.Debug(DEBUG_TAG, "Cancel!!!");
			// The running control request and the pending pause are cancelled only when the base
			// cancel succeeds, and the base result is returned.
			if (base.Cancel())
			{
				this.CurrentControlRequest?.Cancel();
				this.FallbackCancellationToken?.Cancel();
				return true;
			}

			return false;
		}
	}
}
