using System.Threading;
using System.Threading.Tasks;
using MorseCode.Models;
using Xamarin.Essentials;

namespace MorseCode.Services
{
    /// <summary>
    ///     Cross platform interface encapsulating saving text or binary content to a file.
    /// </summary>
    public interface ITextFileSaver
    {
        /// <summary>
        /// Saves plain text; the file name is only a suggestion the platform may change.
        /// </summary>
        Task SaveAsync(string content, CancellationToken cancellationToken, string? suggestedFileName = null);

        /// <summary>
        /// The file type drives the extension and any conversion, such as WAV compression.
        /// </summary>
        Task SaveBinaryAsync(byte[] fileContent, BinaryFileType fileType, CancellationToken cancellationToken, string? suggestedFileName = null);

        /// <summary>
        ///     Same as above, but when saving large content, specifies interface to send the content in blocks.
        /// </summary>
        /// <param name="fileContentProvider"></param>
        /// <param name="fileType"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="suggestedFileName"></param>
        Task SaveAsync(IFileContentForWritingProvider fileContentProvider, BinaryFileType fileType, CancellationToken cancellationToken, string? suggestedFileName = null);
    }
}
