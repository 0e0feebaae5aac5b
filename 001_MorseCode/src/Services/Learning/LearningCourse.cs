using MorseCode.Models;
using System.Collections.Generic;
using MorseCode.Resources;

namespace MorseCode.Services.Learning
{
    /// <summary>
    /// Holds the course levels in order. The list starts empty and is never null.
    /// </summary>
    public class LearningCourse
    {
        List<LearningLevel> _learningCourse = new List<LearningLevel>();
    }
}
