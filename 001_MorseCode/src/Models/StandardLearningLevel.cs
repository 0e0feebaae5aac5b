/*
 * A course level identified by its number, which is also its display title and starts at 1.
 */
namespace MorseCode.Models
{
    // Level with given number
    public class StandardLearningLevel : LearningLevel
    {
        public override string DisplayTitle => LevelNumber.ToString();
        public override bool IsPartOfCourse => true;
        public override string CourseTypeIdentifier => "Standard";

        public override int LevelNumber { get; set; } = 1;
    }
}
