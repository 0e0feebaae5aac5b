/*
 * Drives a device torch as an on/off output, turning it on or off on request. The camera
 * permission check and torch setup are not done in PrepareForSendingAsync but put off until the
 * first toggle. Each TurnOnAsync or TurnOffAsync call goes through ToggleAsync, which records the
 * wanted state and initializes if needed. It then drops the switch if the wanted state changed, or
 * CancelCurrentPendingChange was called, while initialization ran. CleanupAfterSendingAsync
 * releases the torch and clears Initialized, so the next toggle initializes again.
 */
using System.Threading.Tasks;
using MorseCode.Resources;
using Xamarin.Forms;

namespace MorseCode.Services.Players.Flashlight
{
    public class FlashlightOnOffOutput : IOnOffOutput
    {
        private IFlashlightService flashlight;
        /// <summary>
        /// Both flags are volatile because callers write them while continuations read them, and
        /// after ConfigureAwait(false) those continuations may run on another thread.
        /// </summary>
        private volatile bool cancelCurrentPendingChange = false;
        private volatile bool desiredStateOn = false;

        public bool Initialized { get; private set; }
        public bool UseLegacyFlashlight { get; private set; }
        public bool IsWaitingForUserGrantingPermission { get; private set; }

        public FlashlightOnOffOutput(bool useLegacyFlashlight = false)
        {
            UseLegacyFlashlight = useLegacyFlashlight;
            // With useLegacyFlashlight the built-in default implementation is used; otherwise the
            // platform implementation is resolved through DependencyService.
            flashlight = useLegacyFlashlight ? new FlashlightServiceDefaultImplementation() : DependencyService.Get<IFlashlightService>();
        }

        public Task<PrepareForSendingResult> PrepareForSendingAsync()
        {
            // Always succeeds at once; permission and torch setup happen in EnsureInitialized on
            // the first toggle.
            return Task.FromResult(PrepareForSendingResult.SuccessResult());
        }

        private async Task<PrepareForSendingResult> EnsureInitialized()
        {
            if (Initialized) // Already initialized
            {
                return PrepareForSendingResult.SuccessResult();
            }

            return await InitializeAsync().ConfigureAwait(false);
        }

        private async Task<PrepareForSendingResult> InitializeAsync()
        {
            // Stops a second initialization from starting while a permission request is still
            // pending; that caller gets a waiting result instead of a second prompt.
            if (IsWaitingForUserGrantingPermission)
            {
                return PrepareForSendingResult.WaitingUserGrantingPermissionResult();
            }

            IsWaitingForUserGrantingPermission = true;

            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Flashlight>().ConfigureAwait(false);

            // The user is prompted only when the current status is not already Granted.
            if (status != Xamarin.Essentials.PermissionStatus.Granted)
            {
                status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Flashlight>().ConfigureAwait(false);
            }

            IsWaitingForUserGrantingPermission = false;

            if (status != Xamarin.Essentials.PermissionStatus.Granted)
            {
                return PrepareForSendingResult.ErrorResult(new Xamarin.Essentials.PermissionException(Strings.CameraPermissionIsRequiredForFlashlight));
            }

            try
            {
                // Initialized becomes true only after InitAsync completes; if it throws, the
                // exception is returned as an error result and the next toggle tries again.
                await flashlight.InitAsync();
                Initialized = true;

                return PrepareForSendingResult.SuccessResult();
            }
            catch (System.Exception e)
            {
                return PrepareForSendingResult.ErrorResult(e);
            }
        }

        public async Task CleanupAfterSendingAsync()
        {
            try
            {
                var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Flashlight>().ConfigureAwait(false);

                if (status == Xamarin.Essentials.PermissionStatus.Granted)
                {
                    // The torch is released only while the permission is still granted;
                    // Initialized is cleared either way and any exception is swallowed.
                    await flashlight.ReleaseAsync().ConfigureAwait(false);
                }
                Initialized = false;
            }
            catch { }
        }

        public Task<PrepareForSendingResult> TurnOnAsync()
        {
            return ToggleAsync(true);
        }

        public Task<PrepareForSendingResult> TurnOffAsync()
        {
            return ToggleAsync(false);
        }

        public void CancelCurrentPendingChange()
        {
            cancelCurrentPendingChange = true;
        }

        public void SetDesiredState(bool on)
        {
            desiredStateOn = on;
        }

        private async Task<PrepareForSendingResult> ToggleAsync(bool switchOn)
        {
            // Clears a cancel request left over from an earlier call before this call starts
            // waiting on initialization.
            cancelCurrentPendingChange = false;

            SetDesiredState(switchOn);

            PrepareForSendingResult result = await EnsureInitialized().ConfigureAwait(false);

            if (!result.Success)
            {
                return result;
            }

            // The initialization step may take some time and by then, user may have already switched to a different state.
            if (switchOn != desiredStateOn)
            {
                // For example, TurnOnAsync starts initializing and then TurnOffAsync sets
                // desiredStateOn to false. The pending on call sees true against false and returns
                // Cancelled without lighting the torch.
                return PrepareForSendingResult.CancelledResult();
            }

            // If the user changed the state while we were initializing the camera (takes about 200 - 300ms),
            // they may wish to run the procedure again. If that happens, the flag is set and we can abandon this
            // operation without needing to swich the camera on first and then back off.
            if (cancelCurrentPendingChange)
            {
                return PrepareForSendingResult.CancelledResult();
            }

            // Reached only when initialization succeeded and neither the wanted state nor the
            // cancel flag changed in the meantime.
            await flashlight.ToggleTorchAsync(switchOn).ConfigureAwait(false);

            return PrepareForSendingResult.SuccessResult();
        }
    }
}
