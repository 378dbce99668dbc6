// Stand-in for Acr.UserDialogs 7 (not served here): UserDialogs.Instance without a phone screen.
// Every dialog, toast and loading text is written as one line to Output; the user's answers are
// taken from Answers, which a test fills, else from Ask, which the host sets to the user's input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// Writes each dialog to Output and answers it from Answers, else from Ask: a confirm takes
    /// "true", "yes" or its OK text for OK, anything else for cancel (none: OK), a prompt takes the
    /// entered text, its cancel text for cancel (none: cancelled), an action sheet takes the button
    /// its answer names, ignoring case (none or another text: the cancel button).
    /// </summary>
    public class UserDialogs : IUserDialogs
    {
        private static readonly object _outputLock = new object();

        public static IUserDialogs Instance { get; } = new UserDialogs();

        public static TextWriter Output { get; set; } = Console.Out;

        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>
        /// Waits for the user's answer to a dialog that Answers has none for; its question has
        /// been written to Output. Null: the dialog takes its default.
        /// </summary>
        public static Func<Task<string>> Ask { get; set; }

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

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            okText = okText ?? "OK";
            cancelText = cancelText ?? "Cancel";
            var answer = await AnswerAsync("confirm", title, message + " [" + okText + " | " + cancelText + "]");
            var ok = answer == null || new[] { "true", "yes", okText }.Contains(answer, StringComparer.OrdinalIgnoreCase);
            Write("confirm", title, message + " -> " + (ok ? okText : cancelText));
            return ok;
        }

        public async Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null,
            string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            cancelText = cancelText ?? "Cancel";
            var answer = await AnswerAsync("prompt", title, message + " [" + (okText ?? "OK") + " | " + cancelText + "]");
            var ok = answer != null && !string.Equals(answer, cancelText, StringComparison.OrdinalIgnoreCase);
            Write("prompt", title, message + " -> " + (ok ? answer : cancelText));
            return new PromptResult(ok, ok ? answer : string.Empty);
        }

        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var sheet = title + " [" + string.Join(" | ", buttons) + "]";
            var answer = await AnswerAsync("actionsheet", null, sheet);
            var choice = buttons.Concat(new[] { destructive }).FirstOrDefault(b => b != null && string.Equals(b, answer, StringComparison.OrdinalIgnoreCase)) ?? cancel;
            Write("actionsheet", null, sheet + " -> " + choice);
            return choice;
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

        /// <summary>
        /// The next queued answer, else the question written out and the user's answer to it.
        /// </summary>
        private static async Task<string> AnswerAsync(string kind, string title, string question)
        {
            if (Answers.TryDequeue(out var answer) || Ask == null)
            {
                return answer;
            }

            Write(kind, title, question);
            return await Ask();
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
