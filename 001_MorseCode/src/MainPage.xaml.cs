/*
 * Turns the text typed in MessageTextBox into morse code and plays it. Every text change runs the
 * converter, then either shows the morse string in MorseTextBox or shows which character was
 * rejected. The two click sounds load with the page, and the first Play click builds a MorsePlayer
 * from them, the flash canvas and the progress bar; later clicks reuse it. Tapping the canvas asks
 * the player to stop, and the typed text is kept in page state so it survives tombstoning.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Audio;
using MorseCode.Model;
using System.Windows.Resources;
using Microsoft.Xna.Framework;

namespace MorseCode
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Shared by every conversion; its InvalidChar is read after a failed conversion to build
        /// the error message.
        /// </summary>
        private MorseConverter _converter;
        private MorsePlayer _player;
        /// <summary>
        /// Short and long click sounds, filled in PhoneApplicationPage_Loaded and handed to
        /// MorsePlayer as its dot and dash sounds.
        /// </summary>
        private SoundEffect _morse20, _morse50;

        // Constructor
        public MainPage()
        {
            InitializeComponent();
            _converter = new MorseConverter();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            StreamResourceInfo sri = App.GetResourceStream(new Uri("Sounds\\morse_020.wav", UriKind.Relative));           
            Stream stream = sri.Stream;
            _morse20 = SoundEffect.FromStream(stream);

            sri = App.GetResourceStream(new Uri("Sounds\\morse_050.wav", UriKind.Relative));
            stream = sri.Stream;
            _morse50 = SoundEffect.FromStream(stream);

        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            if (_player == null)
            {
                // Created lazily so it receives the sound effects loaded in
                // PhoneApplicationPage_Loaded; the same player and its stop flag serve every later
                // message.
                _player = new MorsePlayer(_morse20, _morse50, MorseCanvas, MorseProgressBar);
            }

            // Converts again rather than reading MorseTextBox, so a message with a rejected
            // character never reaches the player.
            string morse = UpdateMorseMessage();

            if (morse != null)
            {
                _player.Play(morse);
            }
        }

        /// <summary>
        /// Run the message through the morse code converter. 
        /// </summary>
        /// <returns>The morse code translation of the message, or null if it couldn't be converted.</returns>
        private string UpdateMorseMessage()
        {
            string morseMessage = _converter.ConvertStringToMorse(MessageTextBox.Text);
            if (morseMessage == null)
            {
                this.ErrorTextBlock.Visibility = System.Windows.Visibility.Visible;
                this.ErrorTextBlock.Text = string.Format("Character {0} is not allowed.", _converter.InvalidChar);
            }
            else
            {
                this.ErrorTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                this.MorseTextBox.Text = morseMessage;
            }

            return morseMessage;            
        }

        private void MessageTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateMorseMessage();
        }

        

        private void MorseCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _player.Stop();
        }

        /// <summary>
        /// Save the text to the page state.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            this.State["message"] = this.MessageTextBox.Text;
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Restore the morse message if tombstoned.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // State only holds the message after OnNavigatedFrom stored it, and it is read back
            // only when the app reports it was tombstoned; otherwise the text box still has its
            // text.
            if ((App.Current as App).WasTombstoned)
            {
                this.MessageTextBox.Text = this.State["message"].ToString();
            }
            base.OnNavigatedTo(e);
        }   
    }
}
