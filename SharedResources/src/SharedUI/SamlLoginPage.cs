/*
 * Holds the identifier of the SAML login page.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class SamlLoginPage
    {
        public string Page => "com.renrito.Id.SamlLoginPage";
    }
}
