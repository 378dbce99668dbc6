/*
 * Polly retry wrappers for async calls. Each policy retries forever on the listed transient status
 * codes of SwaggerException and on web, HTTP, socket and cancellation exceptions, and it logs each
 * failure through the MvvmCross trace. The remaining helpers pass a task's outcome on to a
 * TaskCompletionSource or return their argument unchanged.
 */
using Renrador.Mobile.Core.Swagger;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Polly;
using Polly.Wrap;
using Polly.Fallback;
using Serilog;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Renrador.Mobile.Core.Helpers
{
    public static class TaskRetryExtensions
    {
        /// <summary>
        /// Resolved once, when the class is first used, so IMvxTrace must already be registered
        /// with Mvx by then.
        /// </summary>
        private static IMvxTrace _mvxTrace = Mvx.Resolve<IMvxTrace>();

        private static int[] _httpStatusCodesWorthRetrying =
        {
            (int)HttpStatusCode.RequestTimeout, // 408
            (int)HttpStatusCode.BadGateway, // 502
            (int)HttpStatusCode.ServiceUnavailable, // 503
            (int)HttpStatusCode.GatewayTimeout, // 504
        };

        private const int RetryTimeout = 10;

        public static PolicyWrap GetRetryPolicy()
        {
            // The retry policy wraps this one, so a 404 is turned into a normal completion here
            // before the retry handler sees it, and it is never retried.
            var fallbackPolicy = Policy
                .Handle<SwaggerException>(ex => ex.StatusCode == 404)
                .FallbackAsync(c => Task.FromResult<object>(null));

            // Attempt i waits i seconds, capped at RetryTimeout, which gives 1, 2, … 10, 10, …
            // seconds; there is no limit on attempts, so the returned task ends only on success or
            // on an exception these handlers do not match.
            return Policy
                .Handle<SwaggerException>(ex => _httpStatusCodesWorthRetrying.Contains(ex.StatusCode))
                .Or<WebException>()
                .Or<HttpRequestException>()
                .Or<TaskCanceledException>()
                .Or<SocketException>()
                .WaitAndRetryForeverAsync(i => i > RetryTimeout ? TimeSpan.FromSeconds(RetryTimeout) : TimeSpan.FromSeconds(i), (exception, timeSpan) =>
                {
                    _mvxTrace.Trace(MvxTraceLevel.Diagnostic, "TaskRetryExtension", exception.ToStringWithStack());
                })
                .WrapAsync(fallbackPolicy);
        }

        public static PolicyWrap<T> GetRetryPolicy<T>()
        {
            // Here a 404 yields default(T), which is null for reference types, so callers must
            // expect it.
            var fallbackPolicy = Policy<T>
                .Handle<SwaggerException>(ex => ex.StatusCode == 404)
                .FallbackAsync(c => Task.FromResult(default(T)));

            return Policy<T>
                .Handle<SwaggerException>(ex => _httpStatusCodesWorthRetrying.Contains(ex.StatusCode))
                .Or<WebException>()
                .Or<HttpRequestException>()
                .Or<TaskCanceledException>()
                .Or<SocketException>()
                .WaitAndRetryForeverAsync(i => i > RetryTimeout ? TimeSpan.FromSeconds(RetryTimeout) : TimeSpan.FromSeconds(i), (delegateResult, timeSpan) =>
                {
                    _mvxTrace.Trace(MvxTraceLevel.Diagnostic, "TaskRetryExtension", delegateResult.Exception.ToStringWithStack());
                })
                .WrapAsync(fallbackPolicy);
        }

        public static Task<T> OperationWithBasicRetryAsync<T>(this Func<Task<T>> f)
        {
            return GetRetryPolicy<T>().ExecuteAsync(f);
        }

        public static Task OperationWithBasicRetryAsync(this Func<Task> f)
        {
            return GetRetryPolicy().ExecuteAsync(f);
        }

        /// <summary>
        /// Passes the outcome of a task on to a TaskCompletionSource.
        /// </summary>
        /// <typeparam name="T">Return type from task</typeparam>
        /// <param name="task">Task begining of continutation</param>
        /// <param name="tcs">TaskCompliaionSource</param>
        public static void ContinueInCompletionSource<T>(this Task<T> task, TaskCompletionSource<T> tcs)
        {
            task.ContinueWith(
                c =>
                {
                    if (c.IsFaulted)
                    {
                        // Passing the inner exceptions keeps the source from faulting with a
                        // doubly wrapped AggregateException.
                        tcs.SetException(c.Exception.InnerExceptions);
                    }
                    else if (c.IsCanceled)
                    {
                        tcs.SetCanceled();
                    }
                    else if (c.IsCompleted)
                    {
                        tcs.SetResult(c.Result);
                    }
                });
        }
		
		/// <summary>
		/// Both overloads return their argument unchanged.
		/// </summary>
		public static Func<T> ToFunc<T>(this Func<T> f) => f;

		public static Task<T> ToFunc<T>(this Task<T> task) => task;
    }
}
