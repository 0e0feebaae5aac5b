/*
 * Loads the compiled XAML page and binds both code lists to the DisplayItems property of whatever
 * binding context the page receives.
 */
using MorseCode.Models;
using MorseCode.Resources;
using MorseCode.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\QCodesListPage.xaml")]
    public partial class QCodesListPage : ContentPage
    {
        public QCodesListPage()
        {
            // This must run first, because it creates CodesList and CodesListUwp.
            InitializeComponent();
            CodesList.SetBinding(ItemsView.ItemsSourceProperty, nameof(QCodesListViewModel.DisplayItems));
            // Both lists share one source.
            CodesListUwp.SetBinding(ListView.ItemsSourceProperty, nameof(QCodesListViewModel.DisplayItems));
        }
    }
}
