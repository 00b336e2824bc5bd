using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TellaRen.Helpers
{
    /// <summary>
    /// Helpers for marshalling work onto the Xamarin.Forms main thread.
    /// </summary>
    internal static class GenericHelpers
    {
        #region Methods

        #region public static Task<T> BeginInvokeOnMainThreadAsync<T>(Func<T> func)
        /// <summary>
        /// Executes the given code asynchronously on the main thread.
        /// </summary>
        /// <returns>The asynchronous result.</returns>
        /// <param name="func">The code to execute on the main thread and get the result from.</param>
        /// <typeparam name="T">The type of the asynchronous result.</typeparam>
        public static Task<T> BeginInvokeOnMainThreadAsync<T>(Func<T> func)
        {
            // The completion source turns the fire-and-forget dispatch into a task the caller can
            // await.
            var tcs = new TaskCompletionSource<T>();
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    var result = func();
                    tcs.SetResult(result);
                }
                catch (Exception ex)
				{
                    // Exceptions from func are passed to the awaiting caller rather than thrown on
                    // the main thread.
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }
        #endregion
        #endregion
    }
}
