/*
 * Reads remotely fetched configuration by key, as a typed object, string or bool, each with an
 * optional resync flag.
 */
using System.Threading.Tasks;

namespace SharedCore.Server.Interfaces
{
    public interface IRemoteConfigurationService
    {
        Task FetchAndActivate();

        Task<T> GetValue<T>(string key, bool resync = false) where T : class, new();

        Task<string> GetValue(string key, bool resync = false);

        Task<bool> GetBoolValue(string key, bool resync = false);

    }
}
