using System.Linq;
using System.Text.RegularExpressions;

namespace SharedCore.Helpers
{
    /// <summary>
    /// Checks and forms of Bluetooth addresses ("AA:BB:CC:DD:EE:FF") and lock serial numbers.
    /// </summary>
    public static class BluetoothHelpers
    {
        private static readonly Regex BluetoothAddressPattern = new Regex("^([0-9A-Fa-f]{2}[:-]?){5}[0-9A-Fa-f]{2}$");

        public static bool IsBluetoothAddress(string address)
        {
            return !string.IsNullOrEmpty(address) && BluetoothAddressPattern.IsMatch(address);
        }

        public static bool IsSerialNumber(string serialNumber)
        {
            return !string.IsNullOrWhiteSpace(serialNumber) && serialNumber.All(char.IsLetterOrDigit);
        }

        /// <summary>
        /// The canonical colon-separated upper-case form that Android accepts; an address that is
        /// not twelve hex digits is returned upper-cased as it is.
        /// </summary>
        public static string CreateConnectableBluetoothAddress(this string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return address;
            }

            string digits = new string(address.Where(c => c != ':' && c != '-').ToArray()).ToUpperInvariant();
            if (!IsBluetoothAddress(digits))
            {
                return address.ToUpperInvariant();
            }

            return string.Join(":", Enumerable.Range(0, 6).Select(i => digits.Substring(i * 2, 2)));
        }
    }
}
