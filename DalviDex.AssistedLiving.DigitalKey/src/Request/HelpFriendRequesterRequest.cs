/*
 * Prepares the Bluetooth client side of a help-a-friend request. Its preconditions match the
 * server variant: base checks, then Bluetooth on, then permission. CreateResponse copies the
 * device address found by the session into the response. ProcessRequest then saves that address as
 * a core setting once base processing returns.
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
using DalviDex.AssistedLiving.Settings;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class HelpFriendRequesterRequest : AbstractHelpFriendRequest
    {
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            if (!Core.NativeImplementations.IsBluetoothEnabled())
                throw new SharedCoreException(SharedCoreErrorCode.RequestBluetoothDisabled);

            await DevicePermissions.CheckAndRequestBluetoothPermissionAsync(false);
        }

        public HelpFriendRequesterRequest() => PeerRole = PeerRoleType.Client;

        protected override async Task<HelpFriendResponse> ProcessRequest()
        {
            HelpFriendResponse response = await base.ProcessRequest();

            // The address is saved only when the response was not cancelled and carries a
            // non-empty address. Colons are stripped first, so "AA:BB:CC" is stored as "AABBCC".
            if (response.HasBeenCancelled == false && string.IsNullOrEmpty(response.LocalDeviceAddress) == false)
                await Core.Settings.UpdateCoreSetting(AssistedLivingSettingTypes.DeviceBluetoothAddress, response.LocalDeviceAddress.Replace(":", ""));

            return response;
        }

        protected override async Task<HelpFriendResponse> CreateResponse()
        {
            var response = await base.CreateResponse();

            // When there is no session the address stays null, so ProcessRequest skips the setting
            // update.
            response.LocalDeviceAddress = Session?.FoundClientDeviceAddress;

            return response;
        }
    }
}
