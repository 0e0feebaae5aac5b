/*
 * A Xamarin.Forms content view whose layout comes entirely from its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.SessionsHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionsStatistics : global::Xamarin.Forms.ContentView
    {
        public SessionsStatistics()
        {
            // Builds the XAML-declared child elements; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
