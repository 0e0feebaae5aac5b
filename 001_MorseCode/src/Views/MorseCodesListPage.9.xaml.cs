/*
 * Backs a page listing Morse code entries: tapping a list item pushes a details page for that
 * item, and each of four buttons opens a modal carousel navigation page fed only the static groups
 * whose Name equals one fixed string. The constructor and the button handlers pass any exception,
 * with the page's full type name and the member's name, to Core.IOS_ErrorReportAlert rather than
 * letting it escape.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MorseCode.Models;
using MorseCode.ViewModels;
using static MorseCode.Models.Values;

namespace MorseCode.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MorseCodesListPage : ContentPage
    {
        public MorseCodesListPage()
        {
            try
            {
                // If loading the compiled XAML throws, the error is reported under the
                // constructor's name and construction still completes.
                InitializeComponent();
            }
            catch (Exception ex)
            { Core.IOS_ErrorReportAlert(ex, this.GetType().FullName, nameof(MorseCodesListPage)); }
        }

        async void ListViewItem_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is cast straight to MorseCodeItem before it is handed to the details
            // page.
            await Navigation.PushAsync(new MorseCodeDetailsPage((MorseCodeItem)e.Item));
        }

        async void LetsLearnButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // The name test is exact and case-sensitive, so the carousel gets only the group
                // named "Words", or an empty collection if no group has that name. Awaiting the
                // push lets a navigation failure reach the catch.
                await Navigation.PushModalAsync(new MorseCodeItemsCarouselNavPage()
                {
                    ItemsSource = new ObservableCollection<MorseCodeItemsGroup>(
                    MorseCodeStaticData.MorseCodeItemsGroups.Where(x => x.Name == "Words")),
                    Index = 0
                });
            }
            catch (Exception ex)
            { Core.IOS_ErrorReportAlert(ex, this.GetType().FullName, nameof(LetsLearnButtonClicked)); }
        }

        async void LetsListenButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the learn button, here selecting the "Morse Code" group.
                await Navigation.PushModalAsync(new MorseCodeItemsCarouselNavPage()
                {
                    ItemsSource = new ObservableCollection<MorseCodeItemsGroup>(
                        MorseCodeStaticData.MorseCodeItemsGroups.Where(x => x.Name == "Morse Code")),
                    Index = 0
                });
            }
            catch (Exception ex)
            { Core.IOS_ErrorReportAlert(ex, this.GetType().FullName, nameof(LetsListenButtonClicked)); }
        }

        async void LetsReadButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Same pattern, selecting the "Characters" group.
                await Navigation.PushModalAsync(new MorseCodeItemsCarouselNavPage()
                {
                    ItemsSource = new ObservableCollection<MorseCodeItemsGroup>(
                        MorseCodeStaticData.MorseCodeItemsGroups.Where(x => x.Name == "Characters")),
                    Index = 0
                });
            }
            catch (Exception ex)
            { Core.IOS_ErrorReportAlert(ex, this.GetType().FullName, nameof(LetsReadButtonClicked)); }
        }

        async void LetsMemorizeButtonClicked(object sender, EventArgs e)
        {
            try
            {
                // Same pattern, selecting the "Numbers" group.
                await Navigation.PushModalAsync(new MorseCodeItemsCarouselNavPage()
                {
                    ItemsSource = new ObservableCollection<MorseCodeItemsGroup>(
                        MorseCodeStaticData.MorseCodeItemsGroups.Where(x => x.Name == "Numbers")),
                    Index = 0
                });
            }
            catch (Exception ex)
            { Core.IOS_ErrorReportAlert(ex, this.GetType().FullName, nameof(LetsMemorizeButtonClicked)); }
        }
    }
}
