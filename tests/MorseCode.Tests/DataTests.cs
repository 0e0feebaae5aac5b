/*
 * Checks the data files and translation services: text in several alphabets goes to Morse and
 * back, unknown input becomes "?", a Q code gets its meaning inserted into a translation, random
 * words come from a word list, and every Morse and Q code version loads a non-empty list.
 */
using System.Linq;
using System.Threading.Tasks;
using MorseCode.Models;
using MorseCode.Services;
using Xunit;

namespace MorseCode.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Builds both translators from one version so they share its code list. Each direction
        /// takes its own before and after transformations from the version, and only the translator
        /// to Morse gets the diacritics option.
        /// </summary>
        private static async Task<(TranslationToMorseService toMorse, TranslationFromMorseService fromMorse)> TranslatorsFor(string fileName)
        {
            var version = new MorseCodeVersionsService().GetVersionByFileName(fileName);
            var codes = await new MorseCodesListService().GetAllCodesAsync(version);
            var toMorse = new TranslationToMorseService
            {
                MorseCodesList = codes,
                TransformationBeforeTranslation = version.BeforeTranslationToMorse,
                TransformationAfterTranslation = version.AfterTranslationToMorse,
                RemoveDiacriticsOption = version.RemoveDiacriticsOption
            };
            var fromMorse = new TranslationFromMorseService
            {
                MorseCodesList = codes,
                TransformationBeforeTranslation = version.BeforeTranslationFromMorse,
                TransformationAfterTranslation = version.AfterTranslationFromMorse
            };
            return (toMorse, fromMorse);
        }

        [Fact]
        public async Task InternationalTextGoesToMorseAndBack()
        {
            var (toMorse, fromMorse) = await TranslatorsFor("MorseInternational.json");

            var morse = toMorse.Translate("Hi at 5").TranslatedText;

            Assert.Equal("..../..//.-/-//.....", morse);
            // Case is ignored because Morse carries no letter case.
            Assert.Equal("Hi at 5", fromMorse.Translate(morse).TranslatedText, ignoreCase: true);
        }

        /// <summary>
        /// Each alphabet uses its own transformations; a "?" in the Morse output would mean a
        /// character without a code.
        /// </summary>
        [Theory]
        [InlineData("MorseKorean.json", "안녕하세요")]
        [InlineData("MorseJapanese.json", "コンニチハ")]
        [InlineData("MorseArabic.json", "مرحبا")]
        [InlineData("MorseGreek.json", "σοφος")]
        [InlineData("MorseRussian.json", "привет")]
        public async Task EachAlphabetWithItsOwnPathGoesThereAndBack(string fileName, string text)
        {
            var (toMorse, fromMorse) = await TranslatorsFor(fileName);

            var morse = toMorse.Translate(text).TranslatedText;

            Assert.DoesNotContain("?", morse);
            Assert.Equal(text, fromMorse.Translate(morse).TranslatedText, ignoreCase: true);
        }

        [Fact]
        public async Task UnknownCharacterAndCodeGiveTheUnknownMark()
        {
            var (toMorse, fromMorse) = await TranslatorsFor("MorseInternational.json");

            // € has no code here and becomes "?" between the letter separators; nine dots match no
            // letter and come back as "?".
            Assert.Equal("../?/.", toMorse.Translate("I€E").TranslatedText);
            Assert.Equal("E?E", fromMorse.Translate("./........./.").TranslatedText, ignoreCase: true);
        }

        [Fact]
        public async Task QCodeGetsItsMeaning()
        {
            var version = new QCodesVersionsService().GetSuitableVersionForLanguage("en");
            var translator = new QCodesTranslator { QCodesList = await new QCodesListService().GetAllCodesAsync(version) };
            // One index per character of "qth"; the translator must replace it with the upper-case
            // code followed by its meaning in brackets.
            var translation = new TranslationResult { TranslatedText = "qth", TranslatedTextCharactersIndices = new[] { 0, 1, 2 } };

            translator.AddQCodesMeaningsIntoTranslationResult(translation);

            var qth = translator.QCodesList.Single(q => q.Code == "QTH");
            Assert.Equal("QTH (" + qth.Meaning + ")", translation.TranslatedText);
        }

        [Fact]
        public void WordsAreDrawnFromTheList()
        {
            // The null level is cast so the call resolves to the overload taking a LearningLevel.
            var generator = RandomWordsGenerator.CreateFromTextFile("EnglishWords.txt", SpecialCasesHandling.None, (LearningLevel)null);

            // Five words joined by single spaces, each of which must be in the loaded list.
            var words = generator.GetWords(5).Split(' ');

            Assert.Equal(5, words.Length);
            Assert.All(words, word => Assert.Contains(word, generator.Words));
        }

        [Fact]
        public async Task EveryVersionLoads()
        {
            foreach (var version in new MorseCodeVersionsService().All)
            {
                Assert.NotEmpty(await new MorseCodesListService().GetAllCodesAsync(version));
            }
            foreach (var version in new QCodesVersionsService().All)
            {
                Assert.NotEmpty(await new QCodesListService().GetAllCodesAsync(version));
            }
        }
    }
}
