/*
 * Direction of a learning question: text to Morse, or Morse to text.
 */
namespace MorseCode.Models
{
    public enum QuestionType
    {
        TextToMorse,

        MorseToText
    }
}
