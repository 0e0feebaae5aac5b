using Xamarin.Forms;

namespace MorseCode.Views
{
    /// <summary>
    /// What the Morse keyboards do to a text field whose renderer has not put the cursor calls in place.
    /// </summary>
    internal static class InputViewTextEditing
    {
        public static void AppendText(InputView view, string text) => view.Text = (view.Text ?? string.Empty) + text;

        public static void DeleteLastChar(InputView view)
        {
            if (!string.IsNullOrEmpty(view.Text))
            {
                view.Text = view.Text.Substring(0, view.Text.Length - 1);
            }
        }
    }
}
