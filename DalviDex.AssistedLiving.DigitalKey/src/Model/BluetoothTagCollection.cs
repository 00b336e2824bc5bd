namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    /// <summary>
    /// Collection of Bluetooth tags held as Renrito objects.
    /// </summary>
    public class BluetoothTagCollection : RenritoObjectCollection<BluetoothTag>
    {
    }
}
