/*
 * Collection type for Location objects with no added members.
 */
using DalviDex.AssistedLiving.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LocationCollection : RenritoObjectHolderCollection<Location>
    {
    }
}
