/*
 * Lazily walks a view tree depth-first and yields every descendant of type T, in child order.
 */
using System.Collections.Generic;
using Android.Views;

namespace MorseCode.Droid.Renderers;

public static class MorseViewGroupExtensions
{
    public static IEnumerable<T> GetChildrenOfType<T>(this ViewGroup self) where T : View
    {
        for (int index = 0; index < self.ChildCount; index++)
        {
            View currentChild = self.GetChildAt(index);
            // A child matching T is yielded and not searched further, so matches nested inside it
            // are skipped; any other ViewGroup is recursed into.
            switch (currentChild)
            {
                case T match:
                    yield return match;
                    break;
                case ViewGroup group:
                {
                    var children = group.GetChildrenOfType<T>();
                    foreach (T child in children)
                    {
                        yield return child;
                    }

                    break;
                }
            }
        }
    }
}
