// Stands in for Xamarin.CommunityToolkit's XCT (Xamarin.CommunityToolkit.Helpers). The toolkit's
// Init does nothing either: it only makes sure the toolkit's assembly is kept and loaded.
namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
