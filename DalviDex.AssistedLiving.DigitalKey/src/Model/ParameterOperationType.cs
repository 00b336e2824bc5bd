/*
 * Two internal operation kinds, with Get as 0 and Set as 1.
 */
namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    internal enum ParameterOperationType
    {
        Get,

        Set
    }
}
