/*
 * Shows a learning history page whose layout comes entirely from compiled XAML, with no
 * code-behind logic.
 */
using MorseCode.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LearningHistoryPage3 : ContentPage
    {
        public LearningHistoryPage3()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
