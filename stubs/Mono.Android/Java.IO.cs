// Stand-in for the Android host (Mono.Android): Java.IO.
namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message = null) : base(message)
        {
        }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message = null) : base(message)
        {
        }
    }
}
