/*
 * Keys Morse output by hand: pressing and releasing a control, or on Windows the s, S or space
 * key, runs the view model's turn-on and turn-off commands. The constructor builds settings and
 * the view model, then checks the radio button for the stored output type, and radio changes write
 * the type back. OnAppearing initializes the view model, saves this section as current and
 * subscribes to keyboard and Android lifecycle events. OnDisappearing removes those subscriptions
 * and releases the view model.
 */
using MorseCode.Services;
using MorseCode.Services.Settings;
using MorseCode.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    public partial class ManualSendingPage : ContentPage
    {
        /// <summary>
        /// Null whenever BindingContext holds something else, which is why the handlers check it.
        /// </summary>
        public ManualSendingViewModel ViewModel => BindingContext as ManualSendingViewModel;
        readonly ApplicationSettings settings;

        /// <summary>
        /// Any of these three characters works as the send key: key down turns output on and key up
        /// turns it off, so holding the key holds the signal.
        /// </summary>
        const char SendKey = 's';
        const char SendKey2 = 'S';
        const char SendKey3 = ' ';

        public ManualSendingPage()
        {
            Logger.SetPage(nameof(ManualSendingPage));
            IToast toast = DependencyService.Get<IToast>();
            var sRepository = new SettingsRepository();
            settings = new ApplicationSettings(sRepository);
            // The view model must exist before the switch below reads its OutputType.
            BindingContext = new ManualSendingViewModel(toast, settings);
            InitializeComponent();

            // Runs after InitializeComponent because the radio buttons exist only from then on. A
            // value outside these three cases leaves no button checked.
            switch (ViewModel.OutputType)
            {
                case ManualSendingOutputType.Flashlight:
                    RadioOutputFlashlight.IsChecked = true;
                    break;
                case ManualSendingOutputType.Speaker:
                    RadioOutputSound.IsChecked = true;
                    break;
                case ManualSendingOutputType.Vibrations:
                    RadioOutputVibrations.IsChecked = true;
                    break;
            }
        }

        private async void AndroiOnPause(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                await ViewModel.OnAndroidPause();
            }
        }
        private async void AndroiOnResume(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                await ViewModel.OnAndroidResume();
            }
        }

        protected override async void OnAppearing()
        {
            Logger.SetPage(nameof(ManualSendingPage));
            await ViewModel.Init(settings);

            // Awaited at once, so the saved section is current before the page subscribes to any
            // events.
            settings.CurrentApplicationSection = CurrentApplicationSection.ManualSending;
            await settings.ForceSaveAsync();

            // Keyboard sending is wired only on Windows, and the same check guards removal in
            // OnDisappearing.
            if (PlatformHelper.IsWindows == true)
            {
                KeyboardController.KeyDown += KeyDown;
                KeyboardController.KeyUp += KeyUp;
            }

            AndroidLifeCycle.OnPause += AndroiOnPause;
            AndroidLifeCycle.OnResume += AndroiOnResume;
            
            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            if (PlatformHelper.IsWindows == true)
            {
                KeyboardController.KeyDown -= KeyDown;
                KeyboardController.KeyUp -= KeyUp;
            }

            // Lifecycle handlers stay attached while Release is awaited, so a pause or resume in
            // that time still reaches the view model.
            await ViewModel.Release();
            AndroidLifeCycle.OnPause -= AndroiOnPause;
            AndroidLifeCycle.OnResume -= AndroiOnResume;
            base.OnDisappearing();
        }

        private void TurnOutputOn(object sender, EventArgs e)
        {
            ViewModel?.TurnOnCommand?.Execute(null);
        }

        private void TurnOutputOff(object sender, EventArgs e)
        {
            ViewModel?.TurnOffCommand?.Execute(null);
        }

        private void OutputTypeChanged(object sender, EventArgs e)
        {
            // Buttons are tested in a fixed order and the first checked one wins. If none is
            // checked, OutputType is left unchanged.
            if (RadioOutputFlashlight.IsChecked == true)
            {
                ViewModel.OutputType = ManualSendingOutputType.Flashlight;
                return;
            }
            if (RadioOutputSound.IsChecked == true)
            {
                ViewModel.OutputType = ManualSendingOutputType.Speaker;
                return;
            }
            if (RadioOutputVibrations.IsChecked == true)
            {
                ViewModel.OutputType = ManualSendingOutputType.Vibrations;
                return;
            }
        }

        void KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == SendKey
                || e.KeyCode == SendKey2
                || e.KeyCode == SendKey3)
            {
                ViewModel?.TurnOnCommand?.Execute(null);
            }
        }

        void KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == SendKey
                || e.KeyCode == SendKey2
                || e.KeyCode == SendKey3)
            {
                ViewModel?.TurnOffCommand?.Execute(null);
            }
        }
    }
}
