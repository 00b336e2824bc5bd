/*
 * Platform NFC scanning: check availability and whether NFC is enabled, start or cancel a scan,
 * and receive tags through TagScanned or failures through ScanAborted.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;

namespace SharedCore.Nfc
{
    public interface INativeNfcManager
    {
        bool SupportsBackgroundNFCScan { get; }
        bool IsAvailable { get; }
        bool IsEnabled { get; }

        Task<bool> ScanAsync();
        bool CancelAsync();

        event EventHandler<SharedCoreException> ScanAborted;
        event EventHandler<NativeNfcTag> TagScanned;
    }
}
