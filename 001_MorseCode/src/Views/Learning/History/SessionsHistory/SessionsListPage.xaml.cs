/*
 * Code-behind for the sessions page, using the same order of steps: pass the page name to Logger
 * at construction and on each appearance, then await PageContentView's own OnAppearing.
 */
using MorseCode.Resources;
using MorseCode.Services;
using MorseCode.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MorseCode.Views.Learning.History.SessionsHistory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SessionsListPage : ContentPage
    {
        private SessionsListViewModel ViewModel => BindingContext as SessionsListViewModel;
        public SessionsListPage()
        {
            Logger.SetPage("SessionsListPage");
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            Logger.SetPage("SessionsListPage");

            base.OnAppearing();

            // This is awaited after base.OnAppearing, so the content view's work starts only once
            // the base handling has run.
            await PageContentView.OnAppearing();
        }
    }
}
