/*
 * Collection of access items whose lookup by index scans every item and returns the first match,
 * or null when none matches.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class AccessItemCollection : BaseObjectCollection<AccessItem>
    {
        internal AccessItem FindByIndex(int index)
        {
            foreach (var item in this)
            {
                if (item.AccessItemIndex == index)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
