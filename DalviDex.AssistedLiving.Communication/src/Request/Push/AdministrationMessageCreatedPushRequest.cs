/*
 * Handles an incoming push about a newly created administration message. It deserializes the
 * payload, logs the message and resource ids, checks the communication server connection, and if
 * that is enabled runs a backend refresh of administration messages through a request bound to the
 * same core. Exceptions raised during the status check or the refresh are caught, logged by type,
 * and followed by an empty IncomingPushResponse.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Communication.Notifications.MessageContent;
using DalviDex.AssistedLiving.Communication.Response;
using DalviDex.AssistedLiving.Communication.Server;
using DalviDex.AssistedLiving.Exceptions;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Notifications.Request;
using SharedCore.Notifications.Response;
using SharedCore.Server;

namespace DalviDex.AssistedLiving.Communication.Request.Push
{
	/// <summary>
	/// Handles a push notice that a new administration message exists. Every failure is logged and
	/// swallowed, so the push is always answered.
	/// </summary>
	public class AdministrationMessageCreatedPushRequest : AbstractIncommingPushRequest<IAssistedLivingCommunicationSupportedCore>
	{
		private readonly string DEBUG_TAG = "IncomingNotificationRequest";

		protected override async Task<IncomingPushResponse> ProcessRequest()
		{
			// Deserialization runs before the try block, so an exception thrown here is not
			// handled by the catches below.
			var message = JsonHelper.DeserializeObject<JsonAdministrationMessageCreated>(Message);

			Logger.Info(DEBUG_TAG, $"New AdministrationMessage Created Id: {message.MessageId} ForResource: {message.ResourceId}");

			try
			{
				// Only the Enabled state lets the refresh run; any other state leads to the throw
				// below.
				ServerConnectionState state = await Core.ConnectionStatus.GetConnectionStatus<CommunicationServerConnector>(true);

				if (state != ServerConnectionState.Enabled)
				{
					// This code is used only to say the server is unreachable, and the catch below
					// logs it at Info rather than Error.
					throw new SharedCoreException(SharedCoreErrorCode.NOT_INITIALIZED_COMPONENT);
				}

				// The minimum gap since the last refresh is set to the smallest possible TimeSpan,
				// and the refresh goes to the backend without requesting a full refresh.
				RefreshAdministrationMessagesRequest request = new RefreshAdministrationMessagesRequest
				{
					Token = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.CoreToken),
					MinTimeSinceLastRefreshRequest = TimeSpan.MinValue,
					RefreshFromBackend = true,
					RefreshAll = false
				};

				// Binds the request to the core that received the push, which must be done before
				// Process is awaited.
				request.SetExecutingCore(Core);

				await request.Process();
			}
			catch (SharedCoreException exception)
			{
				if (exception.GetEnumErrorCode() == SharedCoreErrorCode.NOT_INITIALIZED_COMPONENT)
				{
					Logger.Info(DEBUG_TAG, $"Unable to update AdministrationMessages from notification due to: {exception.Message}");
				}
				else
				{
					Logger.Error(DEBUG_TAG, $"SharedCoreException when updating AdministrationMessages from notification. Exception: {exception}", exception);
				}
			}
			catch (AssistedLivingException exception)
			{
				Logger.Error(DEBUG_TAG, $"TellaRenException when updating AdministrationMessages from notification. Exception: {exception}", exception);
			}
			catch (Exception exception)
			{
				// Catches every remaining exception type, so nothing thrown inside the try block
				// escapes ProcessRequest.
				Logger.Error(DEBUG_TAG, $"Unhandled Exception when updating AdministrationMessages from notification. Exception: {exception}", exception);
			}

			return new IncomingPushResponse();
		}
	}
}
