/*
 * Converts in both directions between stored character weight rows and the in-memory
 * WeightsForCharactersDictionary used by the learning service.
 */
using System.Collections.Generic;
using MorseCode.Services.Learning;

namespace MorseCode.Models
{
    public static class LearningCharacterWeightExtension
    {
        public static WeightsForCharactersDictionary ToModel(this List<LearningCharacterWeightDb> list)
        {
            var result = new WeightsForCharactersDictionary();

            foreach (var item in list)
            {
                // Skips later rows whose character is already present, so when the table holds
                // duplicates the first weight read wins.
                if (!result.ContainsKey(item.Character))
                {
                    result.Add(item.Character, item.Weight);
                }
            }

            return result;
        }

        public static List<LearningCharacterWeightDb> ToDatabase(this WeightsForCharactersDictionary characterWeightDictionary)
        {
            var result = new List<LearningCharacterWeightDb>();

            foreach (var item in characterWeightDictionary.Keys)
            {
                var weight = characterWeightDictionary[item];

                // New rows carry no Id of their own, and their order follows the enumeration of
                // the dictionary's keys.
                result.Add(new LearningCharacterWeightDb { Character = item, Weight = weight });
            }

            return result;
        }
    }
}
