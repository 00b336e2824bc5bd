/*
 * Positions of the entries in the properties record, as an internal enum with explicit values from
 * 0 to 21 in steps of one. Code must cast a member to int to use it as an index.
 */
using System;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal enum TyraPropertiesPositions
    {
        Version = 0,
        Protocols = 1,
        Transport = 2,
        SWMajor = 3,
        SWMinor = 4,
        SWRevision1 = 5,
        SWRevision2 = 6,
        BLERangeSupported = 7,
        MaxReleasePWMAndReversePulseLength = 8,
        ReverseBeforeLockingSupported = 9,
        Assa2500Supported = 10,
        PWMValueSupported = 11,
        B3fotaSupported = 12,
        BootloaderMajor = 13,
        BootloaderMinor = 14,
        BootloaderRevision = 15,
        BatteryPassivation = 16,
        EngineGear = 17,
        ParamControlBytes = 18,
        EcoModeMax = 19,
        BatteyResistance = 20,
        MotorEffect = 21
    }
}
