/*
 * SQLite table row storing one integer weight for one character, keyed by an auto-incremented Id.
 */
using SQLite;

namespace MorseCode.Models
{
    [Table("LearningCharactersWeighs")]
    public class LearningCharacterWeightDb
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Character { get; set; }
        public int Weight { get; set; }
    }
}
