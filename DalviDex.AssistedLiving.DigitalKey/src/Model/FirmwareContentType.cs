/*
 * Firmware, bundled bootloader, bootloader only, or Unknown as 3.
 */
using SQLite;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public enum FirmwareContentType
    {
        Firmware = 0,
        BootloaderBundledFirmware = 1,
        BootloaderOnly = 2,
        Unknown = 3
    }
}
