/*
 * Reads and sets whether system time is automatic; the setter returns a bool.
 */
namespace SharedCore.Time
{
    public interface INativeTime
    {
        bool IsSystemTimeAutomatic();
        bool SetSystemTimeAutomatic(bool enabled);
    }
}
