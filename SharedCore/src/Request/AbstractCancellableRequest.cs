using System.Linq;
using System.Threading.Tasks;

namespace SharedCore.Request
{
    /// <summary>
    /// The request as Core sees it in OngoingRequests: its dependencies, whether it may be
    /// cancelled, and its cancel state.
    /// </summary>
    public abstract class AbstractCancellableRequest
    {
        public bool HasBeenCancelled { get; private set; }

        /// <summary>
        /// Requests are not cancellable unless a subclass says so.
        /// </summary>
        public virtual bool IsCancellable()
        {
            return false;
        }

        /// <summary>
        /// Marks the request as cancelled when it is cancellable. Subclasses stop their own work
        /// only when this returns true.
        /// </summary>
        public virtual bool Cancel()
        {
            if (!IsCancellable())
            {
                return false;
            }

            HasBeenCancelled = true;
            return true;
        }

        public Task<bool> CancelAsync()
        {
            return Task.FromResult(Cancel());
        }

        /// <summary>
        /// A request that returns true conflicts with every other ongoing request.
        /// </summary>
        public virtual bool ShouldCancelOtherRequests()
        {
            return false;
        }

        public virtual RequestDependency[] GetRequestDependencies()
        {
            return new RequestDependency[0];
        }

        public bool HasRequestDependency(RequestDependency[] requestDependencies)
        {
            return GetRequestDependencies().Any(requestDependencies.Contains);
        }
    }
}
