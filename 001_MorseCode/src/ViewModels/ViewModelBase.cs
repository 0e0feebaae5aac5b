/*
 * Base for view models that raise PropertyChanged for bindings. Each setter helper compares the
 * new value with EqualityComparer.Default and returns false without side effects when nothing
 * changed. On a change, the helper stores the value first, then runs the optional onChanged
 * callback, then notifies. One variant sends exceptions to a callback, and another uses that
 * variant on UWP only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MorseCode.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool PlatformIsAndroid => PlatformHelper.IsAndroid;
        protected bool PlatformIsUWP => PlatformHelper.IsWindows;


        /// <summary>
        /// propertyName defaults to the calling property's name. onChanged runs before
        /// notification, so handlers already see any state the callback updated.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }


        /// <summary>
        /// Both stores are written before the single onChanged call and before any event, so
        /// handlers never see a half-updated pair. Only the stores that actually changed raise an
        /// event.
        /// </summary>
        protected virtual bool SetPropertiesCouple<T1, T2>(ref T1 backingStore1, T1 value1, string propertyName1, ref T2 backingStore2, T2 value2, string propertyName2, Action onChanged = null)
        {
            var propertyChanged1 = !EqualityComparer<T1>.Default.Equals(backingStore1, value1);
            var propertyChanged2 = !EqualityComparer<T2>.Default.Equals(backingStore2, value2);

            if (!propertyChanged1 && !propertyChanged2)
            {
                return false;
            }

            if (propertyChanged1)
            {
                backingStore1 = value1;
            }
            if (propertyChanged2)
            {
                backingStore2 = value2;
            }

            onChanged?.Invoke();

            if (propertyChanged1)
            {
                OnPropertyChanged(propertyName1);
            }
            if (propertyChanged2)
            {
                OnPropertyChanged(propertyName2);
            }
            return true;
        }


        /// <summary>
        /// The store is updated before the try block and stays updated even if something throws. If
        /// onChanged throws, no PropertyChanged is raised, and without onError the exception is
        /// silently dropped.
        /// </summary>
        protected virtual bool SetPropertyAndCatchExceptions<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null, Action<Exception> onError = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }

            backingStore = value;

            try
            {
                onChanged?.Invoke();

                OnPropertyChanged(propertyName);
            }
            catch (Exception ex)
            {
                onError?.Invoke(ex);
            }

            return true;
        }

        /// <summary>
        /// The choice depends on PlatformIsUWP: on UWP, exceptions go to onError, while on other
        /// platforms they propagate to the setter's caller.
        /// </summary>
        protected virtual bool SetPropertyAndForUwpCatchExceptions<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null, Action<Exception> onError = null)
        {
            if (PlatformIsUWP)
            {
                return SetPropertyAndCatchExceptions(ref backingStore, value, propertyName, onChanged, onError);
            }

            return SetProperty(ref backingStore, value, propertyName, onChanged);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
