/*
 * Fetches the time-category, service-category, service and resource-task lists from the server,
 * and sends workshift signing. Each fetch calls its ServerApi method and reads and deserializes
 * the JSON body only when VerifyHTTPStatusCode accepts the status; otherwise the method returns
 * null, which callers must handle. SignWorkshift serializes a signing request, sends it with PUT
 * under the workshift's ObjectId, and turns the response status into a workshift state through
 * UpdateWithServerEnd.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
	public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
	{
		public async Task<JSONSpecifiedTimeCategoriesResponse> GetSpecifiedTimeCategories()
		{
			JSONSpecifiedTimeCategoriesResponse content = null;

			var response = await ServerApi.GetSpecifiedTimeCategories();

			if (VerifyHTTPStatusCode(response.StatusCode))
			{
				var strContent = await response.Content.ReadAsStringAsync();
				content = JsonConvert.DeserializeObject<JSONSpecifiedTimeCategoriesResponse>(strContent);
			}
			return content;
		}

		public async Task<WorkshiftState> SignWorkshift(PerformedWorkshift workshift, ModelManager modelManager)
		{
			// The signer is taken to be the workshift's own resource.
			JSONSignWorkshiftRequest r = new JSONSignWorkshiftRequest()
			{
				SignedById = workshift.ResourceId
			};


			// A workshift with no end time is still signed, using DateTime.MinValue in UTC as the
			// signing time.
			if (workshift.EndTime != null)
			{
				r.SignedAt = DateTimeHandler.GetISO8601UTCString(workshift.EndTime.Value);
			}
			else
			{
                r.SignedAt = DateTimeHandler.GetISO8601UTCString(DateTime.MinValue.ToUniversalTime());
			}

			string rString = JsonConvert.SerializeObject(r);

			var response = await ServerApi.PutSignWorkshift(workshift.ObjectId, rString);
			// BadRequest is checked before VerifyHTTPStatusCode so that the server's validation
			// messages can be collected and stored on the workshift.
			if (response.StatusCode == HttpStatusCode.BadRequest)
			{
				var strContent = await response.Content.ReadAsStringAsync();
				JSONValidationFailuresResponse content = JsonHelper.DeserializeObject<JSONValidationFailuresResponse>(strContent);
				string validationMessage = string.Empty;
				// Messages are joined one per line, and a message is skipped if its text already
				// occurs anywhere in the joined string. For example, failures "Too long", "Too
				// long" and "Overlap" give "Too long" and "Overlap" on two lines. A message that
				// is a substring of an earlier one is dropped too.
				foreach (var failure in content.ValidationFailures)
				{
                    if (!validationMessage.Contains(failure.Message))
                    {
                        validationMessage += $"{failure.Message}{Environment.NewLine}";
                    }
				}
                Logger.Debug(DEBUG_TAG, $"Server denied workshift signing due to: {validationMessage}");
				await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.ValidationFailure, validationMessage);
			}
			else if (response.StatusCode == HttpStatusCode.Conflict || response.StatusCode == HttpStatusCode.NotFound)
			{
                Logger.Warn(DEBUG_TAG, "Workshift signing is conflicting with server, signing unsuccessfull");
				await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.Conflict, string.Empty);
			}
			else if (VerifyHTTPStatusCode(response.StatusCode))
			{
                Logger.Debug(DEBUG_TAG, "Workshift was signed successfull");
				await workshift.UpdateWithServerEnd(modelManager, WorkshiftState.ApprovedReported, string.Empty);
			}
			else
			{
				// Any other status leaves the workshift untouched here, so the state returned
				// below is the one it had before the call.
				Logger.Warn(DEBUG_TAG, "Workshift was signed unsuccessfull");
			}
			return workshift.State;
		}

		/// <summary>
		/// Follows the same fetch pattern as GetSpecifiedTimeCategories, returning null when the
		/// status check fails.
		/// </summary>
		internal async Task<JSONServiceCategoriesResponse> GetServiceCategories()
		{
			JSONServiceCategoriesResponse content = null;

			var response = await ServerApi.GetServiceCategories();

			if (VerifyHTTPStatusCode(response.StatusCode))
			{
				var strContent = await response.Content.ReadAsStringAsync();
				content = JsonConvert.DeserializeObject<JSONServiceCategoriesResponse>(strContent);
			}
			return content;
		}

		/// <summary>
		/// Same pattern: a null result means the status check failed and the body was not read.
		/// </summary>
		internal async Task<JSONServicesResponse> GetServices()
		{
			JSONServicesResponse content = null;

			var response = await ServerApi.GetServices();

			if (VerifyHTTPStatusCode(response.StatusCode))
			{
				var strContent = await response.Content.ReadAsStringAsync();
				content = JsonConvert.DeserializeObject<JSONServicesResponse>(strContent);
			}
			return content;
		}

		/// <summary>
		/// Same pattern, returning null when the status check fails.
		/// </summary>
		internal async Task<JsonResourceTaskCategoryResponse> GetResourceTaskCategories()
		{
			JsonResourceTaskCategoryResponse content = null;

			var response = await ServerApi.GetResourceTaskCategories();

			if (VerifyHTTPStatusCode(response.StatusCode))
			{
				var strContent = await response.Content.ReadAsStringAsync();
				content = JsonConvert.DeserializeObject<JsonResourceTaskCategoryResponse>(strContent);
			}
			return content;
		}

		/// <summary>
		/// Same pattern, returning null when the status check fails.
		/// </summary>
		internal async Task<JsonResourceTaskResponse> GetResourceTasks()
		{
			JsonResourceTaskResponse content = null;

			var response = await ServerApi.GetResourceTasks();

			if (VerifyHTTPStatusCode(response.StatusCode))
			{
				var strContent = await response.Content.ReadAsStringAsync();
				content = JsonConvert.DeserializeObject<JsonResourceTaskResponse>(strContent);
			}
			return content;
		}
	}
}
