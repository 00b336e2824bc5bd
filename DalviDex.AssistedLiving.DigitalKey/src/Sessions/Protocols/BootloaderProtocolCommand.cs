/*
 * Bootloader command bytes: read size is 0xAA, start is 0xC1 and send is 0xDD.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols
{
    internal enum BootloaderProtocolCommand
    {
        CMD_READ_SIZE = 0xAA,
        CMD_START = 0xC1,
        CMD_SEND = 0xDD,
    }
}
