using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MorseCode.ViewModels;
using MorseCode.Models;
using Microsoft.AppCenter.Crashes;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorseCodesListPage : ContentPage
    {
    }
}
