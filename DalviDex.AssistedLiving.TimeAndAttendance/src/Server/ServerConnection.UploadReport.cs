/*
 * Sends a report file from disk to the server's report endpoint as a CSV body, using the
 * connector's shared HttpClient and server settings, and turns the reply's status code into a
 * boolean.
 */
using Newtonsoft.Json;
using SharedCore;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Settings.Model;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Server.Objects;
using DalviDex.AssistedLiving.Server.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Request;
using DalviDex.AssistedLiving.TimeAndAttendance.Server.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Server
{
    public partial class ServerConnection : AbstractAssistedLivingServerConnector<ITimeAndAttendanceApi>
    {
        /// <summary>
        /// File and network errors are not caught here, so they reach the caller; only a completed
        /// response yields true or false.
        /// </summary>
        public async Task<bool> UploadReport(DalviDex.AssistedLiving.Model.Reports.Report report)
        {
            // A missing or unreadable file at report.Path throws here, before any request is
            // built.
            Stream stream = System.IO.File.OpenRead(report.Path);

            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ServerHelper.GetFullServerURL(ServerSettings, "/api/report"));
            request.Content = new StreamContent(stream);
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("text/csv");
            // The file name travels in a custom header rather than the body, with ".csv" appended,
            // so a FileName of "weekly" is sent as "weekly.csv".
            request.Content.Headers.Add("X-Filename", report.FileName + ".csv");
            HttpResponseMessage response = await HttpClient.SendAsync(request);

            // Only the status code is checked; the response body is ignored.
            return VerifyHTTPStatusCode(response.StatusCode);
        }
    }
}
