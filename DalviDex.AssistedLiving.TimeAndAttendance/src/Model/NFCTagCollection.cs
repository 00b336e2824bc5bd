using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Collection of NFC tags held as Renrito objects.
    /// </summary>
    public class NFCTagCollection : RenritoObjectCollection<NFCTag>
    {
    }
}
