/*
 * Carries the server's answer to device registration and copies it to and from a
 * DeviceRegistration model. Each mapping method first passes the base BaseObject check, then
 * casts; only a DeviceRegistration gets its three values copied and yields true, anything else
 * yields false.
 */
using Newtonsoft.Json;
using SharedCore.Model;
using System;
using DalviDex.AssistedLiving.Helpers;

namespace DalviDex.AssistedLiving.Server.Response
{
    internal class JSONDeviceRegistrationResponse : JSONBaseResponse
    {
        [JsonProperty("DeviceId")]
        public string DeviceId { get; set; } = String.Empty;

        [JsonProperty("App-Token")]
        public string AppToken { get; set; } = String.Empty;

        [JsonProperty("EnableDataEncryption")]
        public bool EnableDataEncryption { get; set; }


        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // A BaseObject that is not a DeviceRegistration makes this cast yield null, so the
            // method returns false even after the base check passed.
            DeviceRegistration model = modelObject as DeviceRegistration;

            if (model != null)
            {
                AppToken = model.AppToken;
                DeviceId = model.DeviceId;
                EnableDataEncryption = model.EnableHMAC256;
                return true;
            }

            return false;
        }


        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            DeviceRegistration model = modelObject as DeviceRegistration;

            if (model != null)
            {
                model.AppToken = AppToken;
                model.DeviceId = DeviceId;

                // The wire name EnableDataEncryption pairs with the model's EnableHMAC256 flag, in
                // both mapping directions.
                model.EnableHMAC256 = EnableDataEncryption;

                return true;
            }

            return false;
        }
    }
}
