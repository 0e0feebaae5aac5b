/*
 * Drives manual on/off Morse sending through one of three outputs: the flashlight, the speaker or
 * vibrations. Outside Android only the speaker is used. The selected output is prepared by
 * InitOutput, switched by TryTurnOutput through the turn-on and turn-off commands, and cleaned up
 * by ReleaseOutput. These steps share the outputIsInitialized, isCurrentlyOn and stateIsChanging
 * flags. Changing OutputType releases the old output before preparing the new one, saves the
 * choice to settings, and swaps the button texts, icons and error messages. Errors end up as
 * toasts on the main thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Players.Flashlight;
using MorseCode.Services.Players.Speaker;
using MorseCode.Services.Players.Vibrations;
using MorseCode.Services.Settings;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MorseCode.ViewModels
{
	public class ManualSendingViewModel : ViewModelBase
	{
		private string permissionsNotGrantedErrorMessage = Strings.GenericPermissionsError;
		/// <summary>
		/// Composite format that gets the exception message as its only argument;
		/// UpdateTextsAndIcons replaces it with a resource string for each output type.
		/// </summary>
		private string genericErrorMessage = "{0}";

		private readonly IToast toastService;

		private readonly IApplicationSettings settings;
		private readonly PlatformIconExtension flashlightIconProvider = new PlatformIconExtension
		{
			AndroidFileName = "baseline_highlight_white_24",
			UwpGlyph = "\uE15D",
			UwpColor = Color.White
		};
		private readonly PlatformIconExtension speakerIconProvider = new PlatformIconExtension
		{
			AndroidFileName = "baseline_volume_up_white_24",
			UwpGlyph = "\uE15D",
			UwpColor = Color.White
		};
		private readonly PlatformIconExtension vibrationsIconProvider = new PlatformIconExtension
		{
			AndroidFileName = "baseline_vibration_white_24",
			UwpGlyph = "\uE877",
			UwpColor = Color.White
		};

		private FlashlightOnOffOutput flashlightOutput;
		private readonly SpeakerOnOffOutput speakerOutput;
		private readonly VibrationsOnOffOutput vibrationsOutput;
		/// <summary>
		/// One flag shared by all three outputs, so only one output is treated as prepared at a
		/// time.
		/// </summary>
		private bool outputIsInitialized = false;
		/// <summary>
		/// Set while a TurnOnAsync or TurnOffAsync call is awaited, so overlapping requests are
		/// dropped instead of running together.
		/// </summary>
		private bool stateIsChanging = false;

		public ICommand TurnOnCommand;
		public ICommand TurnOffCommand;

		private bool isCurrentlyOn;

		private ManualSendingOutputType outputType;
		public ManualSendingOutputType OutputType
		{
			get => outputType;
			set
			{
				// The old value is captured before SetProperty overwrites the field, so the change
				// callback can still release the output that was active.
				ManualSendingOutputType oldOutput = outputType;
				SetProperty(ref outputType, value, onChanged: async () =>
				{
					await OutputTypeUpdated(oldOutput).ConfigureAwait(false);
				});
			}
		}

		public bool OutputTypeCanBeChanged => PlatformIsAndroid;

		public ImageSource SendButtonIcon { get; private set; }
		public string SendButtonHint { get; private set; }
		public string InstructionsForUserText { get; private set; }

		private string recognizedMorse = "";
		private string recognizedText = "";
		public string RecognizedMorse
		{
			get => recognizedMorse;
			set => SetProperty(ref recognizedMorse, value);
		}
		public string RecognizedText
		{
			get => recognizedText;
			set => SetProperty(ref recognizedText, value);
		}

		public ManualSendingViewModel(IToast toastService, IApplicationSettings settings)
		{
			this.toastService = toastService;
			this.settings = settings;

			flashlightOutput = new FlashlightOnOffOutput(useLegacyFlashlight: settings.UseLegacyFlashlightOnAndroid);
			speakerOutput = new SpeakerOnOffOutput();
			vibrationsOutput = new VibrationsOnOffOutput();

			// Only Android honours the saved output choice; elsewhere it is fixed to the speaker,
			// matching OutputTypeCanBeChanged.
			if (PlatformIsAndroid)
				outputType = settings.ManualSendingOutput;
			else
				outputType = ManualSendingOutputType.Speaker;

			// UpdateTextsAndIcons switches on the outputType field, so it has to run after the
			// field is assigned above.
			UpdateTextsAndIcons();

			UpdateSpeakerOutputFromSettings(settings);

			TurnOnCommand = new AsyncCommand(
				execute: async () => await TryTurnOutput(true).ConfigureAwait(false));
			TurnOffCommand = new AsyncCommand(
				execute: async () => await TryTurnOutput(false).ConfigureAwait(false));
		}

		public async Task OnAndroidPause()
		{
			// Release turns the output off before cleaning it up, so the light, tone or vibration
			// is stopped while the app is paused.
			await Release().ConfigureAwait(false);
		}

		public async Task OnAndroidResume()
		{
			IOnOffOutput output = GetCurrentOutput();
			await InitOutput(output).ConfigureAwait(false);
		}

		private async Task OutputTypeUpdated(ManualSendingOutputType oldOutputType)
		{
			IOnOffOutput oldOutput = OutputTypeToOutputObject(oldOutputType);
			// Release must come first: it clears the shared outputIsInitialized flag, without
			// which InitOutput would return early and never prepare the new output.
			await ReleaseOutput(oldOutput).ConfigureAwait(false);

			IOnOffOutput output = GetCurrentOutput();
			await InitOutput(output).ConfigureAwait(false);

			settings.ManualSendingOutput = outputType;
			UpdateTextsAndIcons();
		}

		public async Task Init(IApplicationSettings settings)
		{
			if (flashlightOutput != null)
			{
				// A change to the legacy-flashlight setting is applied by building a new
				// flashlight output. The old one is cleaned up first only if it reports being
				// initialized.
				if (flashlightOutput.UseLegacyFlashlight != settings.UseLegacyFlashlightOnAndroid)
				{
					if (flashlightOutput.Initialized)
						await ReleaseOutput(flashlightOutput).ConfigureAwait(false);

					flashlightOutput = new FlashlightOnOffOutput(useLegacyFlashlight: settings.UseLegacyFlashlightOnAndroid);
				}
			}

			UpdateSpeakerOutputFromSettings(settings);

			IOnOffOutput output = GetCurrentOutput();
			await InitOutput(output).ConfigureAwait(false);
		}

		private async Task InitOutput(IOnOffOutput output)
		{
			// A null output or one that is already prepared is a no-op, so Init and
			// OnAndroidResume can be called repeatedly.
			if (output == null || outputIsInitialized)
				return;

			try
			{
				PrepareForSendingResult result = await output.PrepareForSendingAsync().ConfigureAwait(false);
				if (result.Success)
				{
					outputIsInitialized = true;
				}
				else
				{
					LogExceptionAndShowMessageToUser(result.Exception, result.ErrorMessage);
				}
			}
			catch (Exception ex)
			{
				LogExceptionAndShowMessageToUser(ex);
			}
		}

		public async Task Release()
		{
			// Clears the recognized Morse and text shown to the user when the screen is released.
			RecognizedMorse = null;
			RecognizedText = null;

			// The output is looked up before turning off, and the same object is then passed to
			// ReleaseOutput.
			IOnOffOutput output = GetCurrentOutput();
			await TryTurnOutput(false).ConfigureAwait(false);
			await ReleaseOutput(output).ConfigureAwait(false);

			if (OutputType == ManualSendingOutputType.Flashlight && flashlightOutput != null)
				flashlightOutput.CancelCurrentPendingChange();
		}

		public async Task ReleaseOutput(IOnOffOutput output)
		{
			if (output == null || !outputIsInitialized)
				return;

			try
			{
				// Both flags are cleared before cleanup is awaited. Even if cleanup throws, the
				// view model treats the output as released and off, and turn requests made
				// meanwhile return early.
				outputIsInitialized = false;
				isCurrentlyOn = false;
				await output.CleanupAfterSendingAsync().ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				LogExceptionAndShowMessageToUser(ex);
			}
		}

		public async Task TryTurnOutput(bool on, bool forceEvenIfStateIsChanging = false)
		{
			// The flashlight's desired state is recorded before any early return. For example, if
			// a release arrives while a turn-on is still in flight, the off request is dropped
			// below, but SetDesiredState(false) has already been passed on.
			if (OutputType == ManualSendingOutputType.Flashlight && flashlightOutput != null)
				flashlightOutput.SetDesiredState(on);

			if (!outputIsInitialized)
				return;

			// A repeated request for the state already reached does nothing; isCurrentlyOn only
			// changes after a successful call.
			if (isCurrentlyOn == on)
				return;

			// forceEvenIfStateIsChanging lets a caller push a change through while another is
			// still awaited.
			if (stateIsChanging && !forceEvenIfStateIsChanging)
				return;

			stateIsChanging = true;

			try
			{
				IOnOffOutput output = GetCurrentOutput();
				if (output == null)
					return;

				PrepareForSendingResult result;
				if (on)
				{
					result = await output.TurnOnAsync().ConfigureAwait(false);
				}
				else
				{
					result = await output.TurnOffAsync().ConfigureAwait(false);
				}

				if (result.Success)
					isCurrentlyOn = on;

				if (result.Failure)
				{
					LogExceptionAndShowMessageToUser(result.Exception, result.ErrorMessage);
				}
			}
			catch (Exception ex)
			{
				LogExceptionAndShowMessageToUser(ex);
			}

			stateIsChanging = false;
		}

		private IOnOffOutput OutputTypeToOutputObject(ManualSendingOutputType outputType)
		{
			switch (outputType)
			{
				case ManualSendingOutputType.Flashlight:
					return flashlightOutput;
				case ManualSendingOutputType.Speaker:
					return speakerOutput;
				case ManualSendingOutputType.Vibrations:
					return vibrationsOutput;
				default:
					// Thrown for enum values outside the three handled cases.
					throw new ApplicationException($"Unknown {nameof(ManualSendingOutputType)}: {outputType}");
			}
		}

		private IOnOffOutput GetCurrentOutput()
		{
			return OutputTypeToOutputObject(OutputType);
		}

		private void UpdateTextsAndIcons()
		{
			// Besides the UI texts, this sets the error messages that
			// LogExceptionAndShowMessageToUser picks from, so errors mention the active output.
			switch (outputType)
			{
				case ManualSendingOutputType.Flashlight:
					SendButtonIcon = flashlightIconProvider.ProvideValue();
					SendButtonHint = Strings.TurnOnFlashlight;
					InstructionsForUserText = Strings.ManualSendingUsingFlashlightHelpText;

					permissionsNotGrantedErrorMessage = Strings.CameraPermissionIsRequiredForFlashlight;
					genericErrorMessage = Strings.ErrorOccurredWhenOperatingFlashlight;

					break;
				case ManualSendingOutputType.Speaker:
					SendButtonIcon = speakerIconProvider.ProvideValue();
					SendButtonHint = Strings.SendSignalUsingSpeaker;
					InstructionsForUserText = Strings.ManualSendingUsingSpeakerHelpText;

					permissionsNotGrantedErrorMessage = Strings.GenericPermissionsError;
					genericErrorMessage = Strings.GenericSoundError;

					break;
				case ManualSendingOutputType.Vibrations:
					SendButtonIcon = vibrationsIconProvider.ProvideValue();
					SendButtonHint = Strings.SendSignalUsingVibrations;
					InstructionsForUserText = Strings.ManualSendingUsingVibrationsHelpText;

					permissionsNotGrantedErrorMessage = Strings.GenericPermissionsError;
					genericErrorMessage = Strings.ErrorOccurredWhenChangingVibrations;

					break;
			}

			// The three properties have plain private setters, so change notifications are raised
			// here explicitly.
			OnPropertyChanged(nameof(SendButtonIcon));
			OnPropertyChanged(nameof(SendButtonHint));
			OnPropertyChanged(nameof(InstructionsForUserText));
		}

		private void LogExceptionAndShowMessageToUser(Exception ex, string fallbackErrorMessage = null)
		{
			// Result-based failures may carry no exception; wrapping the fallback message lets it
			// flow through the same formatting below.
			if (ex == null)
				ex = new ApplicationException(fallbackErrorMessage);

			if (ex is PermissionException pex)
			{
				// Permission failures show the output-specific permission message and are not
				// logged.
				ShowToastInMainThread(permissionsNotGrantedErrorMessage, longToast: true);
			}
			else if (ex is FeatureNotSupportedException fnsex)
			{
				// Unsupported-feature errors are shown but not logged. With the default "{0}"
				// format and a message of "busy", the toast reads "busy".
				string errorMessage = string.Format(genericErrorMessage, ex.Message);
				ShowToastInMainThread(errorMessage, longToast: true);
			}
			else
			{
				string errorMessage = string.Format(genericErrorMessage, ex.Message);
				ShowToastInMainThread(errorMessage, longToast: true);
				Logger.LogError(errorMessage, ex);
			}
		}

		private void UpdateSpeakerOutputFromSettings(IApplicationSettings settings)
		{
			// Copies tone frequency, volume and noise into the speaker output; this runs in the
			// constructor and again on each Init, so later settings changes take effect.
			if (speakerOutput != null)
			{
				speakerOutput.Frequency = settings.ToneFrequency;
				speakerOutput.Volume = settings.Volume;
				speakerOutput.NoiseAmount = settings.NoiseAmount;
			}
		}

		private void ShowToastInMainThread(string message, bool longToast)
		{
			// Callers continue after ConfigureAwait(false), possibly off the UI thread, so the
			// toast is posted to the main thread.
			MainThread.BeginInvokeOnMainThread(() =>
			{
				toastService?.Show(message, longToast: longToast);
			});
		}
	}
}
