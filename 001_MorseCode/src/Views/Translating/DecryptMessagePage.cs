/*
 * A password prompt for decryption, handing EnterPasswordPage its title, instruction, the sizes
 * 300×250 and 500×450, and the given previewer.
 */
using MorseCode.Resources;
using MorseCode.Services.SimpleCiphers;
using Xamarin.Forms;

namespace MorseCode.Views.Translating
{
    public class DecryptMessagePage : EnterPasswordPage
    {
        public DecryptMessagePage(DecryptMessagePreviewer preview)
            : base(Strings.DecryptText, Strings.EnterPasswordForDecryptionInstruction, new Size(300, 250), new Size(500, 450), messagePreviewer: preview)
        {
        }
    }
}
