/*
 * Loads the page's XAML at runtime, then looks up each named element and stores it in the page's
 * fields so the rest of the page can reach the search bar, keyboards and code lists.
 */
using MorseCode.Resources;
using MorseCode.Classes;
using MorseCode.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;

namespace MorseCode.Views {
    public partial class MorseCodesListPage : ContentPage {
        private void __InitComponentRuntime () {
            // This must run first, because the named elements exist only after the XAML has been
            // loaded.
            Extensions.LoadFromXaml (this, typeof (MorseCodesListPage));
            // Each lookup is a direct cast: a name missing from the XAML leaves the field null,
            // and an element of a different type throws InvalidCastException.
            this.@this = ((global::Xamarin.Forms.ContentPage)this.FindByName ("this"));
            searchBarGrid = ((global::Xamarin.Forms.Grid)this.FindByName ("searchBarGrid"));
            searchBar = ((global::MorseCode.ExtendedSearchBar)this.FindByName ("searchBar"));
            smallMorseKeyboard = ((global::MorseCode.MorseKeyboard)this.FindByName ("smallMorseKeyboard"));
            CodesList = ((global::MorseCode.CollectionViewWithHorizontalSwipe)this.FindByName ("CodesList"));
            CodesListUwp = ((global::Xamarin.Forms.ListView)this.FindByName ("CodesListUwp"));
            bigMorseKeyboard = ((global::MorseCode.BigMorseKeyboard)this.FindByName ("bigMorseKeyboard"));
        }
    }
}
