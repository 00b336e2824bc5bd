/*
 * Server API that takes its URL through Setup and returns raw HTTP responses for a firmware file
 * by id or a firmware list.
 */
using System.Net.Http;
using System.Threading.Tasks;
using SharedCore.Server.Interfaces;

namespace DalviDex.AssistedLiving.DigitalKey.Lighthouse
{
    public interface ILightHouseDriveApi : IServerApi
    {
        void Setup(string serverUrl);
        Task<HttpResponseMessage> GetFirmwareFile(string firmwareFileId);

        Task<HttpResponseMessage> GetFirmwareList(string parameters);
    }
}
