// Stand-in for the Android host (Mono.Android): Java.IO.
using System.IO;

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

    /// <summary>A path on the file system, as java.io.File.</summary>
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path)
        {
            Path = path;
        }

        public File(string parent, string child)
        {
            Path = System.IO.Path.Combine(parent, child);
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            // A path that cannot be made throws here, unlike java.io.File.mkdirs, which returns
            // false.
            Directory.CreateDirectory(Path);
            return true;
        }

        /// <summary>Makes the file when it does not exist; a missing parent folder throws, as in Java.</summary>
        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            var parent = System.IO.Path.GetDirectoryName(AbsolutePath);
            if (!Directory.Exists(parent))
                throw new IOException($"No such file or directory: {Path}");
            using (System.IO.File.Create(Path))
            {
            }
            return true;
        }

        public override string ToString() => Path;
    }

    public sealed class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string name)
        {
            Name = name;
        }

        /// <summary>What the descriptor reads, e.g. "raw/beep".</summary>
        internal string Name { get; }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        public FileOutputStream(File file, bool append)
        {
            try
            {
                _stream = new FileStream(file.Path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException)
            {
                throw new FileNotFoundException($"{file.Path}: {e.Message}");
            }
        }

        public FileOutputStream(string path) : this(new File(path), false)
        {
        }

        public void Write(byte[] buffer)
        {
            _stream.Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public void Flush()
        {
            _stream.Flush();
        }

        /// <summary>
        /// After Close, a Write throws ObjectDisposedException here, where Java throws IOException.
        /// </summary>
        public void Close()
        {
            _stream.Dispose();
        }
    }

    public class InputStreamReader : Java.Lang.Object
    {
        public InputStreamReader(Stream stream)
        {
            Reader = new StreamReader(stream);
        }

        internal StreamReader Reader { get; }
    }

    public class BufferedReader : Java.Lang.Object
    {
        private readonly InputStreamReader _input;

        public BufferedReader(InputStreamReader input)
        {
            _input = input;
        }

        public string ReadLine() => _input.Reader.ReadLine();

        public void Close()
        {
            _input.Reader.Dispose();
        }
    }
}
