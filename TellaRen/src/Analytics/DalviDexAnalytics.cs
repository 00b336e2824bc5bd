/*
 * Supplies its base analytics class with an app version that is set once at construction and
 * returned unchanged by AppVersion.
 */
using SharedCore.Analytics;

namespace TellaRen.Analytics
{
    public class DalviDexAnalytics: AbstractAppCenterAnalytics
    {
        readonly string appVersion;
        public override string AppVersion { get => appVersion; }

        public DalviDexAnalytics(string appVersion)
        {
            this.appVersion = appVersion;
        }
    }
}
