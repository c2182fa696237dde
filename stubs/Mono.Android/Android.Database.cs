// Stand-in for the Android host (Mono.Android): Android.Database.
using System;

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();

        int GetColumnIndexOrThrow(string columnName);

        string GetString(int columnIndex);

        void Close();
    }

    /// <summary>A cursor over rows held in memory.</summary>
    internal sealed class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly string[][] _rows;
        private int _position = -1;

        public MatrixCursor(string[] columns, string[][] rows)
        {
            _columns = columns;
            _rows = rows;
        }

        public bool MoveToFirst()
        {
            _position = 0;
            return _rows.Length > 0;
        }

        public int GetColumnIndexOrThrow(string columnName)
        {
            int index = Array.IndexOf(_columns, columnName);
            return index >= 0 ? index : throw new ArgumentException($"column '{columnName}' does not exist");
        }

        /// <summary>
        /// Before MoveToFirst this throws IndexOutOfRangeException; Android throws
        /// CursorIndexOutOfBoundsException.
        /// </summary>
        public string GetString(int columnIndex) => _rows[_position][columnIndex];

        public void Close()
        {
        }
    }
}
