/*
 * A Xamarin.Forms page whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using MorseCode.Models;
using MorseCode.ViewModels;
using System.Timers;
using SQLite;
using Plugin.Calendar.Models;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QCodesListPage : ContentPage
    {
        public QCodesListPage()
        {
            // Builds the controls declared in XAML; named elements stay unset until this call
            // returns.
            InitializeComponent();
        }
    }
}
