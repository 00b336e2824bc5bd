/*
 * Integer tab positions, not identifiers, in two sets: 0 and 1 for the tabs named with Login, and
 * 0 to 2 for Accout, Main and Gear.
 */
namespace SharedResources.AutomationIds.PH6000UI
{
    public class Tabs
    {
        //----------------------------------------------------------------------
        // Constants.
        //----------------------------------------------------------------------

        public int LoginTab => 0;
        public int GearTabLogin => 1;

        public int AccoutTab => 0;
        public int MainTab => 1;
        public int GearTab => 2;
    }
}
