using System.Threading.Tasks;

namespace MorseCode.Services.Players
{
    /// <summary>
    ///     On / Off output - may be flashlight, speaker (dot/dash sound or no sound at all) or vibrations.
    /// </summary>
    public interface IOnOffOutput
    {
        /// <summary>
        /// Call before TurnOn and TurnOff; a failed result means the output is unusable.
        /// </summary>
        Task<PrepareForSendingResult> PrepareForSendingAsync();

        /// <summary>
        /// Pairs with PrepareForSendingAsync and should run after every session.
        /// </summary>
        Task CleanupAfterSendingAsync();

        /// <summary>
        /// Returns a result because switching on can fail or need a permission.
        /// </summary>
        Task<PrepareForSendingResult> TurnOnAsync();

        /// <summary>
        /// Returns a result because switching off can also fail.
        /// </summary>
        Task<PrepareForSendingResult> TurnOffAsync();
    }
}
