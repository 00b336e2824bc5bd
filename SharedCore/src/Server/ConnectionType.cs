/*
 * Numbering starts at 1, so the default value 0 matches no member.
 */
namespace SharedCore.Server
{
    public enum ConnectionType
    {
        NO_CONNECTION = 1,
        WIFI,
        CELLULAR
    }
}
