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
        // Names the time-and-attendance visit receipts use for the types above.
        NFCTag = NFC,
        BarCode = Lock,
        Bluetooth = BluetoothTag,
        PhysicalKey = QRCode,
        Unknown = 255
    }
}
