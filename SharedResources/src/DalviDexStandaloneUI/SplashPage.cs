/*
 * Declares no ids; CommonHomeCare still exposes an instance of it.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class SplashPage
    {
    }
}
