using System;
using System.Linq;
using System.Threading.Tasks;

namespace SharedCore.Helpers
{
    /// <summary>
    /// Events whose handlers are awaited. InvokeAllAsync runs every subscribed handler and returns
    /// when all of them have finished; with no subscriber it does nothing.
    /// </summary>
    public static class AsyncEventHandlerHelper
    {
        public delegate Task MultiAsyncEventHandler();

        public delegate Task MultiAsyncEventHandler<T>(T args);

        /// <summary>
        /// An event meant for one handler, awaited through Invoke (DalviDex.AssistedLiving.Communication ICommunicationManager).
        /// </summary>
        public delegate Task SingleAsyncEventHandler();

        public static Task InvokeAllAsync(MultiAsyncEventHandler handler)
        {
            if (handler == null)
            {
                return Task.CompletedTask;
            }

            return Task.WhenAll(handler.GetInvocationList()
                .Cast<MultiAsyncEventHandler>()
                .Select(x => x() ?? Task.CompletedTask));
        }

        public static Task InvokeAllAsync<T>(MultiAsyncEventHandler<T> handler, T args)
        {
            if (handler == null)
            {
                return Task.CompletedTask;
            }

            return Task.WhenAll(handler.GetInvocationList()
                .Cast<MultiAsyncEventHandler<T>>()
                .Select(x => x(args) ?? Task.CompletedTask));
        }
    }
}
