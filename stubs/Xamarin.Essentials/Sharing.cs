// Stand-in for Xamarin.Essentials.Clipboard, Share, Email and Launcher: what the phone would do is printed
// as a device line.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public static class Clipboard
    {
        private static string text;

        public static bool HasText => !string.IsNullOrEmpty(text);

        public static Task<string> GetTextAsync()
        {
            return Task.FromResult(text);
        }

        public static Task SetTextAsync(string text)
        {
            Clipboard.text = text;
            Phone.Print("[clipboard] " + text);
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(string text)
        {
            Phone.Print("[share] " + text);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        /// <summary>
        /// Email goes out as an [open] mailto: line through Launcher here; Xamarin.Essentials opens
        /// the mail composer.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            return Launcher.OpenAsync("mailto:" + string.Join(",", message.To ?? new List<string>())
                + "?subject=" + Uri.EscapeDataString(message.Subject ?? string.Empty));
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Phone.Print("[open] " + uri);
            return Task.CompletedTask;
        }
    }
}
