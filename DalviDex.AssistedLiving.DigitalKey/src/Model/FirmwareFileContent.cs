/*
 * Holds the text content of a firmware file under its identifier.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class FirmwareFileContent : IdentifiableObject
    {
        public string Content { get; set; } = string.Empty;
    }
}
