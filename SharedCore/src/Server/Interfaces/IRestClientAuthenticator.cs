/*
 * Acts asynchronously on an HTTP request message, given its method, returning nothing.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace SharedCore.Server.Interfaces
{
    public interface IRestClientAuthenticator
    {
        Task Apply(HttpMethod method, HttpRequestMessage request);
    }
}
