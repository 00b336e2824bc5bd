// Stands in for Rg.Plugins.Popup's Rg.Plugins.Popup.Extensions namespace, which NavigationService
// (SharedUI), ClientsListPage and SelectedClientPage (DalviDexPIUI) import without calling any of its
// extensions; the namespace needs a type to exist.
namespace Rg.Plugins.Popup.Extensions
{
    internal static class NavigationExtension
    {
    }
}
