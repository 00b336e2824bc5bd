/*
 * Declares an async multi-handler event raised for basic cache synchronization.
 */
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.Model.Cache
{
    public interface ICacheSynchronization
    {
        event AsyncEventHandlerHelper.MultiAsyncEventHandler BasicCacheSync;
    }
}
