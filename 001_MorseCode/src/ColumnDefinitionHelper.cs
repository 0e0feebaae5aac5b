/*
 * Builds Grid column collections of star-sized columns, either two equal ones or one full-width
 * one, as a new collection on each call.
 */
using Xamarin.Forms;

namespace MorseCode
{
    public static class ColumnDefinitionHelper
    {
        public static ColumnDefinitionCollection CreateTwoClumnsDefintion()
        {
            // Two Star columns share the width evenly, so a 400-unit grid gets 200 and 200.
            return new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            };
        }

        public static ColumnDefinitionCollection CreateOneOnltColumnsDefintion()
        {
            return new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star }
            };
        }
    }
}
