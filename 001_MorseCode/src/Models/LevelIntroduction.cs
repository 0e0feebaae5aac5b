/*
 * Values naming a level introduction: None, or the first level's intro.
 */
namespace MorseCode.Models
{
    public enum LevelIntroduction
    {
        None,

        FirstLevelIntro
    }
}
