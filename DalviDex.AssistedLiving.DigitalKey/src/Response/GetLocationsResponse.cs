/*
 * Result carrying a LocationCollection that starts as an empty collection rather than null.
 */
using SharedCore.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class GetLocationsResponse : AbstractResponse
    {
        public LocationCollection Locations { get; set; } = new LocationCollection();
    }
}
