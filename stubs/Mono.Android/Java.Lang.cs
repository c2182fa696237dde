// Stand-in for the Android host (Mono.Android): Java.Lang base types.
namespace Java.Lang
{
    /// <summary>Base of every Java-bound object.</summary>
    public class Object : System.IDisposable
    {
        public Object()
        {
        }

        public Object(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public System.IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable(string message = null) : base(message)
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message = null) : base(message)
        {
        }
    }
}
