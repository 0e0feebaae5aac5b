/*
 * Sends Morse signals as flashes of the device flashlight. Dots and dashes turn the light on for
 * durations taken from Speed, and the separators are plain delays while the light stays off. A
 * sender must call PrepareForSendingAsync first, because it requests permission and initializes
 * the flashlight. CleanupAfterSendingAsync releases the flashlight afterwards. Durations are read
 * from Speed on every call, so assigning a new Speed affects the next signal.
 */
using MorseCode.Services.Players.SendingSpeed;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode.Services.Players.Flashlight
{
    public class FlashlightOutput : IMorsePlayerOutput
    {
        private readonly IFlashlightService flashlight;

        public IMorseSpeed Speed { get; set; }

        /// <summary>
        /// A null flashlight service is replaced by the default implementation. Speed is stored
        /// without a null check, so every send would fail on a null Speed.
        /// </summary>
        public FlashlightOutput(IMorseSpeed speed, IFlashlightService flashlightService)
        {
            if (flashlightService is null)
            {
                flashlightService = new FlashlightServiceDefaultImplementation();
            }

            Speed = speed;
            flashlight = flashlightService;
        }

        public Task SentDotAsync(CancellationToken cancellationToken)
        {
            return SendSignalAsync(Speed.DotDurationInMiliseconds, cancellationToken);
        }

        public Task SentDashAsync(CancellationToken cancellationToken)
        {
            return SendSignalAsync(Speed.DashDurationInMiliseconds, cancellationToken);
        }

        /// <summary>
        /// The gaps only wait. Cancelling the token makes Task.Delay end with a cancellation
        /// instead of completing.
        /// </summary>
        public Task SentSeparatorBetweenSymbolsAsync(CancellationToken cancellationToken)
        {
            return Task.Delay(Speed.SymbolSeparatorMiliSeconds, cancellationToken);
        }

        public Task SentSeparatorBetweenLettersAsync(CancellationToken cancellationToken)
        {
            return Task.Delay(Speed.LettersSeparatorMiliSeconds, cancellationToken);
        }

        public Task SentSeparatorBetweenWordsAsync(CancellationToken cancellationToken)
        {
            return Task.Delay(Speed.WordsSeparatorMiliSeconds, cancellationToken);
        }

        public Task SentEndOfMessageAsync(CancellationToken cancellationToken)
        {
            // there is no need to pause after message is end, there is pause between sending messages
            return Task.CompletedTask;
        }

        /// <summary>
        /// The status is checked again after the request because a request can finish without a
        /// grant. If permission is missing, an error result is returned and the flashlight is not
        /// initialized.
        /// </summary>
        public async Task<PrepareForSendingResult> PrepareForSendingAsync(CancellationToken cancellationToken = default)
        {
            await Permissions.RequestAsync<Permissions.Flashlight>().ConfigureAwait(false);
            var permissionStatus = await Permissions.CheckStatusAsync<Permissions.Flashlight>().ConfigureAwait(false);
            if (permissionStatus != PermissionStatus.Granted)
            {
                return PrepareForSendingResult.ErrorResult(new PermissionException(Resources.Strings.CameraPermissionIsRequiredForFlashlight));
            }
            await flashlight.InitAsync().ConfigureAwait(false);
            return PrepareForSendingResult.SuccessResult();
        }

        /// <summary>
        /// Release is attempted only when permission is granted. Any exception is logged and
        /// swallowed, so cleanup never fails the caller.
        /// </summary>
        public async Task CleanupAfterSendingAsync()
        {
            try
            {
                var permissionStatus = await Permissions.CheckStatusAsync<Permissions.Flashlight>().ConfigureAwait(false);
                if (permissionStatus == PermissionStatus.Granted)
                {
                    await flashlight.ReleaseAsync().ConfigureAwait(false);
                }
            }
            catch (Exception x)
            {
                Logger.LogError("CleanupAfterSendingAsync for flashlight failed", x);
            }
        }

        /// <summary>
        /// The flashlight service handles both the on period and turning the light back off. The
        /// cancellation token is passed straight through.
        /// </summary>
        private Task SendSignalAsync(int milliseconds, CancellationToken cancellationToken)
        {
            return flashlight.BlinkAsync(milliseconds, cancellationToken);
        }
    }
}
