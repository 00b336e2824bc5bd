/*
 * Adds access to the DigitalKeyManager to the assisted-living core contract.
 */
using SharedCore;
using DalviDex.AssistedLiving.DigitalKey.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse;

namespace DalviDex.AssistedLiving.DigitalKey
{
    public interface IDigitalKeySupportedCore : IAssistedLivingSupportedCore
    {
        DigitalKeyManager DigitalKeyManager { get; }
    }
}
