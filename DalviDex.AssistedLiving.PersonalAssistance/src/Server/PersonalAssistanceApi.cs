/*
 * Wraps the assistance-timesheet endpoints of a REST service as thin request builders. Each method
 * composes a URL from the inherited baseUrl, picks the HTTP verb, and passes the body, query
 * string and GetHeaders() to restClient.DoRequest. It returns that task unawaited, so callers
 * check status and content themselves. The class keeps no state of its own, and the ID-based calls
 * first normalise the timesheet ID through Guid.Parse.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.PersonalAssistance.Server {
    public class PersonalAssistanceApi : AbstractAssistedLivingApi, IPersonalAssistanceApi {
        public PersonalAssistanceApi() { }

        protected override string DEBUG_TAG { get { return "PersonalAssistanceApi"; } }

        public Task<HttpResponseMessage> GetTimesheetTodo(string resourceId) {
            // The query string keeps its leading '?' and travels as a separate argument from the
            // path. Values go in as given, so a null resourceId yields "?resourceId=".
            string param = string.Format("?resourceId={0}", resourceId);

            return restClient.DoRequest(string.Format("{0}/AssistanceTimesheets/Todo", baseUrl), HttpMethod.Get, string.Empty, param, GetHeaders());
        }        

        public Task<HttpResponseMessage> GetTimesheetDone(string resourceId) {
            string param = string.Format("?resourceId={0}", resourceId);

            return restClient.DoRequest(string.Format("{0}/AssistanceTimesheets/Done", baseUrl), HttpMethod.Get, string.Empty, param, GetHeaders());
        }        

        public Task<HttpResponseMessage> GetAssistanceTimesheetsItems(string resourceId, string clientId, int year, int month) {
            // The integers are formatted without padding, so month 3 becomes "month=3" rather than
            // "03".
            string param = string.Format("?resourceId={0}&clientId={1}&year={2}&month={3}", resourceId, clientId, year, month);

            return restClient.DoRequest(string.Format("{0}/AssistanceTimesheets/Items", baseUrl), HttpMethod.Get, string.Empty, param, GetHeaders());
        }
                
        public Task<HttpResponseMessage> GetAssistanceTimesheet(string internalId) {
            // Guid.Parse throws before any request is sent, FormatException for a malformed ID and
            // ArgumentNullException for null. ToString() then rewrites a braced or uppercase ID
            // into lowercase hyphenated form, so every ID-based path carries the same ID format.
            Guid timesheetId = Guid.Parse(internalId);
            string relativeUrl = string.Format("/AssistanceTimesheets/{0}", timesheetId.ToString());

            return restClient.DoRequest(baseUrl + relativeUrl, HttpMethod.Get, string.Empty, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> EditAssistanceTimesheet(string internalId, string jsonRequest) {
            Guid timesheetId = Guid.Parse(internalId);
            string relativeUrl = string.Format("/AssistanceTimesheets/{0}/Edit", timesheetId.ToString());

            // An update is a PUT with jsonRequest as the body and no query; the JSON is forwarded
            // unchanged.
            return restClient.DoRequest(baseUrl + relativeUrl, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> CreateAssistanceTimesheet(string internalId, string jsonRequest) {
            Guid timesheetId = Guid.Parse(internalId);
            string relativeUrl = string.Format("/AssistanceTimesheets/{0}/Create", timesheetId.ToString());

            // The caller supplies the ID in the Create path, so it must already be a valid GUID
            // before the record exists.
            return restClient.DoRequest(baseUrl + relativeUrl, HttpMethod.Post, jsonRequest, string.Empty, GetHeaders());
        }
        
        public Task<HttpResponseMessage> DeleteAssistanceTimesheet(string internalId) {
            Guid timesheetId = Guid.Parse(internalId);
            string relativeUrl = string.Format("/AssistanceTimesheets/{0}", timesheetId.ToString());

            // This uses the same path as GetAssistanceTimesheet; only the DELETE verb differs.
            return restClient.DoRequest(baseUrl + relativeUrl, HttpMethod.Delete, string.Empty, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> SignAssistanceTimesheetBasic(string internalId, string jsonRequest) {
            Guid timesheetId = Guid.Parse(internalId);
            string relativeUrl = string.Format("/AssistanceTimesheets/{0}/Sign/Basic", timesheetId.ToString());

            // The signing calls all use PUT with a JSON body against sub-paths of the same
            // timesheet.
            return restClient.DoRequest(baseUrl + relativeUrl, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> SignAssistanceTimesheetMobiltBankId(string internalId, string jsonRequest) {
            Guid timesheetId = Guid.Parse(internalId);
            string relativeUrl = string.Format("/AssistanceTimesheets/{0}/Sign/MobiltBankID/BeginSession", timesheetId.ToString());

            return restClient.DoRequest(baseUrl + relativeUrl, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders());
        }

        public Task<HttpResponseMessage> SignAssistanceTimesheetStatus(string internalId, string jsonRequest) {
            Guid timesheetId = Guid.Parse(internalId);
            string relativeUrl = string.Format("/AssistanceTimesheets/{0}/Sign/MobiltBankID/Status", timesheetId.ToString());

            // This differs from SignAssistanceTimesheetMobiltBankId only in the final path
            // segment, Status instead of BeginSession.
            return restClient.DoRequest(baseUrl + relativeUrl, HttpMethod.Put, jsonRequest, string.Empty, GetHeaders());
        }
    }
}
