using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// NFC tag linked to a client.
    /// </summary>
    public class NFCTag : RenritoObject
    {
        public override RenritoObjectType GetRenritoObjectType() => RenritoObjectType.NFC;

        public string ClientId { get; set; } = string.Empty;
    }
}
