/*
 * Lists timesheets by resource id and reads, changes, deletes or signs one by its internal id.
 */
using System.Net.Http;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server
{
    /// <summary>
    /// The care backend's AssistanceTimesheets calls. Each returns the raw answer; the caller
    /// checks the status and reads the body.
    /// </summary>
    public interface IPersonalAssistanceApi : ICommonAssistedLivingApi
    {
        Task<HttpResponseMessage> GetTimesheetTodo(string resourceId);
        Task<HttpResponseMessage> GetTimesheetDone(string resourceId);
        /// <summary>
        /// Fetches the items for one resource, client, year and month.
        /// </summary>
        Task<HttpResponseMessage> GetAssistanceTimesheetsItems(string resourceId, string clientId, int year, int month);
        Task<HttpResponseMessage> GetAssistanceTimesheet(string internalId);
        Task<HttpResponseMessage> EditAssistanceTimesheet(string internalId, string jsonRequest);
        /// <summary>
        /// Create and edit both take the internal id plus the request body as JSON text.
        /// </summary>
        Task<HttpResponseMessage> CreateAssistanceTimesheet(string internalId, string jsonRequest);
        Task<HttpResponseMessage> DeleteAssistanceTimesheet(string internalId);
        /// <summary>
        /// Basic signing and starting a Mobile BankID session are separate calls; the status call
        /// reports that session's state, which TimesheetSignStatus models.
        /// </summary>
        Task<HttpResponseMessage> SignAssistanceTimesheetBasic(string internalId, string jsonRequest);
        Task<HttpResponseMessage> SignAssistanceTimesheetMobiltBankId(string internalId, string jsonRequest);
        Task<HttpResponseMessage> SignAssistanceTimesheetStatus(string internalId, string jsonRequest);
    }
}
