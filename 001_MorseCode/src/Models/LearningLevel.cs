/*
 * Base for a learning level: it holds the Morse items to drill, counts them per group and maps an
 * introduction type to its message, while subclasses supply the title, course membership and level
 * number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Resources;

namespace MorseCode.Models
{
    public abstract class LearningLevel
    {
        public List<MorseCodeItem> Items { get; set; } = new List<MorseCodeItem>();
        public List<MorseCodeItem> ItemsNewInThisLevel { get; set; } = new List<MorseCodeItem>();
        public List<MorseCodeItem> ItemsInAlllLevels { get; set; } = new List<MorseCodeItem>();

        public abstract string DisplayTitle { get; }

        public abstract bool IsPartOfCourse { get; }

        public abstract string CourseTypeIdentifier { get; }

        /// <summary>
        /// This count and the per-group counts below read Items only; ItemsNewInThisLevel and
        /// ItemsInAlllLevels do not affect them.
        /// </summary>
        public int ItemsCount => Items.Count;

        public int LettersCount => Items.Count(item => item.Group == MorseCodeGroup.Letter);

        public int NumbersCount => Items.Count(item => item.Group == MorseCodeGroup.Number);

        public int OtherCharactersCount => Items.Count(item => item.Group == MorseCodeGroup.Other);

        public LevelIntroduction LevelIntroductionMessageType { get; set; }

        public bool HasLevelIntroductionMessage => LevelIntroductionMessageType != LevelIntroduction.None;

        /// <summary>
        /// Only FirstLevelIntro maps to text; every other value returns an empty string.
        /// </summary>
        public string LevelIntroductionMessage
        {
            get
            {
                if (LevelIntroductionMessageType == LevelIntroduction.FirstLevelIntro)
                {
                    return Strings.FirstLevelIntro;
                }

                return string.Empty;
            }
        }

        public abstract int LevelNumber { get; set; }

        /// <summary>
        /// Shows DisplayTitle, so a standard level appears as its number.
        /// </summary>
        public override string ToString() => DisplayTitle;
    }
}
