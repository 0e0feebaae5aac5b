using Xamarin.Forms;

namespace MorseCode.Services
{
    /// <summary>
    ///     Interface hiding away the differences between the platforms regarding setting the color of the status bar.
    /// </summary>
    public interface IStatusBar
    {
        /// <summary>
        /// Text color is passed separately so it stays readable on the chosen background.
        /// </summary>
        void SetColor(Color backgroundColor, Color textColor);
    }
}
