/*
 * Returns native log files packed as zip bytes, grouped by day or by hour.
 */
namespace SharedCore.Logging.Native
{
    public interface INativeFileLogExtractor
    {
        byte[] ExtractDayLogFilesAsZip();
        byte[] ExtractHourLogFilesAsZip();
    }
}
