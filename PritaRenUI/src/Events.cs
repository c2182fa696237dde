/*
 * Declares fixed-layout structures for button, trim, drive mode, power button, throttle cut,
 * runtime and telemetry events, plus an interface for starting, stopping and binding the
 * communication service from an activity. Most structs use sequential layout with an explicit
 * total size so they can be marshalled to and from fixed-length byte buffers, and their fixed
 * arrays are sized through MarshalAs ByValArray with SizeConst.
 */
using System;
using System.Runtime.InteropServices;
using PritaRen.Core;
using PritaRen.Core.Services;
using static Android.Provider.Settings;

namespace PritaRen.UI
{
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 2)]
    public struct ButtonEvent
    {
        public byte SwitchID;
        public byte Position;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 2)]
    public struct CenterReportEvent
    {
        public byte AnalogID;
        public byte Alarm;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DriveModeEvent
    {
        public EDriveMode DriveMode;
    }

    /// <summary>
    /// Activity-scoped control of the communication service, with Comms exposing its ICPService.
    /// </summary>
    public interface IServiceFactory
    {
        void StartService(Android.App.Activity activity);
        void StopService(Android.App.Activity activity);

        bool BindService(Android.App.Activity activity);
        void UnbindService(Android.App.Activity activity);

        ICPService Comms { get; }
    }

    /// <summary>
    /// Holds the click type as PwrClickType, while PowerButtonPkt holds it as one raw byte for
    /// marshalling.
    /// </summary>
    public struct PowerButtonEvent
    {
        public PwrClickType ClickType;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct PowerButtonPkt
    {
        public byte ClickType;
    }


    /// <summary>
    /// Size 38 is 16 ushort channel values (32 bytes) plus 3 shorts (6 bytes).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 38)]
    public struct SurfRuntimeDataEvent
    {
        /// <summary>
        /// Indexes 0 to 2 cover the three OutputValue slots.
        /// </summary>
        public const int RTD_WHL_OUTPUTVALUE = 0;
        public const int RTD_THR_OUTPUTVALUE = 1;
        public const int RTD_KNOB_OUTPUTVALUE = 2;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = UnmanagedType.U2)]
        public ushort[] ChannelData;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3, ArraySubType = UnmanagedType.I2)]
        public short[] OutputValue;
    }

    /// <summary>
    /// Two ID bytes, two shorts and 10 reserved bytes fill the 16 bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct TelemetryAmpsEvent
    {
        public byte ID;
        public byte SecondaryID;
        public short current;
        public short dummy;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] rsvd;
    }

    /// <summary>
    /// Two ID bytes, five ushorts and four bytes total 16 bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct TelemetryEscEvent
    {
        public byte identifier;
        public byte sID;
        public ushort rpm;
        public ushort voltsInput;
        public ushort tempFET;
        public ushort currentMotor;
        public ushort tempBEC;
        public byte currentBEC;
        public byte voltsBEC;
        public byte throttle;
        public byte powerOut;
    }

    /// <summary>
    /// Two ID bytes and seven ushorts make 16 bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct TelemetryQosEvent
    {
        public byte ID;
        public byte SecondaryID;
        public ushort A;
        public ushort B;
        public ushort L;
        public ushort R;
        public ushort F;
        public ushort H;
        public ushort ReceiverVoltage;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct TelemetryRawEvent
    {
        public byte ID;
        public byte SecondaryID;
        public byte Byte2;
        public byte Byte3;
        public byte Byte4;
        public byte Byte5;
        public byte Byte6;
        public byte Byte7;
        public byte Byte8;
        public byte Byte9;
        public byte Byte10;
        public byte Byte11;
        public byte Byte12;
        public byte Byte13;
        public byte Byte14;
        public byte Byte15;

    }

    /// <summary>
    /// Two ID bytes and three 2-byte fields fill the 8 bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    public struct TelemetryRpmEvent
    {
        public byte ID;
        public byte SecondaryID;
        public ushort Microseconds;
        public ushort FlightPackVolts;
        public short Temperature;


    }

    /// <summary>
    /// Two ID bytes plus a 14-byte payload make 16.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct TelemetryTextGenEvent
    {
        public byte ID;
        public byte SecondaryID;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] pkt;
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 2)]
    public struct ThrottleCutEvent
    {
        public byte ConditionID;
        public byte Position;
    }

    /// <summary>
    /// With sequential layout the short sits at offset 2, after the two single-byte fields, and the
    /// last sbyte at offset 4, giving 5 bytes.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 5)]
    public struct TrimEvent
    {
        public byte SwitchID;
        public sbyte Direction;
        public short UpdatedValue;
        public sbyte UpdatedPercent;
    }
}
