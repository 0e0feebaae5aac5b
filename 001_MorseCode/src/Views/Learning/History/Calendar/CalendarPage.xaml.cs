/*
 * Shows the calendar content when the page appears and awaits that content's own OnAppearing; on
 * Windows it waits 500 ms before that call and forces a layout after it.
 */
using MorseCode.ViewModels;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage
    {
        /// <summary>
        /// Yields null when the binding context is not a CalendarViewModel.
        /// </summary>
        private CalendarViewModel Viewmodel => this.BindingContext as CalendarViewModel;

        public CalendarPage() => this.InitializeComponent();

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            this.calendarContent.IsVisible = true;
            // This is a direct cast, so content of another type throws, while null content skips
            // the call.
            var calendar = (CalendarPageContent)this.calendarContent.Content;

            if (calendar is not null)
            {
                if (PlatformHelper.IsWindows)
                {
                    await System.Threading.Tasks.Task.Delay(500).ConfigureAwait(true);
                }

                await calendar.OnAppearing().ConfigureAwait(true);
            }

            if (PlatformHelper.IsWindows)
            {
                // Runs after the calendar's OnAppearing has finished.
                this.ForceLayout();
            }
        }
    }
}
