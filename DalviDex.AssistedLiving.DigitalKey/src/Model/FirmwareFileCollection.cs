/*
 * Collection type for FirmwareFile objects with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class FirmwareFileCollection : IdentifiableObjectCollection<FirmwareFile>
    {
    }
}
