using System;
using System.Threading.Tasks;

namespace PIG.LicenseManagers
{
    public static class AsyncManager
    {

        /// <summary>
        /// waits for a task to finish untill a defined time is up
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="task"></param>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        /// <exception cref="TimeoutException"></exception>
        public static async Task<TResult> TimeoutAfter<TResult>(Task<TResult> task, TimeSpan timeSpan)
        {
            // The token stops only the delay timer. The watched task is never cancelled, so after
            // a timeout it keeps running in the background.
            using (var timeoutCancellationTokenSource = new System.Threading.CancellationTokenSource())
            {
                // WhenAny never throws for a faulted task; the fault surfaces only when the task
                // is awaited below.
                var completedTask = await Task.WhenAny(task, Task.Delay(timeSpan, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    // Ends the pending Task.Delay early so its timer is released once the real
                    // task has won.
                    timeoutCancellationTokenSource.Cancel();
                    // Awaiting the finished task again rethrows its own exception rather than an
                    // AggregateException.
                    return await task;
                }
                // Reached only when the delay finished first.
                throw new TimeoutException("The operation has timed out.");
            }
        }
        /// <summary>
        /// waits for a task to finish untill a defined time is up
        /// </summary>
        /// <param name="task"></param>
        /// <param name="timeSpan"></param>
        /// <returns></returns>
        /// <exception cref="TimeoutException"></exception>
        public static async Task TimeoutAfter(Task task, TimeSpan timeSpan)
        {
            using (var timeoutCancellationTokenSource = new System.Threading.CancellationTokenSource())
            {
                // Same race as the generic overload, for tasks without a result.
                var completedTask = await Task.WhenAny(task, Task.Delay(timeSpan, timeoutCancellationTokenSource.Token));
                if (completedTask == task)
                {
                    // Releases the delay timer once the real task has won.
                    timeoutCancellationTokenSource.Cancel();
                    await task;
                    return;
                }

                // Reached only when the delay finished first.
                throw new TimeoutException("The operation has timed out.");
            }
        }
    }
}
