/*
 * Server API base with a settable user agent and a heartbeat call returning the raw HTTP response.
 */
using System.Threading.Tasks;
using System.Net.Http;

namespace SharedCore.Server.Interfaces
{
    public interface IServerApi
    {
        string UserAgent { get; set; }

        Task<HttpResponseMessage> GetHeartbeat();
    }
}
