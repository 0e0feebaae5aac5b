/*
 * Reads the stored application settings and turns them into Morse code version, learning level and
 * Q-code objects. The static helpers take an optional settings object; when it is null they build
 * a new ApplicationSettings over a new SettingsRepository, so callers can pass their own or use
 * the stored one. EnsureMorseCodeVersionIsSet needs to run before GetMorseCodeVersionFromSettings,
 * because the latter looks up a version by the stored file name. The instance methods chain that
 * version lookup into an asynchronous load of the code list, filter it, and wrap the result in a
 * LearningLevelsService.
 */
using MorseCode.Models;
using MorseCode.Services;
using MorseCode.Services.Learning;
using MorseCode.Services.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode
{
    public class MorseCodeVersionHelper
    {
        public static void EnsureMorseCodeVersionIsSet(IApplicationSettings settings)
        {
            // This writes only when no file name is stored yet, so an existing choice is never
            // overwritten. The default comes from the current UI culture, not from the
            // LanguageCode setting.
            if (string.IsNullOrEmpty(settings.MorseCodeVersionJsonFileName))
            {
                var currentCulture = CultureInfo.CurrentUICulture;
                var versionService = new MorseCodeVersionsService();
                var version = versionService.GetDefaultVersionForLanguage(currentCulture);
                settings.MorseCodeVersionJsonFileName = version.FileName;
            }
        }

        public static MorseCodeVersion GetMorseCodeVersionFromSettings(IApplicationSettings settings = null)
        {
            settings ??= GetSettings();
            var versionService = new MorseCodeVersionsService();

            return versionService.GetVersionByFileName(settings.MorseCodeVersionJsonFileName);
        }

        public async Task<LearningLevelsService> GetMorseCodeLevelsLearningServiceFromSettings(IApplicationSettings settings = null)
        {
            var currentlyUsedMorseCodeVersion = GetMorseCodeVersionFromSettings();
            var morseCodesAvailableForLearning = await GetAllMorseCodesAvaliableForLearning(currentlyUsedMorseCodeVersion).ConfigureAwait(false);

            return new LearningLevelsService
            {
                MorseCodesList = morseCodesAvailableForLearning
            };
        }

        public async Task<List<MorseCodeItem>> GetAllMorseCodesAvaliableForLearning(MorseCodeVersion currentlyUsedMorseCodeVersion)
        {
            var service = new MorseCodesListService();
            var codes = await service.GetAllCodesAsync(currentlyUsedMorseCodeVersion).ConfigureAwait(false);
            // A code is kept only if it is visible, enabled for learning, official and
            // unambiguous; all four conditions must hold.
            return codes.Where(code => code.Hidden == false && code.EnabledForLearning && code.IsUnofficial == false && code.IsAmbiguous == false).ToList();
        }

        public static LearningLevel GetCurrentLearningLevelFromSettings(LearningLevelsService learningLevelsService, IApplicationSettings settings = null)
        {
            settings ??= GetSettings();
            var learningLevelCustomCharacters = settings.LearningLevelCustomCharacters;

            // A non-empty custom character list takes priority. If the service reports the
            // resulting level as invalid, the standard level for LearningLevelNumber is used
            // instead, just as when there is no custom list.
            if (learningLevelCustomCharacters != null && learningLevelCustomCharacters.Count > 0)
            {
                var customLearningLevel = learningLevelsService.CreateCustomLevel(learningLevelCustomCharacters);

                if (customLearningLevel.IsValid)
                {
                    return customLearningLevel;
                }

                return learningLevelsService.CreateStandardLevel(settings.LearningLevelNumber);
            }
            else
            {
                return learningLevelsService.CreateStandardLevel(settings.LearningLevelNumber);
            }
        }

        public static QCodesVersion GetQCodesVersionFromSettings(IApplicationSettings settings = null)
        {
            settings ??= GetSettings();
            var versionService = new QCodesVersionsService();

            // Unlike the Morse code version, the Q-code version is chosen from the stored
            // LanguageCode.
            return versionService.GetSuitableVersionForLanguage(settings.LanguageCode);
        }

        private static ApplicationSettings GetSettings()
        {
            return new ApplicationSettings(new SettingsRepository());
        }
    }
}
