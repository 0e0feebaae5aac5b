// Stand-in for the Java.Lang binding of Mono.Android: the base object and the exceptions 002 uses.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Handle is a fixed non-zero pointer in this stub, not the JNI reference to a Java peer as
        /// in Mono.Android.
        /// </summary>
        public IntPtr Handle { get; } = new IntPtr(1);

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public sealed class Boolean : Object
    {
        public static Boolean True { get; } = new Boolean(true);

        public Boolean(bool value)
        {
            Value = value;
        }

        public bool Value { get; }

        public override bool Equals(object obj) => obj is Boolean b && b.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();
    }

    public class Throwable : System.Exception
    {
    }

    public class Exception : Throwable
    {
    }

    public class RuntimeException : Exception
    {
    }

    public class IllegalStateException : RuntimeException
    {
    }
}
