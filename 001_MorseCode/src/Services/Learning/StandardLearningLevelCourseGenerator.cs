using MorseCode.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MorseCode.Services.Learning
{
    /// <summary>
    /// Builds a progressive course: level 1 holds the first two characters in learning order, and
    /// each later level adds one more.
    /// </summary>
    public class StandardLearningLevelCourseGenerator
    {

        // morse code list, data for course
        private List<MorseCodeItem> morseCodesList;

        // orderd morse codes in learning order
        private List<MorseCodeItem> morseCodesListInLearningOrder;

        public List<MorseCodeItem> MorseCodesList
        {
            get => morseCodesList;
            set
            {
                morseCodesList = value;
                // The learning order is cached here, so changing items inside the existing list
                // without reassigning the property leaves the cache stale.
                morseCodesListInLearningOrder = GetOrderedMorseCodesList();
            }
        }

        public int FirstLevel
        {
            get => 1;
        }

        public int LastLevel
        {
            get
            {
                // With two or fewer items the whole alphabet fits in level 1.
                if (MorseCodesList == null || MorseCodesList.Count <= 2) return 1;

                // Example: 26 letters give levels 1 through 25, since the first level takes two
                // characters.
                return MorseCodesList.Count - 2 + FirstLevel;
            }
        }

        public LearningLevel CreateLevel(int level)
        {
            // Requests above the last level are clamped to it. Values below 1 are not clamped.
            if (level > LastLevel) level = LastLevel;

            LevelIntroduction levelIntroductionMessageType = level == 1 ? LevelIntroduction.FirstLevelIntro : LevelIntroduction.None;

            return new StandardLearningLevel
            {
                LevelNumber = level,
                LevelIntroductionMessageType = levelIntroductionMessageType,
                Items = GetMorseCodeItemsForStandardLevel(level),
                ItemsNewInThisLevel = GetNewelyAddedMorseCodeItemsForStandardLevel(level),
                ItemsInAlllLevels = MorseCodesList
            };
        }

        /// <summary>
        /// Returns the same instance when there is nothing to advance to, so callers can compare
        /// references to detect the end.
        /// </summary>
        public LearningLevel GetNextLevel(LearningLevel currentLevel)
        {
            // if this level is not part of the course, return the current level
            if (!LevelIsPartOfThisCourse(currentLevel))
                return currentLevel;

            int levelNumber = currentLevel.LevelNumber;

            // there is no next level to the last one
            if (levelNumber >= LastLevel) 
                return currentLevel;

            // return next level
            return CreateLevel(levelNumber + 1);
        }

        public LearningLevel GetPreviousLevel(LearningLevel currentLevel)
        {
            // if this level is not part of the course, return the current level
            if (!LevelIsPartOfThisCourse(currentLevel))
                return currentLevel;

            int levelNumber = currentLevel.LevelNumber;

            // there is no previous level to the first one
            if (levelNumber <= FirstLevel)
                return currentLevel;

            // return previous level
            return CreateLevel(levelNumber - 1);
        }

        /// <summary>
        /// Gets morse code items for the given level. The level number is 1 based
        /// </summary>
        /// <param name="level"></param>
        private List<MorseCodeItem> GetMorseCodeItemsForStandardLevel(int level)
        {
            // Example: level 3 takes 3 + 2 - 1 = 4 items. Level 0 would take 1, and negative
            // levels take none.
            if (level > LastLevel) level = LastLevel;

            // the first level has two characters and every next level adds one character.
            // The characters list begins with E, T. First level is number 1. So the count of characters is level number + 2 characters of the first level - first level number
            int takeCount = level + 2 - FirstLevel;

            // order of characters is always in the same order for the same items, created by GetOrderedMorseCodesList(). 
            // So we can just take characters from the beginning until the items are taken
            return morseCodesListInLearningOrder.Take(takeCount).ToList();
        }

        /// <summary>
        /// Gets only newly added items which was not present in the previous level
        /// </summary>
        private List<MorseCodeItem> GetNewelyAddedMorseCodeItemsForStandardLevel(int level)
        {
            // get all items for this level (so normal getter will secure that level is not bigger than the last one
            var allItemsInThisLevel = GetMorseCodeItemsForStandardLevel(level);

            // every level has only one new item (morse code) except the first level, which has two new items
            if (level <= FirstLevel) return allItemsInThisLevel;
            // Relies on the learning order being stable, so the last item of this level is exactly
            // the one missing from the previous level.
            return new List<MorseCodeItem> { allItemsInThisLevel.Last() };
        }

        /// <summary>
        /// Orders given MorseCodeList to standard level course order
        /// Standard order is:
        /// level 1: E, T
        /// level 2: A
        /// level 3: I
        /// level 4: N
        /// level 5: M
        /// level 6: S
        /// level 7: O
        /// level 8: H
        /// level 9: R
        /// level 10: D
        /// level 11: L
        /// level 12: C
        /// level 13: U
        /// level 14: P
        /// level 15: F
        /// level 16: W
        /// level 17: Y
        /// level 18: K
        /// level 19: V
        /// level 20: J
        /// level 21: B
        /// level 22: Q
        /// level 23: G
        /// level 24: X
        /// level 25: Z
        /// 
        /// Letters are sorted by morse code length and within the same length in these groups:
        /// * Code with all dots or all dashes
        /// * Code which is symetric, like "-.-." 
        /// * Others, with more dots first
        /// then all digits in their original order
        /// then other morse codes in their original order
        /// </summary>
        private List<MorseCodeItem> GetOrderedMorseCodesList()
        {
            // Throws if MorseCodesList is null. It is only called from the setter, which therefore
            // must never be given null.
            var returnList = new List<MorseCodeItem>(MorseCodesList.Count);

            // create ordered list for letters
            // first of all items with all dots, all dashes, symetric items, but in every group items must be sorted by morse code length
            var ordererLettersGroup =
            MorseCodesList.Where(item => item.Group == MorseCodeGroup.Letter).OrderBy(item => item.MorseCode.Length) // first of all sort by morse code length to ensure that all characters with the same length will be located together
            .ThenByDescending(item => HasOnlyDotsOrOnlyDashes(item.MorseCode)) // all morse codes with all dots or all dashes are sorted first. Bool is returned, when true - it will be first
            .ThenByDescending(item => IsSymetric(item.MorseCode)) // all symetric morse codes are sorted first. Bool is returned, when true - it will be first
            .ThenByDescending( // other items are sorted by counts of dots (so all symetric morse codes will be first, then all codes with maximum dots, etc., etc.)
                item => item.MorseCode.Count(symbol => symbol == '.'));

            // create ordered joint list other groups which are not ordered (numbers, other symbols)
            var numbersGroup = MorseCodesList.Where(item => item.Group == MorseCodeGroup.Number);
            // Items in any other group value are dropped from the course.
            var otherGroup = MorseCodesList.Where(item => item.Group == MorseCodeGroup.Other);

            // merge both list in indicated order
            returnList.AddRange(ordererLettersGroup);
            returnList.AddRange(numbersGroup);
            returnList.AddRange(otherGroup);

            return returnList;
        }

        /// <summary>
        /// Checks if the morse code has all dots or all dashes.
        /// </summary>
        private bool HasOnlyDotsOrOnlyDashes(string code)
        {
            // Empty and single-symbol codes count as uniform, so E and T sort ahead of everything
            // else at length 1.
            if (code.Length <= 1) return true;

            bool allDots = true;
            bool allDashes = true;

            for (int i = 0; i < code.Length; i++)
            {
                // Any character other than '.' or '-' clears both flags.
                if (code[i] != '.') allDots = false;
                if (code[i] != '-') allDashes = false;

                // if there is a dot or a dash and earlier was something else, it means that this is not all dots nor all dashes
                if (!allDots && !allDashes) return false;
            }

            return true;
        }

        private bool IsSymetric(string code)
        {
            // Only the first half is compared with the mirrored second half. For odd lengths the
            // middle symbol is never checked.
            if (code.Length <= 1) return true;

            // run for half of the string
            for (int i = 0; i < code.Length / 2; i++)
            {
                // compare the first char with the last one, the second one with the last but one, etc. (increasing one and decreasing the other)
                if (code[i] != code[code.Length - i - 1])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Levels from other course generators are rejected by type, and navigation then returns
        /// them unchanged.
        /// </summary>
        public bool LevelIsPartOfThisCourse(LearningLevel level)
        {
            return level is StandardLearningLevel;
        }
    }
}
