/*
 * Works in two steps, and Cancel may come in from another caller at any time. VerifyPreconditions
 * fetches the platform NFC manager and checks that it is present and enabled. ProcessRequest then
 * subscribes to the manager's events, starts the scan and races the first event against
 * ScanTimeout. The scannedTag field holds the shared outcome: a scanned tag, an abort or Cancel
 * each try to complete it, and the first one wins. The NFC dependency lets HasRequestDependency
 * match this request against others that declare NFC.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Nfc;
using SharedCore.Response;
using Xamarin.Forms;

namespace SharedCore.Request
{
    /// <summary>
    /// Reads one NFC tag with the platform reader. Ends with the tag, with no tag when cancelled,
    /// or with a TimeoutException when no tag comes within ScanTimeout.
    /// </summary>
    public class StartPrecisionNfcScanRequest : AbstractCoreRequest<StartPrecisionNfcScanResponse, ISharedCore>
    {
        private const string DEBUG_TAG = "StartPrecisionNfcScanRequest";

        private INativeNfcManager nativeNfcManager;
        private TaskCompletionSource<NativeNfcTag> scannedTag;

        public TimeSpan ScanTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public override RequestDependency[] GetRequestDependencies()
        {
            return new[] { RequestDependency.NFC };
        }

        public override bool IsCancellable()
        {
            return true;
        }

        /// <summary>
        /// Cancel can arrive before VerifyPreconditions or ProcessRequest has set the fields, hence
        /// the null checks. In that case HasBeenCancelled makes ProcessRequest return early.
        /// Completing with null makes a waiting ProcessRequest return a response without a tag.
        /// </summary>
        public override bool Cancel()
        {
            if (base.Cancel())
            {
                Logger.Debug(DEBUG_TAG, "Cancelling NFC scan");
                nativeNfcManager?.CancelAsync();
                scannedTag?.TrySetResult(null);
                return true;
            }
            return false;
        }

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            nativeNfcManager = DependencyService.Get<INativeNfcManager>();
            if (nativeNfcManager == null || !nativeNfcManager.IsAvailable)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NFCNotAvailable);
            }
            if (!nativeNfcManager.IsEnabled)
            {
                throw new SharedCoreException(SharedCoreErrorCode.NFCNotEnabled);
            }
        }

        protected override async Task<StartPrecisionNfcScanResponse> ProcessRequest()
        {
            // Created before the cancel check so that a Cancel arriving from here on can complete
            // it. RunContinuationsAsynchronously keeps the awaiting code from running inline on
            // the thread that raises the NFC event or calls Cancel.
            scannedTag = new TaskCompletionSource<NativeNfcTag>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (HasBeenCancelled)
            {
                return new StartPrecisionNfcScanResponse();
            }

            // Named local functions are used so that the same delegate instances can be removed
            // again in finally.
            void TagScanned(object sender, NativeNfcTag tag) => scannedTag.TrySetResult(tag);
            void ScanAborted(object sender, SharedCoreException exception) => scannedTag.TrySetException(exception);

            nativeNfcManager.TagScanned += TagScanned;
            nativeNfcManager.ScanAborted += ScanAborted;
            try
            {
                if (!await nativeNfcManager.ScanAsync())
                {
                    throw new SharedCoreException(SharedCoreErrorCode.UnknownNFCError, "The NFC scan could not be started");
                }

                // With the default of 30 seconds, a tag that has not come after 30 s lets the
                // delay win: the scan is cancelled and a TimeoutException is thrown. An abort
                // event completes scannedTag with its exception, which the await below rethrows.
                Task finished = await Task.WhenAny(scannedTag.Task, Task.Delay(ScanTimeout));
                if (finished != scannedTag.Task)
                {
                    nativeNfcManager.CancelAsync();
                    throw new TimeoutException($"No NFC tag within {ScanTimeout}");
                }

                return new StartPrecisionNfcScanResponse { NfcScannedTag = await scannedTag.Task };
            }
            finally
            {
                // Runs on every exit, a thrown exception included, so a later event cannot reach
                // this request's completion source.
                nativeNfcManager.TagScanned -= TagScanned;
                nativeNfcManager.ScanAborted -= ScanAborted;
            }
        }
    }
}
