/*
 * Analyzes Wi-Fi, and IsSupported tells whether the platform offers it.
 */
using SharedCore.Model;

namespace SharedCore.Connection
{
    public interface IWifiAnalyzer
    {
        bool IsSupported { get; }
        WifiInformation Analyze();
    }
}
