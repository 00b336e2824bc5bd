/*
 * Adds to IServerApi a system configuration call that takes a URL and a request string and returns
 * the raw HTTP response.
 */
using SharedCore.Server.Interfaces;
using System.Net.Http;
using System.Threading.Tasks;

namespace SharedCore.Server.License
{
    public interface ILicenseApi : IServerApi
    {
        Task<HttpResponseMessage> GetSystemConfiguration(string url, string jsonRequest);
    }
}
