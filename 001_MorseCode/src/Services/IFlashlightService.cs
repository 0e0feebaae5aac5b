using System.Threading;
using System.Threading.Tasks;

namespace MorseCode.Services
{
    /// <summary>
    ///     Interface encapsulating accessing and using the device flashlight.
    /// </summary>
    public interface IFlashlightService
    {
        /// <summary>
        ///     Initializes the flashlight.
        /// </summary>
        Task InitAsync();

        /// <summary>
        ///     Turns flashlight on or off.
        /// </summary>
        /// <param name="switchOn"></param>
        Task ToggleTorchAsync(bool switchOn);

        /// <summary>
        ///     Blinks with the flashlight for the specified duration.
        /// </summary>
        /// <param name="milliseconds"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task BlinkAsync(int milliseconds, CancellationToken cancellationToken);

        /// <summary>
        ///     Releases camera flashlight to allow other applications or even other parts of this application to use it.
        ///     Should be called after every usage of the flashlight.
        /// </summary>
        Task ReleaseAsync();
    }
}
