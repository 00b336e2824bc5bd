/*
 * Holds the back button identifier used on modal pages.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class AbstractRenritoModalPage
    {
        public string ModalBackButton => "com.renrito.Id.ModalBackButton";
    }
}
