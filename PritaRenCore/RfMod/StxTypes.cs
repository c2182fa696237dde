using System;
using System.Text;
using PritaRen.Core.CPComms;

namespace PritaRen.Core.RfMod
{
    /// <summary>
    /// Fixed header of an .stx RF firmware file: the 8-byte signature, the header version, the
    /// number of product codes that follow it, and one reserved byte.
    /// </summary>
    public class STRU_STX_FIXED_HEADER : ICPStruct
    {
        private const int SignatureLength = 8;

        public string sigStr = "";
        public byte version;
        public byte productCodeCount;
        public byte reserved;

        public int NumBytes()
        {
            return SignatureLength + 3;
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[NumBytes()];
            Encoding.Latin1.GetBytes(sigStr.PadRight(SignatureLength, '\0'), 0, SignatureLength, bytes, 0);
            bytes[SignatureLength] = version;
            bytes[SignatureLength + 1] = productCodeCount;
            bytes[SignatureLength + 2] = reserved;
            return bytes;
        }

        public void FromBytes(byte[] bytes, int offset)
        {
            sigStr = Encoding.Latin1.GetString(bytes, offset, SignatureLength);
            version = bytes[offset + SignatureLength];
            productCodeCount = bytes[offset + SignatureLength + 1];
            reserved = bytes[offset + SignatureLength + 2];
        }
    }

    /// <summary>
    /// One record of an .stx file: 521 bytes that the RF module's bootloader takes as they are,
    /// then their 16-bit checksum, low byte first.
    /// </summary>
    public class STRU_STX_UART_RECORD : ICPStruct
    {
        public const int DataLength = 521;

        public byte[] data = new byte[DataLength];
        public ushort checksum;

        public int NumBytes()
        {
            return DataLength + 2;
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[NumBytes()];
            Array.Copy(data, bytes, DataLength);
            bytes[DataLength] = (byte)checksum;
            bytes[DataLength + 1] = (byte)(checksum >> 8);
            return bytes;
        }

        public void FromBytes(byte[] bytes, int offset)
        {
            Array.Copy(bytes, offset, data, 0, DataLength);
            checksum = (ushort)(bytes[offset + DataLength] | (bytes[offset + DataLength + 1] << 8));
        }
    }

    /// <summary>
    /// A piece of a record sent to the CP for the RF module: its offset in the record (low byte
    /// first), its length, and up to 120 bytes.
    /// </summary>
    public class STRU_UART_RECORD_CHUNK : ICPStruct
    {
        public const int MaxData = 120;

        public ushort offset;
        public byte numBytes;
        public byte[] data = new byte[MaxData];

        public int NumBytes()
        {
            return 3 + MaxData;
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[NumBytes()];
            bytes[0] = (byte)offset;
            bytes[1] = (byte)(offset >> 8);
            bytes[2] = numBytes;
            Array.Copy(data, 0, bytes, 3, MaxData);
            return bytes;
        }

        public void FromBytes(byte[] bytes, int offset)
        {
            this.offset = (ushort)(bytes[offset] | (bytes[offset + 1] << 8));
            numBytes = bytes[offset + 2];
            Array.Copy(bytes, offset + 3, data, 0, MaxData);
        }
    }

    /// <summary>
    /// The RF module bootloader's answer to an id request: the product codes of the bootloader
    /// and of the application it holds (0xFF when it holds none).
    /// </summary>
    public class IdRequestAckResponse
    {
        public byte BootProductID { get; set; }

        public byte AppProductID { get; set; }
    }

    /// <summary>
    /// The RF module bootloader's answer to a command, read back through the CP: a start byte
    /// (0x80 for a NAK) and the answer's bytes.
    /// </summary>
    public class SpmBootloaderResponse : ICPStruct
    {
        private const int DataLength = 7;

        public byte startByte;
        public byte[] data = new byte[DataLength];

        public int NumBytes()
        {
            return 1 + DataLength;
        }

        public byte[] ToBytes()
        {
            var bytes = new byte[NumBytes()];
            bytes[0] = startByte;
            Array.Copy(data, 0, bytes, 1, DataLength);
            return bytes;
        }

        public void FromBytes(byte[] bytes, int offset)
        {
            startByte = bytes[offset];
            Array.Copy(bytes, offset + 1, data, 0, DataLength);
        }

        /// <summary>
        /// The answer read as an id request acknowledge: bootloader product code, then
        /// application product code.
        /// </summary>
        public IdRequestAckResponse GetIdRequestAckResponse()
        {
            return new IdRequestAckResponse { BootProductID = data[0], AppProductID = data[1] };
        }

        public void Dump()
        {
            SollazaLogger.WriteLine($"Bootloader response: {startByte:X2} {BitConverter.ToString(data)}");
        }
    }
}
