/*
 * Chooses which of two data templates displays a Morse code item, depending on whether the item
 * has mnemonics.
 */
using MorseCode.Models;
using Xamarin.Forms;

namespace MorseCode.Views.Learning
{
    public class NewLevelMorseCodeItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CodeWithMnemonicsTemplate { get; set; }
        public DataTemplate CodeWithoutMnemonicsTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A non-MorseCodeItem input throws an InvalidCastException here.
            var morseItem = (MorseCodeItem) item;
            // Both null and empty mnemonics fall through to the without-mnemonics template.
            if (!string.IsNullOrEmpty(morseItem.Mnemonics))
            {
                return CodeWithMnemonicsTemplate;
            }

            return CodeWithoutMnemonicsTemplate;
        }
    }
}
