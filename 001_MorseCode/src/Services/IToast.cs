namespace MorseCode.Services
{
    /// <summary>
    ///     Toast interface encapsulatig display a visual message to the user.
    /// </summary>
    public interface IToast
    {
        /// <summary>
        /// Short toast when false, long toast otherwise.
        /// </summary>
        void Show(string text, bool longToast = true);
    }
}
