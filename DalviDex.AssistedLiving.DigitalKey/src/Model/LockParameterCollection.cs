using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    // ReSharper disable once IdentifierTypo
    public class LockParameterCollection : BaseObjectCollection<LockParameter>
    {
    }
}
