/*
 * Marker attribute with an AllMembers flag and no behavior of its own.
 */
using System;

namespace MorseCode
{
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public PreserveAttribute() { }
    }
}
