/*
 * Builds its alphabet once from the given codes. It then shifts each alphabet character by the
 * index of the matching password character, forward to encrypt and backward to decrypt. Characters
 * are compared upper-cased and keep their case in the output.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MorseCode.Models;

namespace MorseCode.Services.SimpleCiphers
{
    /// <summary>
    /// Vigenère cipher over the single characters of the current Morse alphabet. Characters
    /// outside the alphabet are kept as they are and don't use up the password.
    /// </summary>
    public class VigenereCipher
    {
        private readonly List<string> alphabet;

        public VigenereCipher(List<MorseCodeItem> codes)
        {
            // The order follows the codes list; after upper-casing, Distinct keeps the first of
            // any duplicates.
            alphabet = codes
                .Where(code => !code.Hidden && code.Meaning?.Length == 1)
                .Select(code => code.Meaning.ToUpperInvariant())
                .Distinct()
                .ToList();
        }

        public string Encrypt(string text, string password)
        {
            return Shift(text, password, 1);
        }

        public string Decrypt(string text, string password)
        {
            return Shift(text, password, -1);
        }

        private string Shift(string text, string password, int direction)
        {
            // Password characters outside the alphabet are dropped; with no usable key or an empty
            // alphabet, the text comes back unchanged.
            var keys = password.Select(c => alphabet.IndexOf(char.ToUpperInvariant(c).ToString())).Where(i => i >= 0).ToList();
            if (keys.Count == 0 || alphabet.Count == 0)
            {
                return text;
            }

            var result = new StringBuilder(text.Length);
            // keyPosition advances only on alphabet characters, so spaces and separators don't use
            // up the password.
            int keyPosition = 0;
            foreach (char c in text)
            {
                int index = alphabet.IndexOf(char.ToUpperInvariant(c).ToString());
                if (index < 0)
                {
                    result.Append(c);
                    continue;
                }

                int shifted = (index + direction * keys[keyPosition++ % keys.Count]) % alphabet.Count;
                // Adding the count wraps negative decryption results: with 26 letters, index 2 and
                // key 5 give -3, then 23.
                string letter = alphabet[(shifted + alphabet.Count) % alphabet.Count];
                result.Append(char.IsLower(c) ? letter.ToLowerInvariant() : letter);
            }
            return result.ToString();
        }
    }
}
