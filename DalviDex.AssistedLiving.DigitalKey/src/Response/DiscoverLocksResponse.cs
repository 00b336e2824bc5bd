using System;
using System.Collections.Generic;
using System.Linq;
using DalviDex.AssistedLiving.DigitalKey.Model;
using SharedCore.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public abstract class AbstractDiscoverObjectsResponse<T> : DiscoverDevicesResponse 
        where T : RenritoObject
    {
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        public T[] DiscoveredObjects { get; internal set; } = new T[0];
    }

    public class DiscoverLocksResponse : AbstractDiscoverObjectsResponse<Lock>
    {
    }

    public class DiscoverBluetoothTagsResponse : AbstractDiscoverObjectsResponse<BluetoothTag>
    {
    }

 
    /// <summary>
    /// Discovery result that may hold any kind of RenritoObject.
    /// </summary>
    public class DiscoverRenritoObjectsResponse : AbstractDiscoverObjectsResponse<RenritoObject>
    {

        /// <summary>
        /// Filters out the discovered objects, so that the returned type only contains the 
        /// requested types.
        /// </summary>
        public T[] FilterOutDiscoveredObjects<T>( RenritoObjectType[] types ) where T : RenritoObject
        {
            var list = new List<T>();
            foreach (var discoveredObject in DiscoveredObjects)
            {
                // Both tests must pass. An empty types array gives an empty result, and a null one
                // throws. Results keep the order of DiscoveredObjects.
                if(discoveredObject is T asT && types.Contains(discoveredObject.GetRenritoObjectType()))
                    list.Add(asT);
            }

            return list.ToArray();
        }
    }
}
