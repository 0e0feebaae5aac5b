/*
 * Holds Unicode dot and dash glyphs for display; the font lookup always returns null.
 */
namespace MorseCode
{
    public class FontTools
    {
        // these are unicode charactes
        public static string DotForDisplay = "·";
        public static string DashForDisplay = "−";

        public static string GetSuitableFontFamily(bool containsOnlyMorseCode, bool isEditedTextEmpty = false)
        {
            return null;
        }
    }
}
