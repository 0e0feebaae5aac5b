using MorseCode.Resources;

namespace MorseCode.Models
{
    // Level for learning one set of characters - not part of whole course (levels)
    public class CustomLearningLevel : LearningLevel
    {
        public override string DisplayTitle => Strings.CustomLevelShort;
        public override bool IsPartOfCourse => false;
        public override string CourseTypeIdentifier => string.Empty;

        /// <summary>
        /// A custom level needs at least two characters to be usable, so a single-character set is
        /// invalid.
        /// </summary>
        public bool IsValid => ItemsCount >= 2;
        /// <summary>
        /// Always reports level 1 and ignores any assigned value, because a custom level has no
        /// place in a course.
        /// </summary>
        public override int LevelNumber { get => 1; set { } }
    }
}
