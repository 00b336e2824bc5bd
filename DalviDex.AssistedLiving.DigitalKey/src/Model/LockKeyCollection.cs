/*
 * A typed collection of LockKey objects that reuses the shared identifiable-object collection
 * behaviour.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockKeyCollection : IdentifiableObjectCollection<LockKey>
    {        
    }
}
