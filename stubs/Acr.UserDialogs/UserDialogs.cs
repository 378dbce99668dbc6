// Stand-in for Acr.UserDialogs 7 (not served here): UserDialogs.Instance without a phone screen.
// Every dialog, toast and loading text is written as one line to Output; the user's answers are
// taken from Answers, which the host or a test fills.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Writes each dialog to Output and answers it from Answers: a confirm takes "true"/"false"
    /// (none left: true), a prompt takes the entered text (none left or null: cancelled), an
    /// action sheet takes the chosen button text (none left: the cancel button).
    /// </summary>
    public class UserDialogs : IUserDialogs
    {
        private static readonly object _outputLock = new object();

        public static IUserDialogs Instance { get; } = new UserDialogs();

        public static TextWriter Output { get; set; } = Console.Out;

        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// The text of the loading overlay while it is shown, null while it is hidden.
        /// </summary>
        public static string LoadingText { get; private set; }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            return AlertAsync(config.Message, cancelToken: cancelToken);
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Write("alert", title, message);
            return new Shown();
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            var ok = !Answers.TryDequeue(out var answer) || bool.Parse(answer);
            Write("confirm", title, message + " -> " + (ok ? okText ?? "OK" : cancelText ?? "Cancel"));
            return Task.FromResult(ok);
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null,
            string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            Answers.TryDequeue(out var answer);
            Write("prompt", title, message + " -> " + (answer ?? cancelText ?? "Cancel"));
            return Task.FromResult(new PromptResult(answer != null, answer ?? string.Empty));
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var choice = Answers.TryDequeue(out var answer) ? answer : cancel;
            Write("actionsheet", null, title + " [" + string.Join(" | ", buttons) + "] -> " + choice);
            return Task.FromResult(choice);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingText = title ?? string.Empty;
            Write("loading", null, LoadingText);
        }

        public void HideLoading()
        {
            LoadingText = null;
            Write("loading", null, "hidden");
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            Write("toast", null, title);
            return new Shown();
        }

        private static void Write(string kind, string title, string text)
        {
            lock (_outputLock)
            {
                Output.WriteLine("[" + kind + "] " + (string.IsNullOrEmpty(title) ? "" : title + ": ") + text);
            }
        }

        /// <summary>
        /// The handle of a shown alert or toast; there is nothing to take down.
        /// </summary>
        private class Shown : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
