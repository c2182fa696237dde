using System;
using PritaRen.Core.CPComms;

namespace PritaRen.Core.FwdPgm
{
    /// <summary>
    /// The forward-programming commands and line modes a receiver sends, and the directives the
    /// app sends it, as the bytes on the link.
    /// </summary>
    public static class FwdPgmRx
    {
        /// <summary>The command byte of a message from the receiver.</summary>
        public enum Cmd : byte
        {
            FWDRX_NOCMD = 0x00,
            FWDRX_INITACK = 0x01,
            FWDRX_SESSIONACK = 0x02,
            FWDRX_NEWPAGE = 0x03,
            FWDRX_FIELDINFO = 0x04,
            FWDRX_FIELDVALUE = 0x05,
            FWDRX_TERM = 0x06,
            FWDRX_CHANASSIGN_ACK = 0x07,
            FWDRX_CAPABILITIES = 0x08,
        }

        /// <summary>What the app tells the receiver to do, as the bytes the screens send.</summary>
        public enum Command_Directive : byte
        {
            Change_Page = 0x16,
            UpDn = 0x18,
            Function = 0x19,
            NewValExit = 0x1A,
            NewVal = 0x1B,
        }

        /// <summary>A line's kind: the mode bits 2 to 4 of its field information.</summary>
        public enum Mode : byte
        {
            Numeric_c = 0,
            NumericFill0_c = 4,
            NumericFillAst_c = 8,
            Selection_c = 12,
            Function_c = 28,
        }
    }

    /// <summary>The number formats of numeric lines: no, one or two decimals.</summary>
    public enum FwdPgmNumMode : ushort
    {
        PGM_NUM_INTEGER = 0,
        PGM_NUM_TENTH = 4,
        PGM_NUM_HUNDREDTH = 8,
    }

    public static class FwdPgmTx
    {
        /// <summary>The command byte of a message to the receiver.</summary>
        public enum Cmd : byte
        {
            NOCMD = 0x00,
            REQSES = 0x11,
            ACKSES = 0x12,
            PRCVD = 0x13,
            LRCVD = 0x14,
            VRCVD = 0x15,
            NAV = 0x16,
            FV = 0x18,
            FV_REQ = 0x19,
            CE = 0x1A,
            OE = 0x1B,
            SET_TEXT = 0x1C,
            GET_HASH = 0x1D,
            TERM = 0x1F,
            CASGN = 0x20,
            CABST = 0x21,
            CSUBT = 0x22,
            CTGAN = 0x23,
            CCURV = 0x24,
            BULK_READY = 0x30,
            BULK_ACK = 0x31,
            BULK_END = 0x32,
            BULK_COMMENCE = 0x33,
            BULK_DATA = 0x34,
            BULK_DONE = 0x35,
            INTERNAL_TIMEOUT = 0xFF,
        }

        /// <summary>Why a page change is asked for (the second field of a NAV).</summary>
        public enum Reason : ushort
        {
            Normal_c = 0x00,
            GoUp_c = 0x80,
            GoPrevious_c = 0x81,
            GoNext_c = 0x82,
        }
    }

    /// <summary>The commands sent to the receiver through the CP, by their CP names.</summary>
    public enum CP_FWDPGM_TORECVR : byte
    {
        CMD_PRCVD = FwdPgmTx.Cmd.PRCVD,
        CMD_LRCVD = FwdPgmTx.Cmd.LRCVD,
        CMD_VRCVD = FwdPgmTx.Cmd.VRCVD,
        CMD_CASGN = FwdPgmTx.Cmd.CASGN,
        CMD_CABST = FwdPgmTx.Cmd.CABST,
        CMD_CSUBT = FwdPgmTx.Cmd.CSUBT,
        CMD_CTGAN = FwdPgmTx.Cmd.CTGAN,
        CMD_CCURV = FwdPgmTx.Cmd.CCURV,
    }

    /// <summary>
    /// A message to the receiver: the command byte, how many of the bytes after it count, and
    /// two 16-bit fields (big-endian, as the receiver reads them).
    /// </summary>
    public class STRU_QUEMSG : ICPStruct
    {
        public byte reply;
        public byte bytesUsed;
        public ushort field1;
        public ushort field2;

        public int NumBytes() => 6;

        public byte[] ToBytes() => new[] { reply, bytesUsed, (byte)(field1 >> 8), (byte)field1, (byte)(field2 >> 8), (byte)field2 };

        public void FromBytes(byte[] bytes, int offset)
        {
            reply = bytes[offset];
            bytesUsed = bytes[offset + 1];
            field1 = (ushort)((bytes[offset + 2] << 8) | bytes[offset + 3]);
            field2 = (ushort)((bytes[offset + 4] << 8) | bytes[offset + 5]);
        }
    }

    /// <summary>A parsed message from the receiver; the command's own type holds its data.</summary>
    public class FwdPgmReturn
    {
        public FwdPgmRx.Cmd fwdRx;
    }

    /// <summary>The receiver's identity, answering a session request (and acknowledging one).</summary>
    public class STRU_FWD_INITACK : FwdPgmReturn
    {
        /// <summary>The receiver type in the high byte, its variant in the low one.</summary>
        public ushort typeID;
        public byte rxFwdProgVersion;
        public byte fwVerMajor;
        public byte fwVerMinor;
        public byte fwVerBuild;

        public STRU_FWD_INITACK Copy() => (STRU_FWD_INITACK)MemberwiseClone();
    }

    public class STRU_FWD_NEWPAGE : FwdPgmReturn
    {
        public ushort page;
        public ushort pageTitleID;
        public ushort prevPageID;
        public ushort nextPageID;
        public ushort parentPageID;
    }

    /// <summary>
    /// One line of the page: its prompt, variable, mode (bit 7 signed, 6 scroll, 5 on exit, 2 to 4
    /// the kind) and range.
    /// </summary>
    public class STRU_FWD_FIELDINFO : FwdPgmReturn
    {
        public ushort page;
        public byte pageLine;
        public byte mode;
        public ushort promptID;
        public ushort variableID;
        public short minValue;
        public short maxValue;
        public short defaultValue;
    }

    public class STRU_FWD_FIELDVALUE : FwdPgmReturn
    {
        public ushort page;
        public ushort variableID;
        public ushort currentValue;
    }

    /// <summary>The receiver asks for an output's settings: which ones, as request bits (low byte first).</summary>
    public class STRU_FWD_CHANASSIGN_ACK : FwdPgmReturn
    {
        public byte outputServo;
        public byte[] requestMask = new byte[4];
    }

    public class STRU_FWD_RXCAPS : FwdPgmReturn
    {
        public uint capabilities;
    }

    /// <summary>
    /// Reads the receiver's messages: each command's data, big-endian; a message shorter than its
    /// command needs, or of a command not known, gives null.
    /// </summary>
    public static class FwdPgmParser
    {
        public static FwdPgmReturn ParsePacket(RawFwdPgmReturn raw)
        {
            var d = raw.Data;
            ushort U16(int i) => (ushort)((d[i] << 8) | d[i + 1]);
            FwdPgmReturn result;
            switch ((FwdPgmRx.Cmd)raw.Command)
            {
                case FwdPgmRx.Cmd.FWDRX_NOCMD:
                case FwdPgmRx.Cmd.FWDRX_TERM:
                    result = new FwdPgmReturn();
                    break;
                case FwdPgmRx.Cmd.FWDRX_INITACK:
                case FwdPgmRx.Cmd.FWDRX_SESSIONACK:
                    if (d.Length < 6)
                        return null;
                    result = new STRU_FWD_INITACK { typeID = U16(0), rxFwdProgVersion = d[2], fwVerMajor = d[3], fwVerMinor = d[4], fwVerBuild = d[5] };
                    break;
                case FwdPgmRx.Cmd.FWDRX_NEWPAGE:
                    if (d.Length < 10)
                        return null;
                    result = new STRU_FWD_NEWPAGE { page = U16(0), pageTitleID = U16(2), prevPageID = U16(4), nextPageID = U16(6), parentPageID = U16(8) };
                    break;
                case FwdPgmRx.Cmd.FWDRX_FIELDINFO:
                    if (d.Length < 14)
                        return null;
                    result = new STRU_FWD_FIELDINFO
                    {
                        page = U16(0), pageLine = d[2], mode = d[3], promptID = U16(4), variableID = U16(6),
                        minValue = (short)U16(8), maxValue = (short)U16(10), defaultValue = (short)U16(12),
                    };
                    break;
                case FwdPgmRx.Cmd.FWDRX_FIELDVALUE:
                    if (d.Length < 6)
                        return null;
                    result = new STRU_FWD_FIELDVALUE { page = U16(0), variableID = U16(2), currentValue = U16(4) };
                    break;
                case FwdPgmRx.Cmd.FWDRX_CHANASSIGN_ACK:
                    if (d.Length < 5)
                        return null;
                    result = new STRU_FWD_CHANASSIGN_ACK { outputServo = d[0], requestMask = d[1..5] };
                    break;
                case FwdPgmRx.Cmd.FWDRX_CAPABILITIES:
                    if (d.Length < 4)
                        return null;
                    result = new STRU_FWD_RXCAPS { capabilities = (uint)((U16(0) << 16) | U16(2)) };
                    break;
                default:
                    return null;
            }
            result.fwdRx = (FwdPgmRx.Cmd)raw.Command;
            return result;
        }
    }

    /// <summary>
    /// A receiver's scaled integer (e.g. 1234 with two digits is 12.34) as a decimal.
    /// </summary>
    public class FwdPgmNumSplitter
    {
        public FwdPgmNumSplitter(int value, int numDigits)
        {
            Decimal = value / Math.Pow(10, numDigits);
        }

        public double Decimal { get; }
    }
}

namespace PritaRen.Core.CPComms
{
    /// <summary>Servo positions between the receiver's 0 to 4095 pulse range and the CP's 0 to 2048.</summary>
    public static class ServoRangeMap
    {
        public static ushort PulseTo2048(ushort pulse) => (ushort)Math.Round(pulse * 2048.0 / 4095);
    }
}
