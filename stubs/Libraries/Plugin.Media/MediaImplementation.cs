// Stands in for Xam.Plugin.Media's platform implementation of IMedia. This machine has no photo
// gallery (and no camera), so it answers as the plugin does on such a device: picking photos is
// not supported, and a pick gives no file.
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    internal sealed class MediaImplementation : IMedia
    {
        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public bool IsPickPhotoSupported => false;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return Task.FromResult<MediaFile>(null);
        }
    }
}
