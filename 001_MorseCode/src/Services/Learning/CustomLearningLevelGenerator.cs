using MorseCode.Models;
using System.Collections.Generic;
using System.Linq;

namespace MorseCode.Services.Learning
{
    /// <summary>
    /// Builds a practice level from characters the learner picks. MorseCodesList must be set before
    /// either overload is called.
    /// </summary>
    public class CustomLearningLevelGenerator
    {
        public List<MorseCodeItem> MorseCodesList { get; set; }

        public CustomLearningLevel CreateCustomLevel(List<MorseCodeItem> items)
        {
            var itemsMeaningInAvailableLetters = new List<MorseCodeItem>();
            foreach (var item in items)
            {
                if (MorseCodesList.Any(code => code.MorseCode == item.MorseCode))
                {
                    itemsMeaningInAvailableLetters.Add(item);
                }
            }

            // The given items that match a known code become both the whole level and its new items. All known codes are
            // offered as the full set.
            return new CustomLearningLevel
            {
                Items = itemsMeaningInAvailableLetters,
                ItemsNewInThisLevel = itemsMeaningInAvailableLetters,
                ItemsInAlllLevels = MorseCodesList
            };
        }

        public CustomLearningLevel CreateCustomLevel(List<string> itemsMeanings)
        {
            // Meanings are matched without regard to case. Items come out in the order of
            // MorseCodesList, not in the order of itemsMeanings.
            var items = MorseCodesList?.Where(code => itemsMeanings.Contains(code.Meaning, System.StringComparer.OrdinalIgnoreCase))
                .ToList();

            return CreateCustomLevel(items);

        }
    }
}
