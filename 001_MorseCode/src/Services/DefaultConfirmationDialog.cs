/*
 * Asks yes/no questions through a platform alert and returns true when the first (yes) button is
 * chosen; the short overload uses the localized Yes and No titles.
 */
using System.Threading.Tasks;
using MorseCode.Resources;
using Xamarin.Forms;

namespace MorseCode.Services
{
    /// <summary>
    /// Asks through the current page's alert.
    /// </summary>
    public class DefaultConfirmationDialog : IConfirmationDialog
    {
        public Task<bool> DisplayDialogAsync(string title, string text)
        {
            return DisplayDialogAsync(title, text, Strings.Yes, Strings.No);
        }

        public Task<bool> DisplayDialogAsync(string title, string text, string yesButton, string noButton)
        {
            // Inside a Shell the alert goes to the page on screen, otherwise to the application's
            // main page.
            var page = Shell.Current?.CurrentPage ?? Application.Current.MainPage;
            return page.DisplayAlert(title, text, yesButton, noButton);
        }
    }
}
