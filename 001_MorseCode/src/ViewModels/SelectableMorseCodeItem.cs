/*
 * Wraps a Morse code item with a selection flag that raises property change notifications.
 */
using MorseCode.Models;

namespace MorseCode.ViewModels
{
    public class SelectableMorseCodeItem : ViewModelBase
    {
        public MorseCodeItem Item { get; set; }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
