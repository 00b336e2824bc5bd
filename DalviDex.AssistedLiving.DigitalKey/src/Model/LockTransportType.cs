/*
 * Transport kinds; BluetoothLowEnergy aliases BLE (1), so DualMode is 2 and Unknown is 255.
 */
using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public enum LockTransportType
    {
        Classic,
        BLE,
        BluetoothLowEnergy = BLE,
        DualMode,
        MixedMode,
        Unknown = 255
    }
}
