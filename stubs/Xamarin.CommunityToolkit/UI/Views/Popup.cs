// Stand-in for Xamarin.CommunityToolkit.UI.Views.BasePopup and Popup<T> (package not served here):
// a popup holds a view and ends with the result given to Dismiss.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public abstract class BasePopup : VisualElement
    {
        public View Content { get; set; }

        public Size Size { get; set; }
    }

    public abstract class Popup<T> : BasePopup
    {
        private readonly TaskCompletionSource<T> result = new TaskCompletionSource<T>();

        public Task<T> Result => result.Task;

        public void Dismiss(object result)
        {
            this.result.TrySetResult(result is T value ? value : default);
        }
    }
}
