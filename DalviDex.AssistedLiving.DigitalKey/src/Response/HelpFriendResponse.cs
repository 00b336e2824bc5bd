/*
 * Peer result carrying the remote device's address and name and the local device address, all
 * starting empty.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Response
{
    public class HelpFriendResponse : AbstractPeerResponse
    {
        public string RemoteDeviceAddress { get; set; } = string.Empty;

        public string RemoteDeviceName { get; set; } = string.Empty;

        public string LocalDeviceAddress { get; set; } = string.Empty;
    }
}
