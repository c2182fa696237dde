using System;
using System.Runtime.InteropServices;

namespace PritaRen.Core
{
    /// <summary>
    /// Result codes of the CP library (negative values are errors), and the app's own codes for
    /// firmware flashing.
    /// </summary>
    public enum CPServiceError
    {
        NO_ERROR = 0,
        None = 0,
        NO_RESPONSE = -1,
        ERR_TIMEOUT = -2,
        ERR_INVALID_PARAM = -3,
        ERR_NOT_INITIALIZED = -4,
        /// <summary>
        /// The CP's control inputs are not valid yet (still starting up); a later read succeeds.
        /// </summary>
        SG3_ERR_CP_CONTROLS_INVALID = -5,
        /// <summary>
        /// The radio holds no calibration yet.
        /// </summary>
        RadioNotCalibrated = -6,
        InvalidSTXFileExtension = -100,
        InvalidSTXFileContents = -101,
        InvalidProductCode = -102,
        BootloaderStartError = -103,
    }

    /// <summary>
    /// Called by the CP library with an event or telemetry id and its payload.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CPCallback(EEventId eventId, IntPtr payload);

    /// <summary>
    /// Called by the CP library with a forward-programming return packet.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void FwdPgmCallback(IntPtr payload);

    /// <summary>
    /// Called by the CP library while a firmware file is flashed, with the percent done.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void CPProgressCallback(int percent);

    public enum EEventId
    {
        SG3_EVENT_DEBUG_MSG = 0,
        SG3_EVENT_PRIMARY_TRIM = 1,
        SG3_EVENT_BUTTON = 2,
        SG3_EVENT_DRIVE_MODE_CHG = 3,
        SG3_EVENT_CENTER_TRIM = 4,
        SG3_EVENT_POWER_BUTTON = 5,
        SG3_EVENT_SHUTDOWN_CONFIG = 6,
        SG3_EVENT_MSP = 7,
        SG3_EVENT_POWER_STATE_CHG = 8,
        SG3_EVENT_CP_HID = 9,
        SG3_EVENT_TELEMETRY = 10,
        SG3_EVENT_TELEM_GPS_LOC = 0x16,
        SG3_EVENT_TELEM_GPS_STAT = 0x17,
    }

    /// <summary>
    /// Control and output ids of the CP. Ranges: expo sources 1-2, aux sources from 3, curve
    /// selects 20-21, servo outputs from 32, dial positions 60-65, extended trims from 91, trims
    /// from 108, buttons 120-126, mixes 146-161, virtual switches from 200.
    /// </summary>
    public enum ECPSIDS : ushort
    {
        None = 0,
        kCPSID_ThrottleExpo = 1,
        kCPSID_SteeringExpo = 2,
        SID_AUX1 = 3,
        SID_AUX2 = 4,
        SID_AUX3 = 5,
        kCPSID_ThrottleCurveSelect = 20,
        kCPSID_SteeringCurveSelect = 21,
        kCPSID_DialPosition0 = 60,
        kCPSID_IXDialPosition0 = 61,
        kCPSID_IXDialPosition1 = 62,
        kCPSID_IXDialPosition2 = 63,
        kCPSID_IXDialPosition3 = 64,
        kCPSID_IXDialPosition4 = 65,
        kCPSID_ThrottleTrim = 108,
        kCPSID_SteeringTrim = 109,
        kCPSID_AuxTrim = 110,
        kCPSID_ServoCh4Trim = 111,
        kCPSID_BoatRudderTrim = 112,
        kCPSID_PropPortTrim = 113,
        kCPSID_BoatTakeoffRevCenter = 120,
        kCPSID_LeftSmokeSelect = 121,
        kCPSID_CenterSmokeSelect = 122,
        kCPSID_RightSmokeSelect = 123,
        kCPSID_CenterReportPending = 124,
        kCPSID_AuxTrimSelect = 125,
        kCPSID_IXButtonForwardProgrammingEnableWithRadio = 126,
        kCPSID_IXVirtualSwitch_0 = 200,
        kCPSID_IXVirtualSwitch_1 = 201,
        kCPSID_IXVirtualSwitch_2 = 202,
        kCPSID_IXVirtualSwitch_3 = 203,
        kCPSID_IXVirtualSwitch_4 = 204,
        kCPSID_IXVirtualSwitch_5 = 205,
        /// <summary>
        /// The virtual switch the CP reports the launch sequencer's state on.
        /// </summary>
        kCPSID_IXVirtualSwitchLaunch = 210,
    }

    public enum EBindState : byte
    {
        Idle = 0,
        Binding = 1,
        Bound = 2,
    }

    public enum EBindType : byte
    {
        Unknown = 0,
        Detecting = 1,
        DSMX = 2,
        DSMRPlus = 3,
        Spektrum11 = 4,
        Spektrum5 = 5,
        Futaba = 6,
        FuturusTrans = 7,
    }

    public enum EFrameRate : byte
    {
        FrameRate5_5ms = 0,
        FrameRate11ms = 1,
        FrameRate22ms = 2,
        FrameRateSLT = 3,
    }

    public enum EGlueIndex : byte
    {
        RightTrigger = 0,
        LeftTrigger = 1,
        RightWheel = 2,
        Knob = 3,
        Glue1 = 4,
        Glue2 = 5,
        Glue3 = 6,
    }

    public enum FWMode : byte
    {
        Application = 0,
        Bootloader = 1,
    }

    public enum EDriveMode : byte
    {
        Normal = 0,
        DriveMode1 = 1,
        DriveMode2 = 2,
        DriveMode3 = 3,
        DriveMode4 = 4,
    }

    [Flags]
    public enum EDriveModeFlags : ushort
    {
        DriveModeIs0 = 1,
        DriveModeIs1 = 2,
        DriveModeIs2 = 4,
        DriveModeIs3 = 8,
        DriveModeIs4 = 16,
    }

    [Flags]
    public enum EPositionFlags : ushort
    {
        Always = 0xffff,
    }

    public enum ECenterReportAlarmFlag : byte
    {
        ECenterReportAlarmOff = 0,
        ECenterReportAlarmOn = 1,
    }

    public enum ECurveType : byte
    {
        Standard = 0,
        Expo = 1,
        Custom = 2,
    }

    [Flags]
    public enum ECurvePoints : byte
    {
        CurvePoints3 = 3,
        SystemInternalHiddenPointCount3 = 0x10,
        _ECurve6OrMoreMask = 0x80,
    }

    public enum EAWSMode : byte
    {
        Disabled = 0,
        Rear = 1,
        Symmetric = 2,
    }

    public enum EAWSTrim : byte
    {
        NoTrimAdjust = 0,
        MatchTrims = 1,
    }

    public enum EVSource : byte
    {
        None = 0,
    }

    /// <summary>
    /// Kind of RF module, as the CP reports it in its module-type field.
    /// </summary>
    public enum RfModType : byte
    {
        Unknown = 0,
        TI = 1,
    }

    public enum PwrClickType
    {
        Press,
        Release,
        SgLClick,
        DblClick,
    }

    /// <summary>
    /// A CP library call that failed with the given result.
    /// </summary>
    public class SG3CPApiException : Exception
    {
        public SG3CPApiException(CPServiceError error) : base($"CP API error: {error}")
        {
            Error = error;
        }

        public CPServiceError Error { get; }
    }

    /// <summary>
    /// Library, protocol and firmware versions as the CP reports them.
    /// </summary>
    public class VersionData
    {
        public byte SG3Build { get; set; }
        public byte SG3Major { get; set; }
        public byte SG3Minor { get; set; }
        public byte SG3ProtocolVersion { get; set; }
        public byte FieldIDProtocolVersion { get; set; }
        public byte ProductCode { get; set; }
        public byte FirmwareBuild { get; set; }
        public byte FirmwareMajor { get; set; }
        public byte FirmwareMinor { get; set; }
        public string RFPID { get; set; }
        public string Region { get; set; }
    }
}
