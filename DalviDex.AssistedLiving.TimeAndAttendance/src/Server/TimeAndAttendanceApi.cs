using DalviDex.AssistedLiving.Server;
using SharedCore.Server;
using SharedCore.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using System.Net.Http;
using SharedCore.Logging;
using DalviDex.AssistedLiving.Server.Request;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.DigitalKey;
using System.Text;
using DalviDex.AssistedLiving.DigitalKey.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
	/// <summary>
	/// Builds the raw HTTP requests for the time-and-attendance backend. Every call returns the
	/// unread HttpResponseMessage, so parsing and status checks belong to the caller.
	/// </summary>
	public class TimeAndAttendanceApi : AbstractAssistedLivingApi, ITimeAndAttendanceApi
	{
		protected override string DEBUG_TAG { get { return "TimeAndAttendanceApi"; } }
		
		/// <summary>
		/// Get all NFC Tags for organizations.
		/// </summary>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetNFCTags(List<string> organizationsIds)
		{
			// Every request in this class passes the same trailing arguments (true, 60, false), so
			// a change to timeout or flags has to be repeated in each method.
			return restClient.DoRequest(baseUrl + "/NFCTags", HttpMethod.Get, string.Empty,
				GetOrganizationParameters(organizationsIds), GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get the resources planned workshifts filtered per-organization.
		/// </summary>
		/// <param name="resourceId"></param>
		/// <param name="organizationIds"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetPlannedWorkshifts(string resourceId, List<string> organizationIds)
		{
			// Organization filters are added as repeated organizationId parameters, for example
			// resourceId=r1 with orgs a and b gives
			// "?resourceId=r1&organizationId=a&organizationId=b". Values are inserted as they are,
			// without URL encoding.
			var requestPars = new System.Text.StringBuilder($"?resourceId={resourceId}");

			// An empty organization list still sends the resourceId parameter, only with no
			// organization filter.
			foreach(var orgId in organizationIds)
			{
				requestPars.Append($"&organizationId={orgId}");
			}

			return restClient.DoRequest($"{baseUrl}/PlannedWorkshifts", HttpMethod.Get, string.Empty,
				requestPars.ToString(), GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get a planned workshift from the workshift id.
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetPlannedWorkshift(string workshiftId)
		{
			// The path segment here is "PlannedWorkShifts" with a capital S, unlike the list
			// endpoint above.
			return restClient.DoRequest($"{baseUrl}/PlannedWorkShifts/{workshiftId}", HttpMethod.Get, string.Empty, 
				string.Empty, GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get the plannedclientactivities of the specified client, filtered per-organization.
		/// </summary>
		/// <param name="clientId"></param>
		/// <param name="organizationIds"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetPlannedClientActivitiesForClient(string clientId, List<string> organizationIds)
		{
			return restClient.DoRequest($"{baseUrl}/Clients/{clientId}/PlannedActivities", HttpMethod.Get, string.Empty,
				GetOrganizationParameters(organizationIds), GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get all specified timecategories.
		/// </summary>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetSpecifiedTimeCategories()
		{
			return restClient.DoRequest($"{baseUrl}/SpecifiedTimeCategories", HttpMethod.Get, 
				string.Empty, string.Empty, GetHeaders(), true, 60, false);

		}

		/// <summary>
		/// Get all services.
		/// </summary>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetServices()
		{
			return restClient.DoRequest($"{baseUrl}/Services", HttpMethod.Get, string.Empty, 
				string.Empty, GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get all service categories.
		/// </summary>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetServiceCategories()
		{
			return restClient.DoRequest($"{baseUrl}/ServiceCategories", HttpMethod.Get,
				string.Empty, string.Empty, GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get all resource tasks.
		/// </summary>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetResourceTasks()
		{
			return restClient.DoRequest($"{baseUrl}/Tasks", HttpMethod.Get, string.Empty, 
				string.Empty, GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get all resource task categories.
		/// </summary>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetResourceTaskCategories()
		{
			return restClient.DoRequest($"{baseUrl}/TaskCategories", HttpMethod.Get, string.Empty, 
				string.Empty, GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Get all notetypes.
		/// </summary>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetNoteTypes()
		{
			return restClient.DoRequest($"{baseUrl}/NoteTypes", HttpMethod.Get, string.Empty, 
				string.Empty, GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Put start workshift
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutStartWorkshift(string workshiftId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			// Guid.Parse throws FormatException on a malformed id and ArgumentNullException on
			// null, so a bad id fails here before any request is sent. The id is then written in
			// the standard hyphenated lowercase form.
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/Start";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Put end workshift
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutEndWorkshift(string workshiftId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/End";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Put sign workshift.
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutSignWorkshift(string workshiftId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/Sign";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Delete workshift.
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> DeleteWorkshift(string workshiftId, string request)
		{
			// Unlike start, end and sign, the delete path uses the id as given without Guid
			// parsing, and the request string is sent as the body of the DELETE.
			var subUrl = $"/WorkShifts/{workshiftId}";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Delete, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Start a client activity
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="clientActivityId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutStartClientActivity(string workshiftId, string clientActivityId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			// Both ids are parsed, so either one being malformed throws before the request.
			var parsedClientActivityId = Guid.Parse(clientActivityId);
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/ClientActivities/{parsedClientActivityId.ToString()}/Start";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// End a client activity
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="clientActivityId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutEndClientActivity(string workshiftId, string clientActivityId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			var parsedClientActivityId = Guid.Parse(clientActivityId);
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/ClientActivities/{parsedClientActivityId.ToString()}/End";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Edit a client activity
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="clientActivityId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutEditClientActivity(string workshiftId, string clientActivityId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			var parsedClientActivityId = Guid.Parse(clientActivityId);
			// The activity id is interpolated straight from the Guid, which gives the same text as
			// the explicit ToString used elsewhere.
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/ClientActivities/{parsedClientActivityId}/Edit";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Delete a client activity
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="clientActivityId"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> DeleteClientActivity(string workshiftId, string clientActivityId)
		{
			// Ids are not parsed here, and the DELETE is sent with an empty body.
			var subUrl = $"/WorkShifts/{workshiftId}/ClientActivities/{clientActivityId}";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Delete, string.Empty, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Start a resource activity
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="resourceActivityId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutStartResourceActivity(string workshiftId, string resourceActivityId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			var parsedResourceActivityId = Guid.Parse(resourceActivityId);
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/ResourceActivities/{parsedResourceActivityId.ToString()}/Start";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// End a resource activity
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="resourceActivityId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutEndResourceActivity(string workshiftId, string resourceActivityId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			var parsedResourceActivityId = Guid.Parse(resourceActivityId);
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/ResourceActivities/{parsedResourceActivityId.ToString()}/End";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Edit a resource activity
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="resourceActivityId"></param>
		/// <param name="request"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> PutEditResourceActivity(string workshiftId, string resourceActivityId, string request)
		{
			// Can be removed is not very future proff
			var parsedWorkShiftId = Guid.Parse(workshiftId);
			var parsedResourceActivityId = Guid.Parse(resourceActivityId);
			var subUrl = $"/WorkShifts/{parsedWorkShiftId.ToString()}/ResourceActivities/{parsedResourceActivityId}/Edit";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Put, request, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Delete a resource activity.
		/// </summary>
		/// <param name="workshiftId"></param>
		/// <param name="resourceActivityId"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> DeleteResourceActivity(string workshiftId, string resourceActivityId)
		{
			var subUrl = $"/WorkShifts/{workshiftId}/ResourceActivities/{resourceActivityId}";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Delete, string.Empty, string.Empty,
				GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Gets the ongoing ordered services of a client
		/// </summary>
		/// <param name="clientId"></param>
		/// <param name="organizationIds"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> GetClientsOngoingOrderedServices(string clientId, List<string> organizationIds)
		{
			// Ordered services are read from the client's Associations path, filtered by
			// organization in the same way as the other client queries.
			var subUrl = $"/Clients/{clientId}/Associations/Services";
			return restClient.DoRequest(baseUrl + subUrl, HttpMethod.Get, string.Empty,
				GetOrganizationParameters(organizationIds), GetHeaders(), true, 60, false);
		}

		/// <summary>
		/// Reports in a nfc that the resource has arrived
		/// </summary>
		/// <param name="nfcId"></param>
		/// <param name="jsonReq"></param>
		/// <returns></returns>
		public Task<HttpResponseMessage> ReportNFCArrived(string nfcId, string jsonReq)
		{
			// The NFC arrival and departure reports are sent as POST with the JSON string as the
			// body.
			var url = $"{baseUrl}/NFCTags/{nfcId}/ReportArrived";
			return restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty,
				GetHeaders(), true, 60, false);
		}

		public Task<HttpResponseMessage> ReportNFCWent(string nfcId, string jsonReq)
		{
			var url = $"{baseUrl}/NFCTags/{nfcId}/ReportWent";
			return restClient.DoRequest(url, HttpMethod.Post, jsonReq, string.Empty,
				GetHeaders(), true, 60, false);
		}

		public Task<HttpResponseMessage> ReportBluetoothTagArrived(string bluetoothTagId, string jsonReq)
		{
			// The Bluetooth tag reports use PUT, unlike the NFC reports, so the two cannot share
			// one method without changing the verb.
			var url = $"{baseUrl}/BluetoothTags/{bluetoothTagId}/ReportArrived";
			return restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty,
				GetHeaders(), true, 60, false);
		}

		public Task<HttpResponseMessage> ReportBluetoothTagWent(string bluetoothTagId, string jsonReq)
		{
			var url = $"{baseUrl}/BluetoothTags/{bluetoothTagId}/ReportWent";
			return restClient.DoRequest(url, HttpMethod.Put, jsonReq, string.Empty,
				GetHeaders(), true, 60, false);
		}
	}
}
