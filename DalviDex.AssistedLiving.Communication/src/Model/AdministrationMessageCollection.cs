/*
 * Gives administration messages a named list type based on ConcurrentObservableList.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.Communication.Model
{
    public class AdministrationMessageCollection : ConcurrentObservableList<AdministrationMessage>
    {
    }
}
