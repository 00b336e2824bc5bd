using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Response;

namespace SharedCore.Request
{
    /// <summary>
    /// Base of every request: Process runs VerifyPreconditions, then ProcessRequest, then
    /// DisposeRequest. Core.ProcessRequest queues it; a request may also run another one directly
    /// through Process.
    /// </summary>
    public abstract class AbstractRequest<R> : AbstractCancellableRequest where R : AbstractResponse
    {
        private const string DEBUG_TAG = "AbstractRequest";

        /// <summary>
        /// The core token of the caller; requests pass it on to the requests they start.
        /// </summary>
        public string Token { get; set; }

        public bool IsProcessingInBackground { get; set; }

        public async Task<R> Process()
        {
            try
            {
                await VerifyPreconditions();

                R response = await ProcessRequest();
                if (response != null)
                {
                    response.HasBeenCancelled = HasBeenCancelled;
                }

                return response;
            }
            finally
            {
                await DisposeRequest();
            }
        }

        protected virtual Task VerifyPreconditions()
        {
            return Task.CompletedTask;
        }

        protected abstract Task<R> ProcessRequest();

        protected virtual Task DisposeRequest()
        {
            return Task.CompletedTask;
        }

        protected void UpdateStatus(string message, bool cancelSupported = false, int progress = -1)
        {
            ForwardStatus(new CoreStatusUpdateEventArgs(message, cancelSupported, progress));
        }

        /// <summary>
        /// A request without a core only logs its status; AbstractCoreRequest hands it to the
        /// executing core.
        /// </summary>
        private protected virtual void ForwardStatus(CoreStatusUpdateEventArgs statusUpdateEventArgs)
        {
            Logger.Debug(DEBUG_TAG, statusUpdateEventArgs.Message);
        }
    }
}
