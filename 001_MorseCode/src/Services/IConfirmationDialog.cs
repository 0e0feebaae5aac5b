using System.Threading.Tasks;

namespace MorseCode.Services
{
    /// <summary>
    ///     Modal dialog question which requires user interaction. At the moment we need dialogs
    ///     when the user wants to clear all gathered statistics data.
    /// </summary>
    /// <remarks>
    ///     Asks the user a question and returns a true or false value.
    /// </remarks>
    public interface IConfirmationDialog
    {
        /// <summary>
        ///     Displays a prompt with two buttons.
        /// </summary>
        /// <param name="title">Dialog title</param>
        /// <param name="text">Text</param>
        /// <returns>True if user pressed yes, false otherwise</returns>
        Task<bool> DisplayDialogAsync(string title, string text);

        /// <summary>
        /// Same prompt with custom button captions; the result is true for the yes button.
        /// </summary>
        Task<bool> DisplayDialogAsync(string title, string text, string yesButton, string noButton);
    }
}
