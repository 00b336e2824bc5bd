/*
 * Lock row template taking one argument; string.Format with 4 gives "com.renrito.Id.LockItem_4".
 */
namespace SharedResources.AutomationIds.SharedUI
{
    public class LockItem
    {
        //----------------------------------------------------------------------
        // Constants.
        //----------------------------------------------------------------------

        public string Item => "com.renrito.Id.LockItem_{0}";
    }
}
