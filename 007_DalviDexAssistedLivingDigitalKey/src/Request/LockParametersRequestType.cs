using SharedCore.Model;
using SharedCore.Binary;
using SharedCore.Model.Enums;
using SharedCore.Converters.Text;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    /// <summary>
    /// Get is zero, so the default request is a read.
    /// </summary>
    public enum LockParametersRequestType
    {
        Get,
        Set
    }
}
