/*
 * Shows one day's learning session result in a XAML-defined view, whose bindings read their values
 * from whatever result is set as the binding context.
 */
using MorseCode.Models;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.Calendar
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class ResultsDaySummary : ContentView
    {
        public void SetSummary(LearningSessionResult dayResults)
        {
            // Replacing the binding context makes every binding in the view re-read from the new
            // result.
            BindingContext = dayResults;
        }

        public ResultsDaySummary ()
        {
            InitializeComponent ();
        }
    }
}
