using System;
using System.IO;
using System.Runtime.InteropServices;

namespace PritaRen.Core.FwdPgm
{
    /// <summary>
    /// A forward-programming message from the receiver, as the CP passes it on: a length byte
    /// (the count of bytes after it, 1 to 15), the command byte, then the command's data.
    /// </summary>
    public class RawFwdPgmReturn
    {
        private const int MaxLength = 15;

        private RawFwdPgmReturn(byte command, byte[] data)
        {
            Command = command;
            Data = data;
        }

        public byte Command { get; }

        public byte[] Data { get; }

        /// <summary>
        /// Throws InvalidDataException when the length byte is out of range.
        /// </summary>
        public static RawFwdPgmReturn ParsePacket(IntPtr payload)
        {
            int length = Marshal.ReadByte(payload);
            if (length < 1 || length > MaxLength)
            {
                throw new InvalidDataException($"Forward-programming message length {length} is out of range");
            }

            var bytes = new byte[length];
            Marshal.Copy(payload + 1, bytes, 0, length);
            return new RawFwdPgmReturn(bytes[0], bytes[1..]);
        }
    }
}
