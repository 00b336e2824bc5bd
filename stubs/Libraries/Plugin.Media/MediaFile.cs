// Stands in for Xam.Plugin.Media's MediaFile (Plugin.Media.Abstractions): a picked photo on disk.
// No photo is picked on this machine (see MediaImplementation), so none is made here.
using System.IO;

namespace Plugin.Media.Abstractions
{
    public sealed class MediaFile
    {
        readonly string path;

        public MediaFile(string path)
        {
            this.path = path;
        }

        public Stream GetStreamWithImageRotatedForExternalStorage()
        {
            return File.OpenRead(path);
        }
    }
}
