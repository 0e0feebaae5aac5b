/*
 * Shows the history calendar and, each time it appears, tags logging with this page and has the
 * bound CalendarViewModel load its events.
 */
using MorseCode.Services;
using MorseCode.ViewModels;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPageContent : ContentView
    {
        /// <summary>
        /// Null when the binding context is not a CalendarViewModel; Init then throws on the
        /// LoadEventsAsync call.
        /// </summary>
        private CalendarViewModel ViewModel => BindingContext as CalendarViewModel;
        public CultureInfo Culture => LanguageSelectorService.GetCurrentCulture();
        public CalendarPageContent()
        {
            Logger.SetPage(nameof(CalendarPageContent));

            InitializeComponent();
        }
        public Task OnAppearing()
            => Init();
        public async Task Init()
        {
            Logger.SetPage(nameof(CalendarPageContent));
            _ = calendar.SelectedDate;
            // Nothing runs after this await, so resuming off the UI thread affects nothing here.
            await ViewModel.LoadEventsAsync().ConfigureAwait(false);
        }
    }
}
