/*
 * Bare values "button1" and "button2", without the com.renrito.Id prefix.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class AlertDialog
    {
        public string AcceptButton => "button1";
        public string DenyButton => "button2";
    }
}
