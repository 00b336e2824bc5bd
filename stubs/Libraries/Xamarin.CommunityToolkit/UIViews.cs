// Stands in for Xamarin.CommunityToolkit's Xamarin.CommunityToolkit.UI.Views namespace, which
// YouTubePage (DalviDexPIUI) imports without using any of its views; the namespace needs a type to exist.
namespace Xamarin.CommunityToolkit.UI.Views
{
    internal static class ViewsNamespace
    {
    }
}
