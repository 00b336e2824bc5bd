/*
 * One-argument template for mixed list rows.
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class RenritoMixedListItem
    {
        public string Item => "com.renrito.Id.MixedListItem_{0}";
    }
}
