/*
 * A BoxView subclass with no added members, so it behaves as a plain BoxView.
 */
using Xamarin.Forms;

namespace MorseCode.Views
{
    public class ExtendedBoxView : BoxView
    {
    }
}
