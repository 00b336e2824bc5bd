/*
 * Returns a primary and a secondary identifier for this device.
 */
namespace SharedCore.Identification
{
    public interface IUniqueDeviceIdentifier
    {
        string GetUniqueDeviceIdentifier();

        string GetSecondaryDeviceIdentifier();
    }
}
