/*
 * A single-key Morse keyboard whose layout comes from compiled XAML; it applies visibility, help
 * text and enabled state, passed into its overrides, to its XAML-named buttons.
 */
using MorseCode.Resources;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SingleKeyMorseKeyboard : MorseKeyboardBase
    {
        public SingleKeyMorseKeyboard()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the XAML button fields are already assigned
            // if it uses them.
            UpdateSeparatorSettings();
        }

        public String SendingButtonText
        {
            // Rebuilt on every read, e.g. dot glyph, " / ", dash glyph.
            get { return FontTools.DotForDisplay + " / " + FontTools.DashForDisplay; }
        }

        protected override void UpdateSeparatorButtons(Boolean spaceButtonVisible, String spaceButtonHelpText, Boolean slashButtonVisible, String slashButtonHelpText, Boolean backspaceButtonVisible, Boolean okButtonVisible)
        {
            AddSpaceButton.IsVisible = spaceButtonVisible;
            // Each help text goes to both the tooltip and the accessibility help text, so pointer
            // and screen-reader users get the same hint.
            AddSpaceButton.Tooltip = spaceButtonHelpText;
            AutomationProperties.SetHelpText(AddSpaceButton, spaceButtonHelpText);
            AddSlashButton.IsVisible = slashButtonVisible;
            AddSlashButton.Tooltip = slashButtonHelpText;
            AutomationProperties.SetHelpText(AddSlashButton, slashButtonHelpText);
            BackspaceButton.IsVisible = backspaceButtonVisible;
            OkButton.IsVisible = okButtonVisible;
        }

        protected override void UpdateOkButtonEnabled(Boolean enabled)
        {
            OkButton.IsEnabled = enabled;
        }
    }
}
