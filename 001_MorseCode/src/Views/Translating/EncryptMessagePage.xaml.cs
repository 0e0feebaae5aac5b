/*
 * Sets up the shared password-entry page for encryption, passing encryption texts, two sizes and a
 * cipher info address chosen from the current language.
 */
using MorseCode.Resources;
using MorseCode.Services;
using Xamarin.Forms;

namespace MorseCode.Views.Translating
{
    public class EncryptMessagePage : EnterPasswordPage
    {
        public EncryptMessagePage()
            : base(Strings.EncryptText, Strings.EnterPasswordForEncryptionInstruction, new Size(300, 250), new Size(500, 450), Strings.InfoAboutVigenereCipher, GetInfoLinkUrl())
        {
        }

        private static string GetInfoLinkUrl()
        {
            LanguageSelectorService languageSelector = new LanguageSelectorService();

            string languageCode = languageSelector.GetCurrentLanguage(true).Code;

            // Slovak uses the same target as Czech, and every other code, including an
            // unrecognised one, falls through to the second address.
            bool isCzech = languageCode == "cs";
            bool isSlovak = languageCode == "sk";

            return isCzech || isSlovak
                ? "https://morsecode.example/cs/about/vigenerova-sifra/"
                : "https://morsecode.example/about/vigenere-cipher/";
        }
    }
}
