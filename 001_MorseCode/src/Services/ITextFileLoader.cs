using System.Threading;
using System.Threading.Tasks;

namespace MorseCode.Services
{
    /// <summary>
    ///     Abstraction hiding away the differences between picking and loading files on the platforms.
    /// </summary>
    public interface ITextFileLoader
    {
        /// <summary>
        ///     Allows picking a file of the given type and returning its content.
        /// </summary>
        /// <param name="fileType"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="options"></param>
        Task<FileLoaderResult> ChooseFileAndLoadAsync(BinaryFileType fileType, CancellationToken cancellationToken, FileLoaderOptions options = null);
    }
}
