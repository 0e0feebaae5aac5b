/*
 * Acts as a front end over two level generators. It keeps the Morse code list in step across both
 * generators, creates standard course levels and custom levels (from item meanings or from items),
 * and moves to the next or previous level only for levels that belong to the course. LevelsEquals
 * compares two levels by content rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MorseCode.Models;

namespace MorseCode.Services.Learning
{
    public class LearningLevelsService
    {
        List<MorseCodeItem> morseCodesList;
        public List<MorseCodeItem> MorseCodesList
        {
            get { return morseCodesList; }
            // Setting the list pushes the same reference into both generators. Assigning the field
            // directly would leave the generators holding the old list.
            set
            {
                morseCodesList = value;
                standardLearningLevelGenerator.MorseCodesList = value;
                customLearningLevelGenerator.MorseCodesList = value;
            }
        }

        public int FirstLevel => standardLearningLevelGenerator.FirstLevel;
        public int LastLevel => standardLearningLevelGenerator.LastLevel;

        /// <summary>
        /// The cast throws InvalidCastException if the generator returns a level that is not a
        /// StandardLearningLevel.
        /// </summary>
        public StandardLearningLevel CreateStandardLevel(int level) => (StandardLearningLevel)standardLearningLevelGenerator.CreateLevel(level);

        public CustomLearningLevel CreateCustomLevel(List<string> itemsMeanings) => customLearningLevelGenerator.CreateCustomLevel(itemsMeanings);

        public CustomLearningLevel CreateCustomLevel(List<MorseCodeItem> items) => customLearningLevelGenerator.CreateCustomLevel(items);

        /// <summary>
        /// A null level comes back as null, and a level whose IsPartOfCourse is false is returned
        /// unchanged. Course levels are cast to StandardLearningLevel and passed to the standard
        /// generator, which GetPreviousLevel below also relies on.
        /// </summary>
        public LearningLevel GetNextLevel(LearningLevel currentLevel)
        {
            if (currentLevel == null)
                return currentLevel;

            if (currentLevel.IsPartOfCourse)
                return standardLearningLevelGenerator.GetNextLevel((StandardLearningLevel)currentLevel);

            return currentLevel;
        }

        public LearningLevel GetPreviousLevel(LearningLevel currentLevel)
        {
            if (currentLevel == null)
                return currentLevel;

            if (currentLevel.IsPartOfCourse)
                return standardLearningLevelGenerator.GetPreviousLevel((StandardLearningLevel)currentLevel);

            return currentLevel;
        }

        /// <summary>
        /// Two nulls, or the same instance, count as equal, while exactly one null does not.
        /// Otherwise the course type, the level number and both item lists must match, with each
        /// list compared element by element in the same order.
        /// </summary>
        public static bool LevelsEquals(LearningLevel a, LearningLevel b)
        {
            if (ReferenceEquals(a, b))
                return true;

            if (ReferenceEquals(a, null) && b is object)
                return false;

            if (a is object && ReferenceEquals(b, null))
                return false;

            if (a.CourseTypeIdentifier != b.CourseTypeIdentifier)
                return false;

            if (a.LevelNumber != b.LevelNumber)
                return false;

            if (!a.Items.SequenceEqual(b.Items))
                return false;

            if (!a.ItemsNewInThisLevel.SequenceEqual(b.ItemsNewInThisLevel))
                return false;

            return true;
        }

        StandardLearningLevelCourseGenerator standardLearningLevelGenerator = new StandardLearningLevelCourseGenerator();
        CustomLearningLevelGenerator customLearningLevelGenerator = new CustomLearningLevelGenerator();

        readonly LearningCourse learningCourse = new LearningCourse();
    }
}
