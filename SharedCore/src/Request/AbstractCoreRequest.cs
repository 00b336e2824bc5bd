namespace SharedCore.Request
{
    /// <summary>
    /// A request that runs on a core. Core.ProcessRequest sets the executing core; a request that
    /// starts another one sets it itself with SetExecutingCore(Core).
    /// </summary>
    public abstract class AbstractCoreRequest<R, C> : AbstractRequest<R>, IAbstractCoreRequest where R : Response.AbstractResponse where C : ISharedCore
    {
        protected C Core { get; private set; }

        /// <summary>
        /// Returns the request itself, so a call can go on with .Process().
        /// </summary>
        public AbstractCoreRequest<R, C> SetExecutingCore(ISharedCore core)
        {
            Core = (C)core;
            return this;
        }

        void IAbstractCoreRequest.SetExecutingCore(ISharedCore core)
        {
            SetExecutingCore(core);
        }

        public bool IsExecutingCoreSet()
        {
            return Core != null;
        }

        private protected override void ForwardStatus(CoreStatusUpdateEventArgs statusUpdateEventArgs)
        {
            if (Core == null)
            {
                base.ForwardStatus(statusUpdateEventArgs);
                return;
            }

            Core.SetStatus(this, statusUpdateEventArgs);
        }
    }
}
