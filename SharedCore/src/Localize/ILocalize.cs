/*
 * Reads the current culture and region and sets the current culture.
 */
using System.Globalization;

namespace SharedCore.Localize
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        RegionInfo GetCurrentRegionInfo();

        void SetCurrentCultureInfo(CultureInfo culture);
    }
}
