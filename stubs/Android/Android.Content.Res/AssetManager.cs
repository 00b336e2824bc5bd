// Stands in for the Android API (Mono.Android): Android.Content.Res.AssetManager, reading the app's
// assets from Stubs.Android.Phone.AssetsFolder.
using System.IO;

namespace Android.Content.Res
{
    public sealed class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Current = new AssetManager();

        AssetManager()
        {
        }

        /// <summary>
        /// Opens the asset; a missing asset throws FileNotFoundException, as on Android.
        /// </summary>
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(global::Stubs.Android.Phone.AssetsFolder, fileName));
        }
    }
}
