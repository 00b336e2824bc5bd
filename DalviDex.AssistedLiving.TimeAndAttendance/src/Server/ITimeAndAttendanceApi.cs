/*
 * Lists the server calls of the time and attendance module: reads of planned workshifts, client
 * activities, tags and reference lists, writes that start, end, edit, sign or delete workshifts
 * and activities, and arrival and leaving reports for NFC and Bluetooth tags. Write calls take
 * their body as an already serialised JSON string, so the caller chooses the JSON shape, as
 * ServerConnection does with JsonConvert.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server;
using SharedCore.Server.Interfaces;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    /// <summary>
    /// Every call returns the raw HttpResponseMessage, so callers must check the status and read
    /// the body themselves.
    /// </summary>
    public interface ITimeAndAttendanceApi : ICommonAssistedLivingApi, IServerApi
    {
        Task<HttpResponseMessage> GetNFCTags(List<string> organizationsIds);
        Task<HttpResponseMessage> GetPlannedWorkshifts(string resourceId, List<string> organizationIds);
        Task<HttpResponseMessage> GetPlannedWorkshift(string workshiftId);
        Task<HttpResponseMessage> GetPlannedClientActivitiesForClient(string clientId, List<string> organizationIds);
        Task<HttpResponseMessage> GetSpecifiedTimeCategories();
        Task<HttpResponseMessage> GetServices();
        Task<HttpResponseMessage> GetServiceCategories();
        Task<HttpResponseMessage> GetResourceTasks();
        Task<HttpResponseMessage> GetResourceTaskCategories();
        Task<HttpResponseMessage> GetNoteTypes();

        /// <summary>
        /// Workshift calls name the shift by id and take the JSON body in request; the delete also
        /// sends a body.
        /// </summary>
        Task<HttpResponseMessage> PutStartWorkshift(string workshiftId, string request);
        Task<HttpResponseMessage> PutEndWorkshift(string workshiftId, string request);
        Task<HttpResponseMessage> PutSignWorkshift(string workshiftId, string request);
        Task<HttpResponseMessage> DeleteWorkshift(string workshiftId, string request);

        /// <summary>
        /// Activity calls need both the workshift id and the activity id; unlike the workshift
        /// delete, both activity deletes take no body.
        /// </summary>
        Task<HttpResponseMessage> PutStartClientActivity(string workshiftId, string clientActivityId, string request);
        Task<HttpResponseMessage> PutEndClientActivity(string workshiftId, string clientActivityId, string request);
        Task<HttpResponseMessage> PutEditClientActivity(string workshiftId, string clientActivityId, string request);
        Task<HttpResponseMessage> DeleteClientActivity(string workshiftId, string clientActivityId);

        Task<HttpResponseMessage> PutStartResourceActivity(string workshiftId, string resourceActivityId, string request);
        Task<HttpResponseMessage> PutEndResourceActivity(string workshiftId, string resourceActivityId, string request);
        Task<HttpResponseMessage> PutEditResourceActivity(string workshiftId, string resourceActivityId, string request);
        Task<HttpResponseMessage> DeleteResourceActivity(string workshiftId, string resourceActivityId);

        Task<HttpResponseMessage> GetClientsOngoingOrderedServices(string clientId, List<string> organizationIds);

        /// <summary>
        /// Tag reports name the tag by its own id, not by client or workshift, and take the report
        /// body as JSON text in jsonReq.
        /// </summary>
        Task<HttpResponseMessage> ReportNFCArrived(string nfcId, string jsonReq);
        Task<HttpResponseMessage> ReportNFCWent(string nfcId, string jsonReq);
        Task<HttpResponseMessage> ReportBluetoothTagArrived(string bluetoothTagId, string jsonReq);
        Task<HttpResponseMessage> ReportBluetoothTagWent(string bluetoothTagId, string jsonReq);
    }
}
