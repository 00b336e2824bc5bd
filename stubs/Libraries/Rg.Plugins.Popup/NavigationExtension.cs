// Stands in for Rg.Plugins.Popup's Rg.Plugins.Popup.Extensions namespace, which NavigationService
// (004), ClientsListPage and SelectedClientPage (014) import without calling any of its
// extensions; the namespace needs a type to exist.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NavigationExtension
    {
    }
}
