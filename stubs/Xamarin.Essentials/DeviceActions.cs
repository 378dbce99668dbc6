// Stand-in for Xamarin.Essentials 0.8-preview Browser, Email, Sms, Vibration, Clipboard,
// DataTransfer and ScreenLock (the served 1.8.1 build needs a phone and has other signatures):
// each call writes what it was asked to Console.Out as one line and keeps nothing.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Opens web pages.
    /// </summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchType.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchType launchType)
        {
            Console.Out.WriteLine("[browser] " + launchType + " " + uri);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Where a web page opens.
    /// </summary>
    public enum BrowserLaunchType
    {
        SystemPreferred,
        External
    }

    /// <summary>
    /// Opens an email draft.
    /// </summary>
    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.Out.WriteLine("[email] to " + string.Join(", ", message.To ?? new List<string>()) + ": " + message.Subject + " | " + message.Body);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// An email draft.
    /// </summary>
    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    /// <summary>
    /// Opens a text message draft.
    /// </summary>
    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            Console.Out.WriteLine("[sms] to " + message.Recipient + ": " + message.Body);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A text message draft.
    /// </summary>
    public class SmsMessage
    {
        public SmsMessage(string body, string recipient)
        {
            Body = body;
            Recipient = recipient;
        }

        public string Body { get; set; }

        public string Recipient { get; set; }
    }

    /// <summary>
    /// Vibrates the phone.
    /// </summary>
    public static class Vibration
    {
        public static void Vibrate()
        {
            Console.Out.WriteLine("[vibration]");
        }
    }

    /// <summary>
    /// The phone's clipboard.
    /// </summary>
    public static class Clipboard
    {
        public static void SetText(string text)
        {
            Console.Out.WriteLine("[clipboard] " + text);
        }
    }

    /// <summary>
    /// Opens the phone's share sheet.
    /// </summary>
    public static class DataTransfer
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.Out.WriteLine("[share] " + request.Title + " | " + request.Subject + " | " + request.Text + " | " + request.Uri);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Text and a link to share.
    /// </summary>
    public class ShareTextRequest
    {
        public string Uri { get; set; }

        public string Subject { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// Keeps the screen on or lets it dim.
    /// </summary>
    public static class ScreenLock
    {
        public static void RequestActive()
        {
            Console.Out.WriteLine("[screenlock] active");
        }

        public static void RequestRelease()
        {
            Console.Out.WriteLine("[screenlock] released");
        }
    }

    /// <summary>
    /// Thrown when the phone lacks a feature.
    /// </summary>
    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
