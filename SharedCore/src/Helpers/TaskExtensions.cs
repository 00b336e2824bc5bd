using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SharedCore.Logging;

namespace SharedCore.Helpers
{
    public static class TaskExtensions
    {
        private const string DEBUG_TAG = nameof(TaskExtensions);

        /// <summary>
        /// Items are awaited one at a time in order, and the loop stops at the first true, so later
        /// items are never evaluated.
        /// </summary>
        public static async Task<bool> AnyAsync<T>(this IEnumerable<T> source, Func<T, Task<bool>> func)
        {
            foreach (T item in source)
            {
                if (await func(item))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Lets a task run without awaiting it; if the task faults, its exception is only logged
        /// so that execution continues.
        /// </summary>
        public static void ForgetOrThrow(this Task task, [CallerMemberName] string caller = "unknown")
        {
            // A null task is ignored. Only faulted tasks reach the continuation, and the exception
            // is logged and never rethrown to the caller.
            task?.ContinueWith(t =>
                {
                    Logger.Error(DEBUG_TAG, $"Exception during async ForgetOrThrow from caller: {caller}. Exception: {t.Exception}", t.Exception);
                },
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
