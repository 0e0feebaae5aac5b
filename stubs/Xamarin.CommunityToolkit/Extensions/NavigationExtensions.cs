// Stand-in for Xamarin.CommunityToolkit.Extensions.NavigationExtensions (package not served here):
// the popup's content is shown as a modal page until the popup is dismissed or the page is closed.
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        public static async Task<T> ShowPopupAsync<T>(this INavigation navigation, Popup<T> popup)
        {
            var page = new ContentPage
            {
                Content = popup.Content,
                BackgroundColor = popup.BackgroundColor,
                FlowDirection = popup.FlowDirection,
            };
            page.SetBinding(BindableObject.BindingContextProperty, new Binding(nameof(BindableObject.BindingContext), source: popup));
            page.Disappearing += (sender, e) => popup.Dismiss(null);

            await navigation.PushModalAsync(page);
            var result = await popup.Result;
            if (navigation.ModalStack.LastOrDefault() == page)
            {
                await navigation.PopModalAsync();
            }
            return result;
        }
    }
}
