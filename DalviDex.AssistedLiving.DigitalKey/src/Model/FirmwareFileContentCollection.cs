/*
 * Collection type for FirmwareFileContent objects with no added members.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class FirmwareFileContentCollection : IdentifiableObjectCollection<FirmwareFileContent>
    {
    }
}
