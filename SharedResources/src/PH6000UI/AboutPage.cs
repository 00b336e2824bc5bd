/*
 * Senior living about page; it inherits every shared about page identifier unchanged.
 */
using SharedResources.AutomationIds.SharedUI;

namespace SharedResources.AutomationIds.PH6000UI
{
    public class AboutPage : SharedResources.AutomationIds.SharedUI.AboutPage
    {
        
    }
}
