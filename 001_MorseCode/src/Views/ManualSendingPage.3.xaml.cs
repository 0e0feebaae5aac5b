/*
 * Binds page controls by property name to ManualSendingViewModel, so the page's binding context
 * must expose those properties.
 */
using MorseCode.ViewModels;
using Xamarin.Forms;

namespace MorseCode.Views
{
    public partial class ManualSendingPage
    {
        private void ApplyViewModelBindings()
        {
            // The output-type selector is taken as the sound radio button's parent; if that parent
            // isn't a VisualElement, it stays unbound.
            if (RadioOutputSound.Parent is VisualElement outputTypeSelection)
                outputTypeSelection.SetBinding(IsEnabledProperty, nameof(ManualSendingViewModel.OutputTypeCanBeChanged));

            var instructionsLabel = new Label();
            instructionsLabel.SetBinding(Label.TextProperty, nameof(ManualSendingViewModel.InstructionsForUserText));
            // With no row or column set, the Grid places the label at row 0, column 0.
            pageGrid.Children.Add(instructionsLabel);

            sendButton.SetBinding(ImageButton.SourceProperty, nameof(ManualSendingViewModel.SendButtonIcon));
            sendButton.SetBinding(AutomationProperties.HelpTextProperty, nameof(ManualSendingViewModel.SendButtonHint));
        }
    }
}
