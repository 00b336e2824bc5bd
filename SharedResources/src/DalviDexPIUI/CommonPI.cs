/*
 * Groups PI pages used across features; it holds one PI FlyoutMenuPage, created along with the
 * group and exposed read-only.
 */
namespace SharedResources.AutomationIds.DalviDexPIUI
{
    public class CommonPI
    {
        public FlyoutMenuPage FlyoutMenuPage { get; } = new FlyoutMenuPage();
    }
}
