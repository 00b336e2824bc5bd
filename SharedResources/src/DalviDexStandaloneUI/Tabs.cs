/*
 * Gives tab positions as ints; two tabs on different pages both return 1.
 */
namespace SharedResources.AutomationIds.DalviDexStandaloneUI
{
    public class Tabs
    {
        public int TAWorkshiftTab => 0;
        public int TACLientsPageTab => 1;
        public int LockSmithHandleFirmwarePageTab => 1;
    }
}
