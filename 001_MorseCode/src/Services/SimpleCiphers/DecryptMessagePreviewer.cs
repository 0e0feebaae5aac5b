/*
 * Decrypts only the first 100 characters of a stored message for a live preview, using the same
 * VigenereCipher as the full decryption.
 */
namespace MorseCode.Services.SimpleCiphers
{
    /// <summary>
    /// Shows the start of the decrypted message while the password is typed.
    /// </summary>
    public class DecryptMessagePreviewer
    {
        private const int PreviewLength = 100;

        private readonly string encryptedText;
        private readonly VigenereCipher cipher;

        private DecryptMessagePreviewer(string encryptedText, VigenereCipher cipher)
        {
            this.encryptedText = encryptedText;
            this.cipher = cipher;
        }

        public static DecryptMessagePreviewer CreatePreviewer(string encryptedText, VigenereCipher cipher)
        {
            return new DecryptMessagePreviewer(encryptedText, cipher);
        }

        /// <summary>
        /// A null or empty message has no preview; GetPreview needs a non-null text.
        /// </summary>
        public bool CanGetPreview => !string.IsNullOrEmpty(encryptedText);

        public string GetPreview(string password)
        {
            // Key positions count from the start of the text, so the preview matches the start of
            // the full decryption; the appended ellipsis stays as it is unless the alphabet holds
            // it.
            var text = encryptedText.Length > PreviewLength ? encryptedText.Substring(0, PreviewLength) + "…" : encryptedText;
            return cipher.Decrypt(text, password);
        }
    }
}
