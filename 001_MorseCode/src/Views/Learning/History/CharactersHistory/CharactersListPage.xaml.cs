/*
 * Code-behind for a page that passes its name to Logger when built and each time it appears, then
 * hands the appearing event on to its PageContentView.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.CharactersHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CharactersListPage : ContentPage
    {
        private CharactersHistoryListViewModel ViewModel => BindingContext as CharactersHistoryListViewModel;

        public CharactersListPage()
        {
            Logger.SetPage("CharactersListPage");
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // This repeats the constructor's call because the constructor runs once, while
            // OnAppearing runs every time the page is shown again.
            Logger.SetPage("CharactersListPage");

            base.OnAppearing();

            await PageContentView.OnAppearing();
        }
    }
}
