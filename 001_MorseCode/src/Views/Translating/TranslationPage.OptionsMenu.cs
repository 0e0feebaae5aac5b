/*
 * Connects the options menu's inner view to this page and its view model, then opens or closes the
 * three-dots menu on each click depending on threeDotsMenuOpened.
 */
using System;

using Xamarin.Essentials;

using Xamarin.Forms;

using MorseCode.Models;
using MorseCode.ViewModels;

namespace MorseCode.Views.Translating
{
    public partial class TranslationPage : ContentPage
    {
        void InitializeMenuForTranslationPage()
        {
            OptionsMenu.InnerView.Page = this;
            // Hands the inner view this page's close routine so it can close the menu itself.
            OptionsMenu.InnerView.CloseMenuRequested = CloseMenuAsync;

            OptionsMenu.InnerView.BindingContext = viewModel;

            UpdateTreeDotsMenuSize();
        }

        async void OpenMenu_Clicked(object sender, EventArgs e)
        {
            // Branches on the open flag.
            if (!threeDotsMenuOpened)
            {
                await OpenMenuAsync();
            }
            else
            {
                await CloseMenuAsync();
            }
        }
    }
}
