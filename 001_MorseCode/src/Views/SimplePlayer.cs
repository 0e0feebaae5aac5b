/*
 * Provides a single start/stop button that plays a Morse string as sound or as vibration, with its
 * settings supplied through bindable properties. PlayAsync creates the player on first use from
 * the current settings and runs it on a background task. It keeps a cancellation source in a field
 * so that StopPlaying or the button can cancel the run. Any change to a sound setting releases and
 * discards the player, so the next PlayAsync builds a new one with the new values. When a run
 * ends, the state is reset and PlayingFinishedCallback receives the result.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.Services.Players;
using MorseCode.Services.Players.SendingSpeed;
using MorseCode.Services.Players.Vibrations;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class SimplePlayer : ContentView
    {
        /// <summary>
        /// Created once in the constructor, before anything that updates its icon, because
        /// UpdateButtonTextAndIcon dereferences it without a null check.
        /// </summary>
        private MultiplatformIconButton startStopButton;
        private bool isPlaying = false;
        /// <summary>
        /// Created lazily by EnsurePlayerIsCreated and set back to null by UpdateSoundSettings, so
        /// it may be null between runs.
        /// </summary>
        private IBatchedMorsePlayer morsePlayer;
        private IToast toastService;
        /// <summary>
        /// Non-null only while PlayAsync is running; the finally block clears it, so a later
        /// StopPlaying cancels nothing.
        /// </summary>
        private CancellationTokenSource morsePlayerCts;

        /// <summary>
        /// Unlike the settings properties, this one has no change handler, so changing the text
        /// keeps the existing player.
        /// </summary>
        public static readonly BindableProperty MorseCodeToBePlayedProperty =
        BindableProperty.Create(
            propertyName: "MorseCodeToBePlayed",
            returnType: typeof(string),
            declaringType: typeof(SimplePlayer),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay);
        public string MorseCodeToBePlayed
        {
            get { return (string)GetValue(MorseCodeToBePlayedProperty); }
            set { SetValue(MorseCodeToBePlayedProperty, value); }
        }

        public static readonly BindableProperty UseVibrationsInsteadOfSoundProperty =
        BindableProperty.Create(
            propertyName: "UseVibrationsInsteadOfSound",
            returnType: typeof(bool),
            declaringType: typeof(SimplePlayer),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as SimplePlayer)?.UpdateSoundSettings());

        /// <summary>
        /// Exposes no setter, so the value comes only from a binding or SetValue on the bindable
        /// property.
        /// </summary>
        public bool UseVibrationsInsteadOfSound
        {
            get { return (bool)GetValue(UseVibrationsInsteadOfSoundProperty); }
        }

        public static readonly BindableProperty SpeedProperty =
        BindableProperty.Create(
            propertyName: "Speed",
            returnType: typeof(IMorseSpeed),
            declaringType: typeof(SimplePlayer),
            defaultValue: StandardMorseSpeed.Default,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as SimplePlayer)?.UpdateSoundSettings());
        public IMorseSpeed Speed
        {
            get { return (IMorseSpeed)GetValue(SpeedProperty); }
        }

        public static readonly BindableProperty ToneFrequencyProperty =
        BindableProperty.Create(
            propertyName: "ToneFrequency",
            returnType: typeof(int),
            declaringType: typeof(SimplePlayer),
            defaultValue: 880,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as SimplePlayer)?.UpdateSoundSettings());
        public int ToneFrequency
        {
            get { return (int)GetValue(ToneFrequencyProperty); }
        }

        public static readonly BindableProperty VolumeProperty =
        BindableProperty.Create(
            propertyName: "Volume",
            returnType: typeof(double),
            declaringType: typeof(SimplePlayer),
            defaultValue: (double)100,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as SimplePlayer)?.UpdateSoundSettings());
        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
        }

        public static readonly BindableProperty NoiseAmountProperty =
        BindableProperty.Create(
            propertyName: "NoiseAmount",
            returnType: typeof(double),
            declaringType: typeof(SimplePlayer),
            defaultValue: (double)0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as SimplePlayer)?.UpdateSoundSettings());
        public double NoiseAmount
        {
            get { return (double)GetValue(NoiseAmountProperty); }
        }

        public static readonly BindableProperty SamplesPerSecondProperty =
        BindableProperty.Create(
            propertyName: "SamplesPerSecond",
            returnType: typeof(int),
            declaringType: typeof(SimplePlayer),
            defaultValue: 44100,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => (bindable as SimplePlayer)?.UpdateSoundSettings());
        public int SamplesPerSecond
        {
            get { return (int)GetValue(SamplesPerSecondProperty); }
        }

        public Action<PlayingResult> PlayingFinishedCallback { get; set; }

        public string NameForDebugging { get; set; }

        public bool IsPlaying
        {
            get
            {
                return this.isPlaying;
            }
            // Acts only on a real change, so the button refresh and the IsPlaying change
            // notification fire once per transition.
            private set
            {
                if (this.isPlaying != value)
                {
                    this.isPlaying = value;
                    UpdateButtonTextAndIcon();
                    this.OnPropertyChanged();
                }
            }
        }

        public SimplePlayer()
        {
            this.startStopButton = new MultiplatformIconButton
            {
                WidthRequest = 60,
                IsVisible = false,
                FlowDirection = FlowDirection.RightToLeft
            };
            this.startStopButton.Clicked += this.StartStopButtonClicked;
            // The button starts hidden, but this call makes it visible with the play icon.
            this.UpdateButtonTextAndIcon();

            this.Content = this.startStopButton;
            this.toastService = DependencyService.Get<IToast>();
        }

        public async Task PlayAsync()
        {
            // A null or empty string returns at once without calling PlayingFinishedCallback.
            if (string.IsNullOrEmpty(this.MorseCodeToBePlayed))
            {
                return;
            }

            // A second call during playback is ignored and gets no callback of its own.
            if (this.IsPlaying)
            {
                return;
            }

            this.IsPlaying = true;
            // Stays Completed unless the player reports otherwise or an exception occurs.
            var playbackStatus = PlayingResult.Completed;
            string playbackError = string.Empty;
            this.morsePlayerCts = new CancellationTokenSource();

            try
            {
                this.EnsurePlayerIsCreated();
                await Task.Run(async () =>
                {
                    // The lambda writes the status and error back into these captured locals, so
                    // the code after the await can read them.
                    playbackStatus = await morsePlayer.PlayAsync(this.MorseCodeToBePlayed, 0, this.morsePlayerCts.Token, null, this.NameForDebugging);
                    // The null-conditional guards against UpdateSoundSettings having set the field
                    // to null while playback was running.
                    playbackError = morsePlayer?.ErrorMessage;
                });

                // A toast appears only when the player reports Failed and also supplies a message.
                if (playbackStatus == PlayingResult.Failed && !string.IsNullOrEmpty(playbackError))
                {
                    this.toastService?.Show(playbackError, false);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed and shown as a toast. The finally block still runs,
                // so the callback gets the Failed status.
                playbackStatus = PlayingResult.Failed;
                this.toastService?.Show(ex.Message, false);
                return;
            }
            finally
            {
                this.morsePlayerCts = null;
                this.IsPlaying = false;
                this.PlayingFinishedCallback?.Invoke(playbackStatus);
            }
        }

        /// <summary>
        /// Sets IsPlaying to false at once, so the button shows the play icon before the background
        /// run has ended. The callback still comes later from the finally block in PlayAsync.
        /// </summary>
        public void StopPlaying()
        {
            this.morsePlayerCts?.Cancel();
            this.IsPlaying = false;
        }

        /// <summary>
        /// Releases the player but keeps the reference; UpdateSoundSettings is what discards it.
        /// </summary>
        public void ReleaseResources()
        {
            this.StopPlaying();
            this.morsePlayer?.Release();
        }

        private void EnsurePlayerIsCreated()
        {
            // The player type is fixed when the player is created. Changing
            // UseVibrationsInsteadOfSound takes effect only because its change handler discards
            // the current player.
            if (this.morsePlayer == null)
            {
                if (this.UseVibrationsInsteadOfSound)
                {
                    // The vibration player uses only Speed; frequency, volume, noise and sample
                    // rate apply only to the sound player.
                    this.morsePlayer = new BatchedMorsePlayerUsingVibrations(this.Speed);
                }
                else
                {
                    // With the default property values, this creates an 880 Hz tone at volume 100
                    // with no noise, sampled at 44100 per second.
                    this.morsePlayer = new MorsePlayerUsingSingleSoundFile(this.Speed, this.ToneFrequency, this.Volume, this.NoiseAmount, this.SamplesPerSecond);
                }
            }
        }

        private void UpdateSoundSettings()
        {
            // A playback in progress is cancelled, so changing any setting during playback stops
            // it.
            if (this.morsePlayer != null)
            {
                this.ReleaseResources();
                this.morsePlayer = null;
            }
        }

        /// <summary>
        /// The handler is async void because it handles an event. PlayAsync turns failures inside
        /// its try block into a toast instead of rethrowing them.
        /// </summary>
        private async void StartStopButtonClicked(object sender, EventArgs e)
        {
            if (this.IsPlaying)
            {
                this.StopPlaying();
            }
            else
            {
                await PlayAsync().ConfigureAwait(false);
            }
        }

        private void UpdateButtonTextAndIcon()
        {
            if (this.IsPlaying)
            {
                // Android uses the named drawable and UWP uses the glyph, so both must change
                // together to keep the platforms consistent.
                this.startStopButton.AndroidImageFileName = "baseline_stop_24";
                this.startStopButton.UwpGlyph = "\uE15B";
                this.startStopButton.TextColor = Color.Red;
                this.startStopButton.IsVisible = true;
                // Sets the accessible name from the localized strings so that screen readers
                // announce the current action.
                AutomationProperties.SetName(this.startStopButton, Strings.StopPlaying);
            }
            else
            {
                this.startStopButton.AndroidImageFileName = "baseline_play_arrow_24";
                this.startStopButton.UwpGlyph = "\uE102";
                this.startStopButton.TextColor = Color.Green;
                this.startStopButton.IsVisible = true;
                AutomationProperties.SetName(this.startStopButton, Strings.PlayUsingSpeaker);
            }
        }
    }
}
