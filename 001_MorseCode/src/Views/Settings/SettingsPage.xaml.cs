/*
 * Code-behind for the settings page. The constructor makes a SettingsViewModel the binding
 * context, records the starting language code and wraps a SettingsRepository in
 * ApplicationSettings. On appearing, the page marks Settings as the current section, reloads
 * speeds into the editors and sets the separator and timer radio buttons from the view model.
 * Radio, picker and prompt handlers write the user's choices back into that view model. Crossing a
 * width of 420 switches the label column widths, and disappearing forces a save before the base
 * handler runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using MorseCode.Resources;


namespace MorseCode.Views.Settings
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {

        /// <summary>
        /// The bindings, both speed editors and every handler below share this single instance.
        /// </summary>
        readonly SettingsViewModel viewModel;
        /// <summary>
        /// Holds the language code last applied, so LanguageChanged rebuilds the UI only when the
        /// picked code differs from it.
        /// </summary>
        string originalLanguageCode;
        readonly IApplicationSettings settings;
        /// <summary>
        /// Starts false, so a first resize to a width of 420 or less returns early and leaves the
        /// XAML column widths as they are.
        /// </summary>
        bool isBigScreenLastValue = false;


        public SettingsPage()
        {
            Logger.SetPage(nameof(SettingsPage));

            IToast toast = DependencyService.Get<IToast>();
    
            this.viewModel = new SettingsViewModel(toast);
            this.BindingContext = viewModel;
            this.originalLanguageCode = viewModel.LanguageVersion.Code;

            var repository = new SettingsRepository();
            settings = new ApplicationSettings(repository);

            InitializeComponent();

            // Each speed editor is given the page's view model explicitly, so its edits land in
            // the same object the page reads.
            this.standardSpeedEditor.BindingContext = viewModel;
            this.standardSpeedEditor.EnsureLoadedIfVisible();

            this.customSpeedEditor.BindingContext = viewModel;
            this.customSpeedEditor.EnsureLoadedIfVisible();

            // Subscribed after InitializeComponent because the handler touches the named grids and
            // labels it creates.
            this.SizeChanged += WindowSizeChanged;
        }


        private void WindowSizeChanged(object sender, EventArgs e)
        {
            // For example, a width of 500 counts as big and a width of 400 as small; exactly 420
            // is small.
            double breakingPoint = 420;

            bool isBigScreen = this.Width > breakingPoint;

            // Columns are rebuilt only when the width crosses the breaking point, not on every
            // size change.
            if (isBigScreen == isBigScreenLastValue)
                return;

            double desiredColumnWidth = 250;

            if (isBigScreen == false)
            {
                // Auto width lets each label column shrink to its content, and the labels are then
                // re-measured so they lay out against the new column.
                this.frequencyGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) };
                this.volumeGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) };
                this.addedNoiseGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) };
                this.timeLimitForAnswerSecondsGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) };

                ControlsHelper.InvalidateMeasure(this.labelFrequency);
                ControlsHelper.InvalidateMeasure(this.labelVolume);
                ControlsHelper.InvalidateMeasure(this.labelNoise);
                ControlsHelper.InvalidateMeasure(this.labelTimeLimitForAnswerSeconds);
            }
            else
            {
                // On wide screens every label column gets the same fixed 250, so the controls
                // beside them line up.
                this.frequencyGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(desiredColumnWidth, GridUnitType.Absolute) };
                this.volumeGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(desiredColumnWidth, GridUnitType.Absolute) };
                this.addedNoiseGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(desiredColumnWidth, GridUnitType.Absolute) };
                this.timeLimitForAnswerSecondsGrid.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(desiredColumnWidth, GridUnitType.Absolute) };
            }

            // InnerView may not exist yet; the null-conditional call skips the layout change in
            // that case.
            this.standardSpeedEditor.InnerView?.SetLayoutByScreenSize(isBigScreen, desiredColumnWidth);

            isBigScreenLastValue = isBigScreen;
        }


        protected override void OnAppearing()
        {
            Logger.SetPage(nameof(SettingsPage));

            base.OnAppearing();

            settings.CurrentApplicationSection = CurrentApplicationSection.Settings;

            this.viewModel?.ReloadSpeedFromSettingsIntoUserControls();

            // On Android the radios are set right away. Elsewhere they are set after a 10 ms pause
            // on a pool thread, and the work is marshalled back because controls must be changed
            // on the main thread.
            if (PlatformHelper.IsAndroid)
            {
                InitRadioButtons();
            }
            else
            {
                Task.Run(() =>
                {
                    Thread.Sleep(10);
                    MainThread.InvokeOnMainThreadAsync(InitRadioButtons);
                });
            }
        }

        private void InitRadioButtons()
        {
            // Only a space with "/" and a space with a double space have their own radios, and any
            // other pair, "/" with "//" among them, selects the slashes radio.
            if (viewModel.LettersSeparator == " " && viewModel.WordsSeparator == "/")
                this.SpaceAndSlashSeparatorsRadio.IsChecked = true;
            else if (viewModel.LettersSeparator == " " && viewModel.WordsSeparator == "  ")
                this.SpacesSeparatorsRadio.IsChecked = true;
            else
                this.SlashesSeparatorsRadio.IsChecked = true;

            // Any mode not listed falls through to the Off radio.
            switch (viewModel.TimerMode)
            {
                case TimerMode.OnButLetMeAnswer:
                    this.RadioTimerOnLetMeAnswer.IsChecked = true;
                    break;
                case TimerMode.OnDisplayNextQuestion:
                    this.RadioTimerOnGoToNextQuestion.IsChecked = true;
                    break;
                case TimerMode.Off:
                default:
                    this.RadioTimerOff.IsChecked = true;
                    break;
            }
        }


        /// <summary>
        /// The base handler runs only once the forced save has finished.
        /// </summary>
        protected override async void OnDisappearing()
        {
            await this.settings.ForceSaveAsync();
            base.OnDisappearing();
        }



        async void LanguageChanged(object sender, EventArgs e)
        {
            // Returns early when the picked language matches the one last applied.
            if (this.originalLanguageCode == viewModel.LanguageVersion.Code) // languaged didn't change
                return;

            // Updated before the shell is rebuilt, so a later event with the same code returns
            // early instead of rebuilding again.
            this.originalLanguageCode = viewModel.LanguageVersion.Code;

            // recreatin AppShell so app's UI changes according to the new language
            Application.Current.MainPage = new AppShell();

            // and bring the user back to the settings page
            try
            {
                // The continuation may leave the main thread, but only logging follows it, and
                // navigation failures are logged rather than rethrown.
                await Shell.Current.GoToAsync(new ShellNavigationState("//settings")).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                Logger.LogError("Error when changing the language in the settings to " + viewModel?.LanguageVersion?.Code, ex);
            }
        }

        void SeparatorsChanged(object sender, CheckedChangedEventArgs e)
        {
            // The sender is matched by reference against the three radios, and any other sender
            // changes nothing.
            if (sender == this.SlashesSeparatorsRadio)
            {
                this.viewModel.LettersSeparator = "/";
                this.viewModel.WordsSeparator = "//";
            }
            else if (sender == this.SpacesSeparatorsRadio)
            {
                this.viewModel.LettersSeparator = " ";
                this.viewModel.WordsSeparator = "  ";
            }
            else if (sender == this.SpaceAndSlashSeparatorsRadio)
            {
                this.viewModel.LettersSeparator = " ";
                this.viewModel.WordsSeparator = "/";
            }
        }

        void MorseCodeVersionChanged(object sender, EventArgs e)
        {
            var picker = (Picker)sender;
            // The picker is re-measured after a new selection so its width can follow the new
            // item.
            ControlsHelper.InvalidateMeasure(picker);
        }

        void TimerModeChanged(object sender, EventArgs e)
        {
            // The first checked radio in this order wins, and if none is checked the mode stays as
            // it was.
            if (this.RadioTimerOff.IsChecked)
                this.viewModel.TimerMode = TimerMode.Off;
            else if (this.RadioTimerOnLetMeAnswer.IsChecked)
                this.viewModel.TimerMode = TimerMode.OnButLetMeAnswer;
            else if (this.RadioTimerOnGoToNextQuestion.IsChecked)
                this.viewModel.TimerMode = TimerMode.OnDisplayNextQuestion;
        }

        /*** Frequency ***/
     
        async void SetFrequencyValue(object sender, EventArgs e)
        {
            // A null result means no acceptable value was entered, so the current frequency is
            // kept.
            int? newValue = await SettingsViewModel.DisplayPromptAndTryGetValue(
                page: this,
                title: Strings.Frequency,
                initialValue: viewModel.ToneFrequency,
                minValue: SettingsViewModel.FrequencyMinimumValue,
                maxValue: SettingsViewModel.FrequencyMaximumValue);

            if (newValue.HasValue)
                viewModel.ToneFrequency = newValue.Value;
        }

        /*** Volume ***/

        async void SetVolumeValue(object sender, EventArgs e)
        {
            // As with frequency, the volume changes only when the prompt returns a value within
            // the volume bounds.
            int? newValue = await SettingsViewModel.DisplayPromptAndTryGetValue(
                page: this,
                title: Strings.Volume,
                initialValue: viewModel.Volume,
                minValue: SettingsViewModel.VolumeMinimumValue,
                maxValue: SettingsViewModel.VolumeMaximumValue);

            if (newValue.HasValue)
                viewModel.Volume = newValue.Value;
        }

        /*** AddedNoise ***/

        async void SetNoisePercentageValue(object sender, EventArgs e)
        {
            // The noise prompt works in percents, so the level bounds are converted to percents
            // first and the answer is converted back to a level before it is stored.
            var minValuePercents = viewModel.ConvertNoiseLevelToPercents(SettingsViewModel.NoiseLevelMinimumValue);
            var maxValuePercents = viewModel.ConvertNoiseLevelToPercents(SettingsViewModel.NoiseLevelMaximumValue);

            int? newValue = await SettingsViewModel.DisplayPromptAndTryGetValue(
                page: this,
                title: Strings.AddedNoise,
                initialValue: viewModel.NoiseLevelAsPercents,
                minValue: minValuePercents,
                maxValue: maxValuePercents);

            if (newValue.HasValue)
                viewModel.NoiseLevel = viewModel.ConvertNoisePercentsToLevel(newValue.Value);
        }

        /*** TimeLimitForAnswer ***/

        async void SetTimeLimitValue(object sender, EventArgs e)
        {
            // The time limit is prompted in seconds within the view model's minimum and maximum
            // and is stored only when a value comes back.
            int? newValue = await SettingsViewModel.DisplayPromptAndTryGetValue(
                page: this,
                title: Strings.TimeLimitValue,
                initialValue: viewModel.TimeLimitForAnswerSeconds,
                minValue: SettingsViewModel.TimeLimitMinimumValue,
                maxValue: SettingsViewModel.TimeLimitMaximumValue);

            if (newValue.HasValue)
                viewModel.TimeLimitForAnswerSeconds = newValue.Value;
        }

    }

}
