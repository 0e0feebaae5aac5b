using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace MorseCode.Views
{
    /// <summary>
    /// Creates its content the first time it is visible, so hidden parts of a page cost nothing until shown.
    /// </summary>
    public class VisibilityLazyView<T> : ContentView where T : View, new()
    {
        public Action ActionAfterViewIsLoaded { get; set; }

        public T InnerView { get; private set; }

        public void EnsureLoadedIfVisible()
        {
            if (InnerView != null || !IsVisible)
            {
                return;
            }

            InnerView = new T();
            Content = InnerView;
            ActionAfterViewIsLoaded?.Invoke();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == IsVisibleProperty.PropertyName)
            {
                EnsureLoadedIfVisible();
            }
        }
    }
}
