/*
 * Plays a whole Morse string through vibration by creating a MorsePlayer with vibration output for
 * each PlayAsync call, awaiting it and releasing it afterwards. Results pass through unchanged and
 * cancellation becomes Canceled. Any other exception becomes Failed, with its message kept in
 * ErrorMessage.
 */
using MorseCode.Services.Players.SendingSpeed;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace MorseCode.Services.Players.Vibrations
{
    public class BatchedMorsePlayerUsingVibrations : IBatchedMorsePlayer
    {
        private IMorseSpeed speed;

        public string ErrorMessage { get; private set; }

        public BatchedMorsePlayerUsingVibrations(IMorseSpeed morseSpeed)
        {
            speed = morseSpeed;
        }

        public async Task<PlayingResult> PlayAsync(
            string morseCode,
            int startingPosition = 0,
            CancellationToken cancellationToken = default,
            IProgress<int> progress = null,
            string callerNameForErrorReporting = "")
        {
            ErrorMessage = null;

            // Empty or null input completes at once without creating a player.
            if (string.IsNullOrEmpty(morseCode))
            {
                return PlayingResult.Completed;
            }

            #pragma warning disable RECS0092 // Convert field to readonly
            MorsePlayer player = null;
            #pragma warning restore RECS0092 // Convert field to readonly
            try
            {
                player = MorsePlayer.CreateWithVibrationsOutput(speed);

                // The last two arguments are passed as null, so the progress given to this method
                // receives no reports.
                PlayingResult result = await player.PlayAsync(morseCode, startingPosition, cancellationToken, null, null);

                player.Release();

                // A failed play is logged with the player's message, but ErrorMessage stays null
                // because only the exception handler sets it.
                if (result == PlayingResult.Failed)
                {
                    Logger.LogError("Playing using vibrations from " + callerNameForErrorReporting + " failed. " + player?.ErrorMessage);

                    return PlayingResult.Failed;
                }

                return result;
            }
            catch (OperationCanceledException)
            {
                // TaskCanceledException derives from OperationCanceledException, so both kinds of cancellation end up here.
                return PlayingResult.Canceled;
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                Logger.LogError("Playing using vibrations from " + callerNameForErrorReporting + " failed. " + e.Message + ". Player error message: " + player?.ErrorMessage, e);
                return PlayingResult.Failed;
            }
        }

        /// <summary>
        /// Nothing to release here; each PlayAsync call releases its own player.
        /// </summary>
        public void Release()
        { }
    }
}
