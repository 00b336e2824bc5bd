using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Request;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Used to remove firmware content from the local cache if present
    /// </summary>
    public class RemoveFirmwareContentRequest : AbstractLoggedInRequest<RemoveFirmwareContentResponse, IDigitalKeySupportedCore>
    {
        /// <summary>
        /// The UUID of the file that should be removed from cache
        /// </summary>
        public string FileUUID { get; set; } = string.Empty;

        /// <summary>
        /// Removal only touches the local cache; the server is not contacted.
        /// </summary>
        protected override async Task<RemoveFirmwareContentResponse> ProcessRequest()
        {
            // With the default empty FileUUID this still calls the model; what it removes then
            // rests on the model.
            await Core.DigitalKeyManager.Model.RemoveFirmwareContentByUUID(FileUUID);

            return new RemoveFirmwareContentResponse();
        }
    }
}
