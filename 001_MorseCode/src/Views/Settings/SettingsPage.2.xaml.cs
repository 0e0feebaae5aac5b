/*
 * Code-behind for the settings page. It binds a settings view model, or a new one when none is
 * given, builds the XAML controls, and maps radio-button choices onto pairs of boolean settings.
 * It hides and realigns some rows on non-mobile devices. Translation start and finish events from
 * the standard and custom speed editors are relayed as the page's own events.
 */
using System;
using MorseCode.Services;
using MorseCode.Utils;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
            : this(null)
        {
        }

        public SettingsPage(SettingsViewModel settings)
        {
            // The binding context is set before InitializeComponent, so bindings resolve against
            // this view model when the controls are created; the parameterless constructor passes
            // null and gets a new one.
            this.BindingContext = settings ?? new SettingsViewModel();

            // The named controls used below are null until this runs, so the radio wiring and
            // layout changes must follow it.
            this.InitializeComponent();

            this.InitializeRadioButtons();

            if (DeviceUtils.IsNonMobileDevice)
            {
                // Don't show the Noise setting on non-mobile devices,
                // since there it adds a lot of annoying background noise for nothing.
                this.addedNoiseGrid.IsVisible = false;

                // On non-mobile devices the grid spacing is fixed at 10 and the labels are centred
                // vertically.
                this.frequencyGrid.ColumnSpacing = 10;
                this.volumeGrid.ColumnSpacing = 10;
                this.timeLimitForAnswerSecondsGrid.ColumnSpacing = 10;

                this.labelFrequency.VerticalOptions = LayoutOptions.Center;
                this.labelVolume.VerticalOptions = LayoutOptions.Center;
                this.labelTimeLimitForAnswerSeconds.VerticalOptions = LayoutOptions.Center;
            }

            // Both editors forward to the same handlers, so a subscriber to the page gets one
            // event whichever editor translates.
            this.standardSpeedEditor.View.TranslationFinished
                += (sender, e) => this.RaiseTranslationFinished();

            this.standardSpeedEditor.View.TranslationStarted
                += (sender, e) => this.RaiseTranslationStarted();

            this.customSpeedEditor.View.TranslationFinished
                += (sender, e) => this.RaiseTranslationFinished();

            this.customSpeedEditor.View.TranslationStarted
                += (sender, e) => this.RaiseTranslationStarted();
        }

        /// <summary>
        /// Each group of three radios encodes a three-way choice as two booleans. For the timer,
        /// Off is (false, false), let-me-answer is (true, false) and go-to-next-question is (true,
        /// true). For separators, slashes is (false, false), spaces is (true, false) and both is
        /// (false, true).
        /// </summary>
        private void InitializeRadioButtons()
        {
            this.RadioTimerOff.CheckedChanged += (sender, e) => {
                // Checking one radio also unchecks another in its group, which raises
                // CheckedChanged with false. Only the newly checked radio writes, so the unchecked
                // one cannot overwrite its values.
                if (e.Value is true)
                {
                    this.Settings.TimerIsEnabled = false;
                    this.Settings.ContinueLearningAfterTimerExpiration = false;
                }
            };

            this.RadioTimerOnLetMeAnswer.CheckedChanged += (sender, e) => {
                if (e.Value is true)
                {
                    this.Settings.TimerIsEnabled = true;
                    this.Settings.ContinueLearningAfterTimerExpiration = false;
                }
            };

            this.RadioTimerOnGoToNextQuestion.CheckedChanged += (sender, e) => {
                if (e.Value is true)
                {
                    this.Settings.TimerIsEnabled = true;
                    this.Settings.ContinueLearningAfterTimerExpiration = true;
                }
            };

            this.SlashesSeparatorsRadio.CheckedChanged += (sender, e) => {
                if (e.Value is true)
                {
                    this.Settings.UseSpacesToSeparateCharacters = false;
                    this.Settings.UseBothSpacesAndSlashesToSeparateCharacters = false;
                }
            };

            this.SpacesSeparatorsRadio.CheckedChanged += (sender, e) => {
                if (e.Value is true)
                {
                    this.Settings.UseSpacesToSeparateCharacters = true;
                    this.Settings.UseBothSpacesAndSlashesToSeparateCharacters = false;
                }
            };

            this.SpaceAndSlashSeparatorsRadio.CheckedChanged += (sender, e) => {
                if (e.Value is true)
                {
                    this.Settings.UseSpacesToSeparateCharacters = false;
                    this.Settings.UseBothSpacesAndSlashesToSeparateCharacters = true;
                }
            };
        }

        private void RaiseTranslationFinished()
        {
            this.standardSpeedEditor.View.TranslationFinished
                -= (sender, e) => this.RaiseTranslationFinished();

            this.customSpeedEditor.View.TranslationFinished
                -= (sender, e) => this.RaiseTranslationFinished();

            // The null-conditional invoke means that when the page has no subscribers, nothing
            // happens.
            this.TranslationFinished?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseTranslationStarted()
        {
            this.standardSpeedEditor.View.TranslationStarted
                -= (sender, e) => this.RaiseTranslationStarted();

            this.customSpeedEditor.View.TranslationStarted
                -= (sender, e) => this.RaiseTranslationStarted();

            // Raised with the page as sender, not the editor that started translating.
            this.TranslationStarted?.Invoke(this, EventArgs.Empty);
        }
    }
}
