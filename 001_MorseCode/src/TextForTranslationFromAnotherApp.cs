/*
 * Process-wide holder for incoming text; clearing sets it to null, so HasTextForTranslation
 * becomes false.
 */
namespace MorseCode
{
    public static class TextForTranslationFromAnotherApp
    {
        public static string Text { get; set; }
        public static bool HasTextForTranslation => !string.IsNullOrEmpty(Text);

        public static void ClearTextAsTranslated()
        {
            Text = null;
        }
    }
}
