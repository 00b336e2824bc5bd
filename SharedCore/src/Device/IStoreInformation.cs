/*
 * Asynchronously fetches the store URL, store version and release notes.
 */
using System.Threading.Tasks;
using SharedCore.Model;

namespace SharedCore.Device
{
    internal interface IStoreInformation
    {
        Task<string> GetStoreUrl();
        Task<SoftwareVersion> GetStoreVersion();
        Task<string> GetStoreReleaseNotes();
    }
}
