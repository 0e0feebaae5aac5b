namespace MorseCode.Models.Sounds
{
    /// <summary>
    /// modifies another sound
    /// </summary>
    public abstract class SoundEffect : Sound
    {
        /// <summary>
        /// The sound this effect reads from; its length and rate are copied over in the
        /// constructors.
        /// </summary>
        public Sound OriginalSound { get; protected set; }
    }
}
