namespace MorseCode.Models
{
    // In app, there are multiple languages for which the app exists and multiple translation to
    // morse code versions (code tables, alphabets) usually related to certain language (but most are universal).
    // For example, there is code table for Russian or French language.
    public class QCodesVersion
    {
        public string FileName { get; set; }

        public string Language { get; set; }

        public override string ToString() => FileName;
    }
}
