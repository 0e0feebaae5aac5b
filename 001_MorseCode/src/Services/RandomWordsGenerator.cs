/*
 * Loads a word list from an embedded UTF-8 text resource, one word per line, and then hands out
 * words picked at random from it. Loading can keep only the words spelled entirely from an allowed
 * set of lowercase characters. The learning-level factory turns the level's item meanings into
 * that set and passes it to the character-set factory. That factory reads the resource and tests
 * each line with WordConsistsOfAllowedChars.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using MorseCode.Models;

namespace MorseCode.Services
{
    public class RandomWordsGenerator
    {
        public List<string> Words { get; private set; } = new List<string>();
        
        /// <summary>
        /// One Random per instance. Picks are independent, so repeated calls can return the same
        /// word.
        /// </summary>
        private Random random = new Random();

        public RandomWordsGenerator(List<string> words)
        {
            Words = words;
        }

        public static RandomWordsGenerator CreateFromTextFile(string fileName,
            SpecialCasesHandling specialCasesHandling, LearningLevel onlyWordsForThisLearningLevel = null)
        {
            HashSet<char> allowedChars = null;
            if (onlyWordsForThisLearningLevel != null)
            {
                // Only the first character of each lowercased, non-empty meaning is kept: meanings
                // "A", "B" and "CH" give {'a','b','c'}.
                allowedChars = new HashSet<char>(onlyWordsForThisLearningLevel.Items.Select(morseItem => morseItem.Meaning)
                    .Where(meaning => !string.IsNullOrEmpty(meaning)).Select(meaning => meaning.ToLowerLocalized(specialCasesHandling).First()).ToList());
            }
            return CreateFromTextFile(fileName, specialCasesHandling, allowedChars);
        }

        public static RandomWordsGenerator CreateFromTextFile(string fileName,
            SpecialCasesHandling specialCasesHandling, HashSet<char> wordsWithTheseCharsOnly = null)
        {
            Assembly assembly = typeof(RandomWordsGenerator).GetTypeInfo().Assembly;
            List<string> words = new List<string>();
            // The resource name is the fixed prefix plus fileName, so "en.txt" opens
            // "MorseCode.Data.Words.en.txt".
            using (Stream stream = assembly.GetManifestResourceStream("MorseCode.Data.Words." + fileName))
            {
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string word;
                    while ((word = reader.ReadLine()) != null)
                    {
                        // The test sees the line without diacritics, but the line as read, accents
                        // included, is what gets stored.
                        if (wordsWithTheseCharsOnly != null && !WordConsistsOfAllowedChars(word, specialCasesHandling, wordsWithTheseCharsOnly))
                        {
                            continue;
                        }
                        words.Add(word);
                    }
                }
            }
            return new RandomWordsGenerator(words);
        }

        /// <summary>
        /// Diacritics are stripped and the word lowercased before each character is looked up, so
        /// "Bába" becomes "baba" and passes for {'a','b'}. An empty line passes because the loop
        /// never runs.
        /// </summary>
        public static bool WordConsistsOfAllowedChars(string word, SpecialCasesHandling specialCasesHandling, HashSet<char> allowedLowercaseChars)
        {
            word = word.RemoveDiacritics().ToLowerLocalized(specialCasesHandling);
            for (int i = 0; i < word.Length; i++)
            {
                if (!allowedLowercaseChars.Contains(word[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public string GetWord()
        {
            // An empty list gives an empty string instead of indexing into the empty list.
            if (Words.Count == 0)
            {
                return string.Empty;
            }
            int index = random.Next(Words.Count);
            return Words[index];
        }

        /// <summary>
        /// Words are joined with separator, with none at the start or end: count 2 gives something
        /// like "one two". A count of zero or less gives an empty string.
        /// </summary>
        public string GetWords(int count, string separator = " ")
        {
            if (Words.Count == 0)
            {
                return string.Empty;
            }
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                if (builder.Length > 0)
                {
                    builder.Append(separator);
                }
                string word = GetWord();
                builder.Append(word);
            }
            return builder.ToString();
        }
    }
}
