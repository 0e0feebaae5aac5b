/*
 * A popup dialog whose buttons play Morse code strings through one shared player, and whose OK
 * button closes it. Playback is stopped and the player's resources released both when the dialog
 * closes and when the page disappears.
 */
using MorseCode.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewLevelDialog : DefaultPopup
    {
        public NewLevelDialog()
        {
            // The size bounds are assigned before UpdateSize runs, so that call sees them.
            MinSize = new Size(300, 200);
            MaxSize = new Size(700, 600);
            UpdateSize();
            InitializeComponent();
        }

        protected override void ReleaseResourcesBeforeClosingDialog()
        {
            base.ReleaseResourcesBeforeClosingDialog();
            // Playback stops before resources are released, and both calls are skipped when there
            // is no player.
            morsePlayer?.StopPlaying();
            morsePlayer?.ReleaseResources();
        }

        private void OkClicked(object sender, EventArgs e)
        {
            CloseDialog();
        }

        public async void PlayButtonClicked(object sender, EventArgs e)
        {
            // The code to play comes from the pressed button's CommandParameter.
            string code = (sender as Button).CommandParameter as string;
            await PlayCode(code).ConfigureAwait(false);
        }

        public async Task PlayCode(string code)
        {
            // A press while a code is still playing is ignored; it does not queue the code or
            // restart playback.
            if (morsePlayer.IsPlaying)
            {
                return;
            }
            morsePlayer.MorseCodeToBePlayed = code;
            await morsePlayer.PlayAsync().ConfigureAwait(false);
        }

        public void OnPageDisappearing()
        {
            morsePlayer?.StopPlaying();
            morsePlayer?.ReleaseResources();
        }
    }
}
