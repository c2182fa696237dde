// Stand-in for the Android host (Mono.Android): Java.Lang.
using System.Globalization;

namespace Java.Lang
{
    /// <summary>Base of every Java-bound object.</summary>
    public class Object : System.IDisposable
    {
        public Object()
        {
        }

        /// <summary>
        /// transfer is ignored here; in Mono.Android it decides who owns and releases the handle.
        /// </summary>
        public Object(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public System.IntPtr Handle { get; }

        public Class Class => new Class(GetType());

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator string(Object value) => value?.ToString();

        public static implicit operator Object(int value) => new Boxed(value);

        public static implicit operator Object(double value) => new Boxed(value);

        public static implicit operator Object(bool value) => new Boxed(value);

        public static implicit operator Object(byte[] value) => value == null ? null : new JavaArray(value);

        public static explicit operator byte[](Object value) => value == null ? null : ((JavaArray)value).Bytes;
    }

    /// <summary>A .NET byte array passed where a Java object is expected (a Java byte[]).</summary>
    internal sealed class JavaArray : Object
    {
        public JavaArray(byte[] bytes)
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
    }

    /// <summary>A .NET value passed where a Java object is expected (as Integer, Double, Boolean do).</summary>
    internal sealed class Boxed : Number
    {
        public Boxed(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override float FloatValue() => System.Convert.ToSingle(Value, CultureInfo.InvariantCulture);

        public override string ToString() => Value is bool b ? (b ? "true" : "false") : System.Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public abstract class Number : Object
    {
        public abstract float FloatValue();
    }

    public class Class : Object
    {
        private readonly System.Type _type;

        public Class(System.Type type)
        {
            _type = type;
        }

        public string SimpleName => _type.Name;

        /// <summary>The class's full name (its C# namespace and name).</summary>
        public string Name => _type.FullName;

        public static Class FromType(System.Type type) => new Class(type);

        internal System.Type Type => _type;
    }

    public interface ICharSequence
    {
        int Length();

        string ToString();
    }

    public static class ICharSequenceExtensions
    {
        public static string SubSequence(this ICharSequence text, int start, int end)
        {
            return text.ToString().Substring(start, end - start);
        }
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value ?? "";
        }

        /// <summary>Decodes the bytes in the platform charset, UTF-8.</summary>
        public String(byte[] data) : this(data, 0, data.Length)
        {
        }

        public String(byte[] data, int offset, int byteCount)
        {
            _value = System.Text.Encoding.UTF8.GetString(data, offset, byteCount);
        }

        public int Length() => _value.Length;

        /// <summary>Encodes the text in the platform charset, UTF-8.</summary>
        public byte[] GetBytes() => System.Text.Encoding.UTF8.GetBytes(_value);

        /// <summary>Equal to a string of the same characters, as in Java.</summary>
        public override bool Equals(object obj) => obj is String other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();

        public override string ToString() => _value;
    }

    public sealed class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder _builder = new System.Text.StringBuilder();

        public StringBuilder Append(string text)
        {
            _builder.Append(text);
            return this;
        }

        public override string ToString() => _builder.ToString();
    }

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

    public class SecurityException : Exception
    {
        public SecurityException(string message = null) : base(message)
        {
        }
    }

    /// <summary>A thread, compared by the .NET thread it is.</summary>
    public sealed class Thread : Object
    {
        private readonly System.Threading.Thread _thread;

        private Thread(System.Threading.Thread thread)
        {
            _thread = thread;
        }

        internal static Thread Of(System.Threading.Thread thread) => new Thread(thread);

        public static Thread CurrentThread() => new Thread(System.Threading.Thread.CurrentThread);

        /// <summary>
        /// A negative -1 blocks forever here and other negatives throw ArgumentOutOfRangeException,
        /// where Java throws IllegalArgumentException for any negative value; values above
        /// int.MaxValue wrap in this cast.
        /// </summary>
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);

        public override bool Equals(object obj) => obj is Thread other && other._thread == _thread;

        public override int GetHashCode() => _thread?.GetHashCode() ?? 0;

        public static bool operator ==(Thread a, Thread b) => Equals(a, b);

        public static bool operator !=(Thread a, Thread b) => !Equals(a, b);
    }

    public static class JavaSystem
    {
        public static void Exit(int status)
        {
            System.Environment.Exit(status);
        }
    }

    public sealed class Runtime : Object
    {
        private static readonly Runtime _runtime = new Runtime();

        private Runtime()
        {
        }

        public static Runtime GetRuntime() => _runtime;

        /// <summary>
        /// Runs no Android tool (there is none here, logcat included): the process has ended and
        /// its output is empty.
        /// </summary>
        public Process Exec(string command) => new Process();
    }

    public class Process : Object
    {
        public System.IO.Stream InputStream { get; } = new System.IO.MemoryStream(new byte[0], false);
    }
}
