namespace MorseCode.Services
{
    public class FileLoaderOptions
    {
        public int? ShowWarningForTextsLongerThan { get; set; }

        public string LongTextWarningTitle { get; set; }

        /// <summary>
        /// Format string, {0} is the size of the file in bytes.
        /// </summary>
        public string LongTextWarningMessage { get; set; }

        public string LongTextWarningOkButtonTitle { get; set; }

        public string LongTextWarningCancelButtonTitle { get; set; }
    }
}
