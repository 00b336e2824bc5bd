// Stands in for FFImageLoading's CachedImage (Xamarin.FFImageLoading.Forms, namespace
// FFImageLoading.Forms): an image view whose Source is loaded by the platform; here it is a Forms
// Image, which carries the Source, Aspect and layout members the app sets.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
