using MorseCode.Models;

namespace MorseCode.Services.LinguisticTools
{
    public static class GreekTools
    {
        // ‘σ’ (sigma), is represented by two graphical forms in lowercase: 
        // ς is used at the end of a word, σ elsewhere
        // https://en.wikipedia.org/wiki/Greek_alphabet#Greek_alphabet
        public static TranslationResult HandleDifferentFormsOfLowercaseSigma(string text)
        {
            var translation = new TranslationResultBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == 'σ')
                {
                    // The end-of-text check runs first, so text[i+1] is never read past the end.
                    if (i == text.Length -1  || !char.IsLetterOrDigit(text[i+1]))
                    {
                        // σ is last letter of word
                        translation.AppendTranslation('ς', 1);
                    }
                    else
                    {
                        translation.AppendTranslation(text[i], 1);
                    }
                }
                else
                {
                    translation.AppendTranslation(text[i], 1);
                }
            }

            return translation.GetTranslation();
        }
    }
}
