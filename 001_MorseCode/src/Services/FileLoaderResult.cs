/*
 * Reports how a file load ended: one of four outcomes and, on success, the file text.
 */
namespace MorseCode.Services
{
    public class FileLoaderResult
    {
        public enum ResultType
        {
            Ok,
            Error,
            Cancel,
            CanceledWrongFileTypeSelected
        }

        public FileLoaderResult(ResultType result)
        {
            Result = result;
        }

        /// <summary>
        /// Only this factory fills FileContent; results made with the constructor keep it null.
        /// </summary>
        public static FileLoaderResult Ok(string content)
        {
            return new FileLoaderResult(ResultType.Ok) { FileContent = content };
        }

        public ResultType Result { get; }

        public bool IsSuccess => Result == ResultType.Ok;

        /// <summary>
        /// Both cancel kinds count as canceled, so an Error result is neither a success nor
        /// canceled.
        /// </summary>
        public bool IsCanceled => Result == ResultType.Cancel || Result == ResultType.CanceledWrongFileTypeSelected;

        public string FileContent { get; private set; }
    }
}
