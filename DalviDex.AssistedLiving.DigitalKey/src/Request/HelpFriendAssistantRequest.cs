/*
 * Prepares the Bluetooth server side of a help-a-friend request. The constructor sets the peer
 * role to server. The precondition check first runs the base checks, then fails if Bluetooth is
 * off, then checks or requests Bluetooth permission.
 */
using System.Threading.Tasks;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class HelpFriendAssistantRequest : AbstractHelpFriendRequest
    {
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // A disabled adapter ends the request here with RequestBluetoothDisabled, before any
            // permission prompt.
            if (!Core.NativeImplementations.IsBluetoothEnabled())
                throw new SharedCoreException(SharedCoreErrorCode.RequestBluetoothDisabled);

            await DevicePermissions.CheckAndRequestBluetoothPermissionAsync(false);
        }

        public HelpFriendAssistantRequest() => PeerRole = PeerRoleType.Server;
    }
}
