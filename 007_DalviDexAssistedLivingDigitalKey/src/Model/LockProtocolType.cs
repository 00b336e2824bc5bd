using SharedCore.Model;
using SharedCore.Binary;
using SharedCore.Model.Enums;
using SharedCore.Converters.Text;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Unknown is pinned at 255 so it stays out of the range of the implicit values before it.
    /// </summary>
    public enum LockProtocolType
    {
        Harald,
        Tyra,
		August,
        Taurus,
        Unknown = 255
    }
}
