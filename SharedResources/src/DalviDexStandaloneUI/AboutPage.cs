/*
 * Reuses the SharedUI About page ids unchanged, under the same class name.
 */
using SharedResources.AutomationIds.SharedUI;

namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class AboutPage : SharedUI.AboutPage
    {
    }
}
