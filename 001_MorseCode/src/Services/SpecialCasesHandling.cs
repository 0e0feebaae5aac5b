namespace MorseCode.Services
{
    /// <summary>
    ///     Specifies special cases in expanding characters with diacritics to characters without diacritics.
    /// </summary>
    public enum SpecialCasesHandling
    {
        /// <summary>
        /// Default case with no language specific handling.
        /// </summary>
        None,

        /// <summary>
        ///     Converts 'i' to latin capital letter dotted i '&#x130;' which gets converted by
        ///     <see cref="System.Globalization.NormalizationForm.FormC" /> to 'i' with a unicode explicit dot above accent,
        ///     but we want somehow to preserve it.
        /// </summary>
        Turkish,

        /// <summary>
        ///     Characters with diacritics are compared without them.
        /// </summary>
        IgnoreAccents
    }
}
