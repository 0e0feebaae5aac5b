using System.Threading.Tasks;

namespace MorseCode.Models
{
    /// <summary>
    ///     Interface allowing us to send the content in blocks and also track the progress.
    /// </summary>
    public interface IFileContentForWritingProvider
    {
        /// <summary>
        ///     Total size of the content being written, in bytes.
        /// </summary>
        int Size { get; }

        /// <summary>
        ///     Property indicating if all the data have been already retrieved by <see cref="GetNextBlockAndReportProgressAsync" />
        ///     method of the provider so we can properly call other methods of the provider.
        /// </summary>
        bool HasReachedEnd { get; }

        /// <summary>
        ///     Updates progress of the whole data and returns a new block of data.
        /// </summary>
        /// <returns></returns>
        Task<byte[]> GetNextBlockAndReportProgressAsync();
    }
}
