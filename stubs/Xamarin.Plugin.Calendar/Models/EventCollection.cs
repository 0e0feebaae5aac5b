// Stand-in for Xamarin.Plugin.Calendar.Models.EventCollection (package not served here): the events of each day.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Plugin.Calendar.Models
{
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
    }
}
