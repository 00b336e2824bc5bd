using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// None is zero and is the default; Unknown is fixed at 255.
    /// </summary>
    public enum RenritoObjectType
    {
        None,
        Lock,
        NFC,
        QRCode,
        BluetoothTag,
        Unknown = 255
    }
}
