using MorseCode.ViewModels;
using Xamarin.Forms;
using MorseCode.Models;
using MorseCode.ViewModels.ListItem;

namespace MorseCode.Views
{
    public partial class MorseCodesListPage : ContentPage
    {

    }
}
