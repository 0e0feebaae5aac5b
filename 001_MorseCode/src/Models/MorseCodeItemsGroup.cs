/*
 * A named list of Morse items with a description, used as one group of items; the constructor
 * copies the given items into the group.
 */
using System.Collections.Generic;

namespace MorseCode.Models
{
    public class MorseCodeItemsGroup : List<MorseCodeItem>
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsFirstItem { get; set; }

        public MorseCodeItemsGroup(string name, string description, List<MorseCodeItem> items, bool isFirstItem)
            : base(items)
        {
            Name = name;
            Description = description;
            IsFirstItem = isFirstItem;
        }
    }
}
