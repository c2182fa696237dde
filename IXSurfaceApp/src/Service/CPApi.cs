using System.Runtime.InteropServices;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.Services;

namespace IXSurfaceApp.Service;

/// <summary>
/// Helper class to call the CP API Library
/// </summary>
// ReSharper disable once InconsistentNaming
internal class CPApi
{
    #region DLL Definitions

    /// <summary>
    /// This name is the native library name resolved at load time. Every entry point below binds to
    /// it.
    /// </summary>
    private const string SG3_LIB_NAME = "libsg3v2surface";

    /// <summary>
    /// the default timeout used for field communications when none is given
    /// </summary>
    public static readonly uint DEFAULT_TIMEOUT = 250;

    /// <summary>
    /// Number of consecutive non-timeout read errors tolerated before the library is refreshed. The
    /// refresh triggers on the sixth.
    /// </summary>
    private const int READ_ERROR_MAX = 5;

    #region Communications

    /// <summary>
    /// The callback arguments are native function pointers. A delegate turned into one must stay
    /// referenced for as long as the library may call it, otherwise the garbage collector can
    /// collect it.
    /// </summary>
    [DllImport(SG3_LIB_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
    internal static extern CPServiceError initLibSG3(string portName, int baudrate, IntPtr eventCallback,
        IntPtr telemetryCallback);

    /// <summary>
    /// Initializes the CP library, including setting up the hardware handle and internal structures and creates the .lock and .telm files to maintain single instance functionality. This version handles dual USB ports. The telemetry callback parameter will only receive attention to messages with an ID greater than eCPCmdID.Telemetry.
    /// </summary>
    /// <param name="uartPortName"></param>
    /// <param name="uartBaudRate"></param>
    /// <param name="usbPortName"></param>
    /// <param name="usbBaudRate"></param>
    /// <param name="callback"></param>
    /// <param name="telemetryCallback"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
    public static extern CPServiceError initLibSG3_Ex(string uartPortName, int uartBaudRate, string usbPortName,
        int usbBaudRate, IntPtr callback, IntPtr telemetryCallback);

    /// <summary>
    /// Initializes the CP library, including setting up the hardware handle and internal structures and creates the .lock and .telm files to maintain single instance functionality. This version handles dual USB ports. The telemetry callback parameter will only receive attention to messages with an ID greater than eCPCmdID.Telemetry.
    /// </summary>
    /// <param name="uartPortName"></param>
    /// <param name="uartBaudRate"></param>
    /// <param name="usbPortName"></param>
    /// <param name="usbPortName2"></param>
    /// <param name="usbBaudRate"></param>
    /// <param name="callback"></param>
    /// <param name="telemetryCallback"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
    public static extern CPServiceError initLibSG3_Ex2(string uartPortName, int uartBaudRate, string usbPortName,
        string usbPortName2, int usbBaudRate, IntPtr callback, IntPtr telemetryCallback);


    /// <summary>
    /// Terminates the CP library and releases the hardware handle.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "termLibSG3")]
    internal static extern void termLibSG3();

    /// <summary>
    /// Resets the LibSG3 context by termLibSG3 ing and then attempting to init back to the same port
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "refreshLibSG3")]
    public static extern void refreshLibSG3();

    /// <summary>
    /// This replaces a callback pointer held by the library. The same lifetime rule applies as for
    /// the init callbacks.
    /// </summary>
    [DllImport(SG3_LIB_NAME, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    public static extern CPServiceError setForwardProgrammingCallback(IntPtr telemetryCallback);
    #endregion

    #region General

    /// <summary>
    /// This function will simply tell when the library build was created. This build does not change once the library is generated and is to assist with debugging maintaining version details.
    /// </summary>
    /// <param name="maj"></param>
    /// <param name="min"></param>
    /// <param name="bld"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getSG3SurfaceLibraryVersion")]
    internal static extern CPServiceError getSG3SurfaceLibraryVersion(out byte maj, out byte min, out byte bld);

    /// <summary>
    /// Gets the version of the SG3 Serial protocol 0x00
    /// </summary>
    /// <param name="version"></param>
    /// <param name="local"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getSG3ProtocolVersion")]
    internal static extern CPServiceError getSG3ProtocolVersion(out byte version, byte local);

    /// <summary>
    /// Gets the version of the Field and ID protocol 0x02
    /// </summary>
    /// <param name="version"></param>
    /// <param name="local"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getFieldIDProtocolVersion")]
    internal static extern CPServiceError getFieldIDProtocolVersion(out byte version, byte local);

    /// <summary>
    /// The library fills the buffer up to bufLen. Pass the real array length so the write stays
    /// inside the array.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getSerialNumber")]
    internal static extern CPServiceError getSerialNumber(byte[] pBuffer, int bufLen);

    /// <summary>
    /// The same buffer rule applies as for getSerialNumber: bufLen must be the real array length.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getFormattedSerialNumber")]
    internal static extern CPServiceError getFormattedSerialNumber(byte[] pBuffer, int bufLen);

    /// <summary>
    /// This returns a single byte through an out parameter. The error code tells whether the value
    /// is meaningful.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getProductCode")]
    internal static extern CPServiceError getProductCode(out byte pValue);
    
    /// <summary>
    /// Firmware version parts are read one call at a time. Each call can fail independently.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getFirmwareMajorVersion")]
    internal static extern CPServiceError getFirmwareMajorVersion(out byte pValue);
    
    [DllImport(SG3_LIB_NAME, EntryPoint = "getFirmwareMinorVersion")]
    internal static extern CPServiceError getFirmwareMinorVersion(out byte pValue);
    
    [DllImport(SG3_LIB_NAME, EntryPoint = "getFirmwareBuildVersion")]
    internal static extern CPServiceError getFirmwareBuildVersion(out byte pValue);

    /// <summary>
    /// The library fills the buffer up to bufLen, so bufLen must match the array size.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getRFPID")]
    internal static extern CPServiceError getRFPID(byte[] pBuffer, int bufLen);

    /// <summary>
    /// This blocks the calling thread inside native code for the given number of milliseconds.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "libsg3_waitMilliseconds")]
    internal static extern void libsg3_waitMilliseconds(uint inTimeout);
    #endregion

    #region RF Status

    /// <summary>
    /// Requests to bind to the RF receiver specified by the bound RF PID
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "startBind")]
    internal static extern CPServiceError startBind();

    /// <summary>
    /// Get the current bind status
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getBindStatus")]
    internal static extern CPServiceError getBindStatus(out EBindState status);

    /// <summary>
    /// Get the binding type.
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getBindType")]
    internal static extern CPServiceError getBindType(out EBindType bindType);

    /// <summary>
    /// Sets the RF bind type.
    /// </summary>
    /// <param name="newType">The new RF bind type.</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setBindType")]
    internal static extern CPServiceError setBindType(EBindType newType);
    
    /// <summary>
    /// Gets the current RF operating mode (DNET, FASST, SRXL etc)
    /// </summary>
    /// <param name="bindType"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getRFMode")]
    internal static extern CPServiceError getRFMode(out byte bindType);

    /// <summary>
    /// Sets the RF frame rate.
    /// </summary>
    /// <param name="value">The new frame rate in tenths of a millisecond.</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setFrameRate")]
    internal static extern CPServiceError setFrameRate(EFrameRate value);

    /// <summary>
    /// Sets which info is transmitted on the D Mode channel.
    /// </summary>
    /// <param name="index">The index.</param>
    /// <param name="value">The data value ID</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setDModeAnalog")]
    internal static extern CPServiceError setDModeAnalog(byte index, short value);

    /// <summary>
    /// Enables or disables RF communications for maintenance or EMI testing.
    /// </summary>
    /// <param name="enabled"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "enableRFCommunications")]
    internal static extern CPServiceError enableRFCommunications(byte enabled);
    #endregion

    #region Glue

    /// <summary>
    /// Gets the calibration data for the four analog glue inputs: throttle, steering, AUX1 and MOA.
    /// </summary>
    /// <param name="pData">The buffer data.</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getGlueData")]
    internal static extern CPServiceError getGlueData(out GlueData pData);

    /// <summary>
    /// Sets the minimum, maximum and neutral calibration values for one of the four glue analog inputs.
    /// </summary>
    /// <param name="calibIdx">Specifies the glue input to apply the calibration value to</param>
    /// <param name="max">The maximum value the glue input is capable of; typically 4095.</param>
    /// <param name="min">The minimum value the glue input is capable of; typically 0.</param>
    /// <param name="neutral">The value, between the max and min that will be considered neutral.</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setCalibration")]
    internal static extern CPServiceError setCalibration(EGlueIndex calibIdx, short max, short min, short neutral);

    #endregion

    #region Factory Test and Factory Reset

    /// <summary>
    /// A bool return with no MarshalAs attribute is marshalled as a 4-byte Win32 BOOL, so any
    /// nonzero native value reads as true.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "isFactoryMode")]
    internal static extern bool isFactoryMode();

    /// <summary>
    /// This returns a raw int rather than a CPServiceError, so callers interpret the value
    /// themselves.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "isFactoryTestRequired")]
    internal static extern int isFactoryTestRequired();
    #endregion

    #region Region Code

    /**
     * Returns the systems current region
     * @param pValue: Pointer to return value
     * @return: CPServiceError enum
    */
    [DllImport(SG3_LIB_NAME, EntryPoint = "getSystemRegion")]
    internal static extern CPServiceError getSystemRegion(out byte pValue);

    /// <summary>
    /// This takes the region as a raw byte. No range is checked on this side.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setSystemRegion")]
    internal static extern CPServiceError setSystemRegion(byte value);

    /// <summary>
    /// The return value is a CPServiceError, so the call reports a result code to the caller.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "executeBootloader")]
    internal static extern CPServiceError executeBootloader();

    /// <summary>
    /// This returns the FWMode value directly, not an error code.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getFWMode")]
    internal static extern FWMode getFWMode();

    /// <summary>
    /// Update the Receive firmware using the specified sax file.
    /// </summary> 
    /// <param name="fileContents">File contents</param>
    /// <param name="fileSize"></param>
    /// <param name="progressCallback"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
    internal static extern CPServiceError updateUsingSaxFile(IntPtr fileContents, int fileSize, IntPtr progressCallback);

    #endregion

    #region Vehicle/Model1

    /// <summary>
    /// Sets the vehicle receiver match ID for a given vehicle.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setModelMatchID")]
    internal static extern CPServiceError setModelMatchID(byte value);

    /// <summary>
    /// Gets the vehicle receiver match ID for a given vehicle.
    /// </summary>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getModelMatchID")]
    internal static extern CPServiceError getModelMatchID(out byte pValue);

    #endregion

    #region Drive modes

    /// <summary>
    /// Sets the hardware configured physical toggle switch to be used for drive mode selection.
    /// </summary>
    /// <param name="devID">The hardware configured physical toggle switch.</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setDriveModeSwitch")]
    internal static extern CPServiceError setDriveModeSwitch(ECPSIDS devID);

    /// <summary>
    /// Sets the drive mode ID correlation to switch positions.
    /// </summary>
    /// <param name="pValue">An array of EDriveModes with from switch position 
    /// 0-7 representing a Drive mode ID.</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setDriveModeTable")]
    internal static extern CPServiceError setDriveModeTable([MarshalAs(UnmanagedType.LPArray)] EDriveMode[] pValue);

    /// <summary>
    /// Gets the current selected drive mode.
    /// </summary>
    /// <param name="mode">The selected drive mode of type EDriveModes.</param>
    /// <returns></returns> 
    [DllImport(SG3_LIB_NAME, EntryPoint = "getCurrentDriveMode")]
    internal static extern CPServiceError getCurrentDriveMode(out EDriveMode mode);

    #endregion

    #region Virtual Switches (Physical)

    /// <summary>
    /// Enable switches to operate in toggle but still momentary capability seen at the outputs
    /// </summary>
    /// <param name="switchID"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setSwitchIsToggle")]
    internal static extern CPServiceError setSwitchIsToggle(byte switchID, bool value);

    /// <summary>
    /// Sets the current switch position for a specified VSwitch
    /// </summary>
    /// <param name="switchID"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "field_setVSwitchCurrentPosition")]
    internal static extern CPServiceError field_setVSwitchCurrentPosition(ECPSIDS switchID, byte pos);

    /// <summary>
    /// Gets the current switch positions for a specified VSwitch
    /// </summary>
    /// <param name="switchID"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "field_getVSwitchCurrentPosition")]
    internal static extern CPServiceError field_getVSwitchCurrentPosition(ECPSIDS switchID, out byte pos);

    /// <summary>
    /// Available in factory mode only - sets the soft switch index to a desired position
    /// 
    /// Used at factory.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "field_setSoftSwitch")]
    internal static extern CPServiceError field_setSoftSwitch(byte index, byte pos);

    /// <summary>
    /// Gets the soft switch index position (factory mode only)
    /// 
    /// Used at factory.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "field_getSoftSwitch")]
    internal static extern CPServiceError field_getSoftSwitch(byte index, out byte pos);

    #endregion

    #region Drive modes: Start Side

    /// <summary>
    /// Sets the device to use as an input to the steps the start stick moves.
    /// </summary>
    /// <param name="value">The device control ID to use</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchStartId")]
    internal static extern CPServiceError setLaunchStartId(ECPSIDS value);

    /// <summary>
    /// Sets the boost setting to use for LC.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchBoostId")]
    internal static extern CPServiceError setLaunchBoostId(ECPSIDS value);

    /// <summary>
    /// Sets the device used to select the desired curve set to use.
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveSelectId")]
    internal static extern CPServiceError setLaunchCurveSelectId(ECPSIDS value);

    /// <summary>
    /// Sets the currently selected curve set.
    /// </summary>
    /// <param name="value">The currently selected curve</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveSelectManual")]
    internal static extern CPServiceError setLaunchCurveSelectManual(byte value);

    /// <summary>
    /// Sets the steps on the starting stick input
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchActivePositionsStart")]
    internal static extern CPServiceError setLaunchActivePositionsStart(ushort value);

    /// <summary>
    /// Sets the steps on the boost input
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchActivePositionsBoost")]
    internal static extern CPServiceError setLaunchActivePositionsBoost(ushort value);

    /// <summary>
    /// Sets a value from -100 to 100 that boost will change the steps from 0 to 10
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchBoost")]
    internal static extern CPServiceError setLaunchBoost(short value);

    /// <summary>
    /// Jump to the nearest display step
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchJumpToDisplay")]
    internal static extern CPServiceError setLaunchJumpToDisplay(byte value);

    /// <summary>
    /// Sets the launch alert
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchAlert")]
    internal static extern CPServiceError setLaunchAlert(byte value);

    /// <summary>
    /// Sets the activation switch that uses this curve set.
    /// </summary>
    /// <param name="curveIdx"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveConditionId")]
    internal static extern CPServiceError setLaunchCurveConditionId(byte curveIdx, ECPSIDS value);

    /// <summary>
    /// Sets number of steps a curve set should contain.
    /// </summary>
    /// <param name="curveIdx"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveStepsActive")]
    internal static extern CPServiceError setLaunchCurveStepsActive(byte curveIdx, byte value);

    /// <summary>
    /// Sets the start stick input positions that require a trigger step for LC.
    /// </summary>
    /// <param name="curveIdx"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveActivePositions")]
    internal static extern CPServiceError setLaunchCurveActivePositions(byte curveIdx, ushort value);

    /// <summary>
    /// Sets the speed that should be used to move between steps on a curve.
    /// </summary>
    /// <param name="curveIdx"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveSpeed")]
    internal static extern CPServiceError setLaunchCurveSpeed(byte curveIdx, uint value);

    /// <summary>
    /// Sets the steping values for a curve.
    /// </summary>
    /// <param name="curveIdx"></param>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveTripPosition")]
    internal static extern CPServiceError setLaunchCurveTripPosition(byte curveIdx, [MarshalAs(UnmanagedType.LPArray)] short[] pValue);

    /// <summary>
    /// Sets the steping values that a trigger on a step should be assigned to.
    /// </summary>
    /// <param name="curveIdx"></param>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLaunchCurveTarget")]
    internal static extern CPServiceError setLaunchCurveTarget(byte curveIdx, [MarshalAs(UnmanagedType.LPArray)] short[] pValue);
    
    #endregion

    #region Drive modes: Lightbar
    /// <summary>
    /// Takes a colour slot index plus red, green, blue and brightness bytes, each 0 to 255.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setLightbarColor")]
    internal static extern CPServiceError setLightbarColor(byte colorIdx, byte red, byte green, byte blue, byte brightness);

    /// <summary>
    /// The state is passed as a raw byte with no validation here.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setFlashlightState")]
    internal static extern CPServiceError setFlashlightState(byte state);

    /// <summary>
    /// The state comes back through an out byte. Check the returned error before using it.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getFlashlightState")]
    internal static extern CPServiceError getFlashlightState(out byte state);

    #endregion

    #region Drive modes: Output Config: Servo
    /// <summary>
    /// Returns the output value from the specified control ID
    /// </summary>
    /// <param name="device"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getOutputValue")]
    internal static extern CPServiceError getOutputValue(ECPSIDS device, out short value);
    

    /// <summary>
    /// Get all data for the channel monitor
    /// </summary>
    /// <param name="pChannelBuffer"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getAllChannelMonitorData")]
    internal static extern CPServiceError getAllChannelMonitorData([MarshalAs(UnmanagedType.LPArray)] ushort[] pChannelBuffer);

    /// <summary>
    /// This function will collect all switch and trim values.
    /// </summary>
    /// <param name="pSwitchBuffer">Passed in must be a buffer of size eCPSIDS.MAX_VALID_SWITCH_ID_VALUE +1</param>
    /// <param name="pTrimBuffer">Passed in must be a buffer of size eCPSIDS.MAX_VALID_TRIM_ID_VALUE +1</param>
    /// <param name="pSeqBuffer">Passed in must be a buffer of size eCPSIDS.MAX_VALID_TRIM_ID_VALUE +1</param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getAllSwitchTrimData")]
    internal static extern CPServiceError getAllSwitchTrimData([MarshalAs(UnmanagedType.LPArray)] byte[] pSwitchBuffer, [MarshalAs(UnmanagedType.LPArray)] byte[] pTrimBuffer, [MarshalAs(UnmanagedType.LPArray)] byte[] pSeqBuffer);

    /// <summary>
    /// This is used for field testing.  When enabled, and if the ecp_FactoryMode variable hasn't
    /// expired determined by the macro DEFAULT_NO_FACTORY_MODE, the LibSG3 will bypass
    /// treating a channel pair command from the radio as a heartbeat.  Doing so allows the
    /// radio to query these channels for data, but LibSG3 will still go into a timeout without
    /// receiving valid heartbeat data from the radio.  This capability was added to allow for
    /// field diagnostics to be captured without losing RF communications and for testing
    /// prospective customer radios with servos un-loaded and thus the radio will not report
    /// that it is transmitting.  To disable, send the value 0x00 in the Boolean to this
    /// function, or else the heartbeat checking functionality will be disabled until there is
    /// no activity detected for the DEFAULT_NO_FACTORY_MODE ms defined in this header.
    /// </summary>
    /// <param name="enable"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setHeartbeatEnabled")]
    internal static extern byte setHeartbeatEnabled(byte enable);

    /// <summary>
    /// Set very fine authority on valid servo channels
    /// </summary>
    /// <param name="servo"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoSubTrim")]
    internal static extern CPServiceError setServoSubTrim(byte servo, short value);

    /// <summary>
    /// Sets the maximum travel for a servo
    /// </summary>
    /// <param name="servo"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoTravelLimitHigh")]
    internal static extern CPServiceError setServoTravelLimitHigh(byte servo, short value);

    /// <summary>
    /// Sets the minimum travel for a servo
    /// </summary>
    /// <param name="servo"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoTravelLimitLow")]
    internal static extern CPServiceError setServoTravelLimitLow(byte servo, short value);

    /// <summary>
    /// Sets a servo to reverse polarity 
    /// </summary>
    /// <param name="servo"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoReverse")]
    internal static extern CPServiceError setServoReverse(byte servo, byte value);
    #endregion

    #region Drive Modes: Curve Definition
    /// <summary>
    /// Sets the type of curve, Linear or Expo, assigned to a curve id.
    /// </summary>
    /// <param name="curveId"></param>
    /// <param name="driveMode"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setChannelCurveType")]
    internal static extern CPServiceError setChannelCurveType(ECPSIDS curveId, EDriveMode driveMode, ECurveType type);

    /// <summary>
    /// Set the ControlID for the Expo Rate
    /// </summary>
    /// <param name="expoID"></param>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setExpoOTFId")]
    internal static extern CPServiceError setExpoOTFId(ECPSIDS expoID, ECPSIDS devID);

    /// <summary>
    /// Sets the values for throttle and brake expo rate. 
    /// Values sent as X.Y where X is the hundredths (X100%) and Y is the tenths(Y10%) portion of the value. 
    /// so if a unit was to have a 40% rate on throttle and a 20% rate on brake the values would be:
    /// rightThrottle = 040
    /// leftBrake = 020
    /// </summary>
    /// <param name="expoID"></param>
    /// <param name="driveMode"></param>
    /// <param name="rightThrottle"></param>
    /// <param name="leftBrake"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setExpoRates")]
    internal static extern CPServiceError setExpoRates(ECPSIDS expoID, EDriveMode driveMode, short rightThrottle, short leftBrake);

    /// <summary>
    /// Get the values for throttle and brake expo rate. 
    /// Values sent as X.Y where X is the hundredths (X100%) and Y is the tenths(Y10%) portion of the value. 
    /// so if a unit was to have a 40% rate on throttle and a 20% rate on brake the values would be:
    /// rightThrottle = 040
    /// leftBrake = 020
    /// </summary>
    /// <param name="expoID"></param>
    /// <param name="driveMode"></param>
    /// <param name="right"></param>
    /// <param name="left"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getExpoRates")]
    internal static extern CPServiceError getExpoRates(ECPSIDS expoID, EDriveMode driveMode, out short right, out short left);

    /// <summary>
    /// Sets the curve graph lines based upon the curve ID and the Drive Mode that is sent. 
    /// Sent as 2 arrays xValues and yValues, and points which does not have to equal 11, but instead of being evenly spaced is based on the step and number of points sent are spaced evenly apart.
    /// Such that a value sent as 6 would have the the first point be evenly to the next 5 points.
    /// </summary>
    /// <param name="curveId"></param>
    /// <param name="driveMode"></param>
    /// <param name="points"></param>
    /// <param name="xValues"></param>
    /// <param name="yValues"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setChannelCurve")]
    internal static extern CPServiceError setChannelCurve(ECPSIDS curveId, EDriveMode driveMode, ECurvePoints points, [MarshalAs(UnmanagedType.LPArray)] short[] xValues, [MarshalAs(UnmanagedType.LPArray)] short[] yValues);
    #endregion

    #region Drive Modes: Output Config: Servo Speed

    /// <summary>
    /// Sets the Speed value for the specified servo Index.
    /// </summary>
    /// <param name="servoIdx"></param>
    /// <param name="driveMode"></param>
    /// <param name="speed"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoSpeedValue")]
    internal static extern CPServiceError setServoSpeedValue(byte servoIdx, EDriveMode driveMode, short speed);

    /// <summary>
    /// Gets the speed value for the specified servo Index.
    /// </summary>
    /// <param name="servoIdx"></param>
    /// <param name="driveMode"></param>
    /// <param name="speed"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getServoSpeedValue")]
    internal static extern CPServiceError getServoSpeedValue(byte servoIdx, EDriveMode driveMode, out short speed);

    /// <summary>
    /// Sets the ControlID for the specified servo Index speed.
    /// </summary>
    /// <param name="servoIdx"></param>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoSpeedOTFId")]
    internal static extern CPServiceError setServoSpeedOTFId(byte servoIdx, ECPSIDS devID);
    #endregion

    #region Drive Modes: Trim
    /// <summary>
    /// Sets the ControlID for the specified servo Index.
    /// </summary>
    /// <param name="servoIdx"></param>
    /// <param name="trimID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoTrimId")]
    internal static extern CPServiceError setServoTrimId(byte servoIdx, ECPSIDS trimID);

    /// <summary>
    /// Sets whether or not the specified trim id will treat all modes as the same or to use a mode sensitive value
    /// </summary>
    /// <param name="trimID"></param>
    /// <param name="useCommonTrim"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTrimCommonMode")]
    internal static extern CPServiceError setTrimCommonMode(ECPSIDS trimID, byte useCommonTrim);

    /// <summary>
    /// Sets attributes for a given trim ID.
    /// </summary>
    /// <param name="trimID"></param>
    /// <param name="numPositions"></param>
    /// <param name="isMomentary"></param>
    /// <param name="isReversed"></param>
    /// <param name="isCyclic"></param>
    /// <param name="isLinear"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTrimControl")]
    internal static extern CPServiceError setTrimControl(ECPSIDS trimID, byte numPositions, byte isMomentary, byte isReversed, byte isCyclic, byte isLinear);

    /// <summary>
    /// Sets the amount of steps a given trim id should apply
    /// </summary>
    /// <param name="trimID"></param>
    /// <param name="driveMode"></param>
    /// <param name="trimSteps"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTrimSteps")]
    internal static extern CPServiceError setTrimSteps(ECPSIDS trimID, EDriveMode driveMode, byte trimSteps);

    /// <summary>
    /// Gets the amount of steps a given trim is currently at
    /// </summary>
    /// <param name="trimID"></param>
    /// <param name="driveMode"></param>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getTrimCurrentValue")]
    internal static extern CPServiceError getTrimCurrentValue(ECPSIDS trimID, EDriveMode driveMode, out short pValue);

    /// <summary>
    /// Sets the amount of steps a given trim is currently at
    /// </summary>
    /// <param name="trimID"></param>
    /// <param name="driveMode"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTrimCurrentValue")]
    internal static extern CPServiceError setTrimCurrentValue(ECPSIDS trimID, EDriveMode driveMode, short value);
    #endregion

    #region Drive Modes: Mixing
    /// <summary>
    /// Sets the buttons on which the Mixing should be enabled.
    ///     There is also the ability after setting these parameters to disable an already
    ///     mixed channel in another Activation States.
    ///     I.E. you Cannot have a single PMix unable to be disabled,
    ///     PMix will always be able to be disabled once updated for one mode.
    /// </summary>
    /// <param name="pmixID"></param>
    /// <param name="switchID"></param>
    /// <param name="activePositions"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setPMixButtonActivation")]
    internal static extern CPServiceError setPMixButtonActivation(ECPSIDS pmixID, ECPSIDS switchID, ushort activePositions);

    /// <summary>
    /// Sets the drive modes on which the Mixing should be enabled.
    ///     There is also the ability after setting these parameters to disable an already
    ///     mixed channel in another Activation States.
    ///     I.E. you Cannot have a single PMix unable to be disabled,
    ///     PMix will always be able to be disabled once updated for one mode.
    /// </summary>
    /// <param name="pmixID"></param>
    /// <param name="activeDriveModes"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setPMixDriveModeActivation")]
    internal static extern CPServiceError setPMixDriveModeActivation(ECPSIDS pmixID, ushort activeDriveModes);

    /// <summary>
    /// Sets the mix action.
    /// </summary>
    /// <param name="pmixID"></param>
    /// <param name="inputID"></param>
    /// <param name="trimIncluded"></param>
    /// <param name="outChan"></param>
    /// <param name="mixRight"></param>
    /// <param name="mixLeft"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setPMix")]
    internal static extern CPServiceError setPMix(ECPSIDS pmixID, ECPSIDS inputID, byte trimIncluded, ECPSIDS outChan, short mixRight, short mixLeft);
    #endregion

    #region Drive Modes: Throttle/Brake
    /// <summary>
    /// Sets the throttle rate value.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="rate"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setThrottleRate")]
    internal static extern CPServiceError setThrottleRate(EDriveMode driveMode, short rate);

    /// <summary>
    /// Gets the throttle rate value.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="rate"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getThrottleRate")]
    internal static extern CPServiceError getThrottleRate(EDriveMode driveMode, out short rate);

    /// <summary>
    /// Sets the brake rate value.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="rate"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setBrakeRate")]
    internal static extern CPServiceError setBrakeRate(EDriveMode driveMode, short rate);

    /// <summary>
    /// Gets the brake rate value.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="rate"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getBrakeRate")]
    internal static extern CPServiceError getBrakeRate(EDriveMode driveMode, out short rate);

    /// <summary>
    /// Sets the ControlID for the Throttle Rate.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setThrottleRateOTFId")]
    internal static extern CPServiceError setThrottleRateOTFId(ECPSIDS devID);

    /// <summary>
    /// Sets the ControlID for the Brake Rate.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setBrakeRateOTFId")]
    internal static extern CPServiceError setBrakeRateOTFId(ECPSIDS devID);
    #endregion

    #region Drive Modes: Steering Overide
    /// <summary>
    /// Sets the rate of Steering Rate Override
    /// </summary>
    /// <param name="rate"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringOverrideRate")]
    internal static extern CPServiceError setSteeringOverrideRate(short rate);

    /// <summary>
    /// Gets the value for Steering Rate Override
    /// </summary>
    /// <param name="rate"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getSteeringOverrideRate")]
    internal static extern CPServiceError getSteeringOverrideRate(out short rate);

    /// <summary>
    /// Sets the ControlID for Steering Rate Override.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringOverrideOTFId")]
    internal static extern CPServiceError setSteeringOverrideOTFId(ECPSIDS devID);

    /// <summary>
    /// Gets the ControlID for Steering Rate Override.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getSteeringOverrideOTFId")]
    internal static extern CPServiceError getSteeringOverrideOTFId(out ECPSIDS devID);

    /// <summary>
    /// Sets the ControlID for ROSS.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setROSSOTFId")]
    internal static extern CPServiceError setROSSOTFId(ECPSIDS devID);

    /// <summary>
    /// Sets the ControlID for Idle Up.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setIdleUpOTFId")]
    internal static extern CPServiceError setIdleUpOTFId(ECPSIDS devID);

    /// <summary>
    /// Sets Idle Up Value
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setIdleUpValue")]
    internal static extern CPServiceError setIdleUpValue(byte value);

    /// <summary>
    /// Gets Idle Up Value
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getIdleUpValue")]
    internal static extern CPServiceError getIdleUpValue(EDriveMode driveMode, out byte pValue);

    /// <summary>
    /// Enables MOA
    /// </summary>
    /// <param name="servo"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "enableMOA")]
    internal static extern CPServiceError enableMOA(byte servo);

    /// <summary>
    /// Disables MOA
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "disableMOA")]
    internal static extern CPServiceError disableMOA();

    /// <summary>
    /// Sets the ControlID for MOA.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setMoaOTFId")]
    internal static extern CPServiceError setMoaOTFId(ECPSIDS devID);

    /// <summary>
    /// Sets the percentage for the counter mixing on the MOA
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setMoaRearRate")]
    internal static extern CPServiceError setMoaRearRate(EDriveMode driveMode, short value);

    /// <summary>
    /// Gets the percentage for the counter mixing on the MOA
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getMoaRearRate")]
    internal static extern CPServiceError getMoaRearRate(EDriveMode driveMode, out short pValue);

    /// <summary>
    /// Sets the settings for the Anti-Lock Braking
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="pulses"></param>
    /// <param name="point"></param>
    /// <param name="width"></param>
    /// <param name="delay"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setABSParameters")]
    internal static extern CPServiceError setABSParameters(EDriveMode driveMode, byte pulses, short point, short width,
        byte delay);

    /// <summary>
    /// Gets the settings for the Anti-Lock Braking
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="pulses"></param>
    /// <param name="point"></param>
    /// <param name="width"></param>
    /// <param name="delay"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getABSParameters")]
    internal static extern CPServiceError getABSParameters(EDriveMode driveMode, out byte pulses, out short point,
        out short width, out byte delay);

    /// <summary>
    /// Sets the Anti-Lock Braking (ABS) state to Enabled of Disabled
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="enabled"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setAbsEnabled")]
    internal static extern CPServiceError setAbsEnabled(EDriveMode driveMode, byte enabled);

    /// <summary>
    /// Sets the Traction state to Enabled or Disabled
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="enabled"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTractionEnabled")]
    internal static extern CPServiceError setTractionEnabled(EDriveMode driveMode, byte enabled);

    /// <summary>
    /// Set the traction cuttoff % value
    /// </summary>
    /// <param name="value"></param>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTractionCutoffPct")]
    internal static extern CPServiceError setTractionCutoffPct(short value);

    /// <summary>
    /// Get the traction cuttoff % value
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="pValue"></param>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getTractionCutoffPct")]
    internal static extern CPServiceError getTractionCutoffPct(EDriveMode driveMode, out short pValue);

    /// <summary>
    /// Set the rate at which the ramping occurs when traction is initialized.
    /// Being a ramping function it has gradation to different intervals that are linked by the speed, frequency and amplitude.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTractionRampRate")]
    internal static extern CPServiceError setTractionRampRate(EDriveMode driveMode, short value);

    /// <summary>
    /// Get the rate at which the ramping occurs when traction is initialized.
    /// Being a ramping function it has gradation to different intervals that are linked by the speed, frequency and amplitude.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getTractionRampRate")]
    internal static extern CPServiceError getTractionRampRate(EDriveMode driveMode, out short pValue);

    /// <summary>
    /// Sets the ControlID for Traction Hold Off.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setTractionOTFId")]
    internal static extern CPServiceError setTractionOTFId(ECPSIDS devID);
    #endregion

    #region Drive Modes: Steering
    /// <summary>
    /// Enables Independent Brake
    /// </summary>
    /// <param name="servo"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "enableIndependentBrake")]
    internal static extern CPServiceError enableIndependentBrake(byte servo);

    /// <summary>
    /// Disables Independent Brake
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "disableIndependentBrake")]
    internal static extern CPServiceError disableIndependentBrake();

    /// <summary>
    /// Enables ROSS
    /// </summary>
    /// <param name="servo"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "enableROSS")]
    internal static extern CPServiceError enableROSS(byte servo);

    /// <summary>
    /// Disables ROSS
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "disableROSS")]
    internal static extern CPServiceError disableROSS();

    /// <summary>
    /// Sets the steering rates.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringRates")]
    internal static extern CPServiceError setSteeringRates(EDriveMode driveMode, short left, short right);

    /// <summary>
    /// Gets the steering rates.
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getSteeringRates")]
    internal static extern CPServiceError getSteeringRates(EDriveMode driveMode, out short left, out short right);

    /// <summary>
    /// Sets the Different Steering Rate ControlID.
    /// </summary>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setSteeringRateOTFId")]
    internal static extern CPServiceError setSteeringRateOTFId(ECPSIDS devID);

    /// <summary>
    /// Enables Dual Steering on the specified servo
    /// </summary>
    /// <param name="servo"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "enableDualSteering")]
    internal static extern CPServiceError enableDualSteering(byte servo);

    /// <summary>
    /// Disables Dual Steering
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "disableDualSteering")]
    internal static extern CPServiceError disableDualSteering();

    /// <summary>
    /// Enables AWS on the specified Aux Channel
    /// </summary>
    /// <param name="servo"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "enableAWS")]
    internal static extern CPServiceError enableAWS(byte servo);

    /// <summary>
    /// Disables AWS
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "disableAWS")]
    internal static extern CPServiceError disableAWS();

    /// <summary>
    /// Sets the AWS settings
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="awsMode"></param>
    /// <param name="trim"></param>
    /// <param name="right"></param>
    /// <param name="left"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setAWSSettings")]
    internal static extern CPServiceError setAWSSettings(EDriveMode driveMode, EAWSMode awsMode, EAWSTrim trim, short right, short left);

    /// <summary>
    /// Gets the AWS settings
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="awsMode"></param>
    /// <param name="trim"></param>
    /// <param name="right"></param>
    /// <param name="left"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getAWSSettings")]
    internal static extern CPServiceError getAWSSettings(EDriveMode driveMode, out EAWSMode awsMode, out EAWSTrim trim, out short right, out short left);

    /// <summary>
    /// Enables the Active Vehicle Control functionality.
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "enableAVC")]
    internal static extern CPServiceError enableAVC();

    /// <summary>
    /// Disables the Active Vehicle Control functionality.
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "disableAVC")]
    internal static extern CPServiceError disableAVC();

    /// <summary>
    /// Sets the AVC configuration values.
    /// </summary>
    /// <param name="steeringGainOTFID"></param>
    /// <param name="throttleGainOTFID"></param>
    /// <param name="steeringPriorityOTFID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setAVCCfg")]
    internal static extern CPServiceError setAVCCfg(ECPSIDS steeringGainOTFID, ECPSIDS throttleGainOTFID, ECPSIDS steeringPriorityOTFID);

    /// <summary>
    /// Sets the AVC values
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="avcEnabled"></param>
    /// <param name="steeringGain"></param>
    /// <param name="throttleGain"></param>
    /// <param name="steeringPriority"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setAVCValues")]
    internal static extern CPServiceError setAVCValues(EDriveMode driveMode, byte avcEnabled, sbyte steeringGain, sbyte throttleGain, sbyte steeringPriority);

    /// <summary>
    /// gets the AVC values
    /// </summary>
    /// <param name="driveMode"></param>
    /// <param name="state"></param>
    /// <param name="steeringGain"></param>
    /// <param name="throttleGain"></param>
    /// <param name="steeringPriority"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getAVCValues")]
    internal static extern CPServiceError getAVCValues(EDriveMode driveMode, out byte state, out sbyte steeringGain, out sbyte throttleGain, out sbyte steeringPriority);
    #endregion

    #region Settings
    /// <summary>
    /// Resets all aux channel to defaults.
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "resetAuxChannelToDefaults")]
    internal static extern CPServiceError resetAuxChannelToDefaults(byte servo);

    /// <summary>
    /// Sets the ControlID for Servo Source.
    /// </summary>
    /// <param name="servoIdx"></param>
    /// <param name="devID"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoSourceId")]
    internal static extern CPServiceError setServoSourceId(byte servoIdx, ECPSIDS devID);

    /// <summary>
    /// Takes an EVSource value, unlike setServoSourceId, which takes a control ID.
    /// </summary>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setServoVSource")]
    internal static extern CPServiceError setServoVSource(byte servoIdx, EVSource devID);

    /// <summary>
    /// Sets Report Alarms on zeroing
    /// </summary>
    /// <param name="analogID"></param>
    /// <param name="flags"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setCenterReportAlarm")]
    internal static extern CPServiceError setCenterReportAlarm(ECPSIDS analogID, byte flags);

    /// <summary>
    /// Gets Report Alarms on zeroing
    /// </summary>
    /// <param name="analogID"></param>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getCenterReportAlarm")]
    internal static extern CPServiceError getCenterReportAlarm(ECPSIDS analogID, out byte pValue);

    /// <summary>
    /// Sets the Model to the value sent from the CP Radio 
    /// </summary>
    /// <returns></returns> 
    [DllImport(SG3_LIB_NAME, EntryPoint = "initializeModelDump")]
    internal static extern CPServiceError initializeModelDump();

    /// <summary>
    /// Pushes the model there by sending the radio the current model
    /// </summary>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "pushModelDump")]
    internal static extern CPServiceError pushModelDump();
    #endregion

    #region Raw Field / ID Communications

    /// <summary>
    /// Writes an array of data to the Receiver on the specified field ID.  The write will be verified by a read of the
    /// same field ID from the Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="data"></param>
    /// <param name="dataLen"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldMulti")]
    public static extern CPServiceError writeFieldMulti(uint fieldID, IntPtr data, uint dataLen, uint timeoutMs);

    /// <summary>
    /// Writes a byte to the Receiver on the specified field ID.  The write will be verified by a read of the
    /// same field ID from the Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="inData"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldByte")]
    public static extern CPServiceError writeFieldByte(uint fieldID, byte inData, uint timeoutMs);

    /// <summary>
    /// Writes a byte to the Receiver on the specified field ID.  This write will not be verified by a read from the
    /// Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="inData"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldByteNoResponse")]
    public static extern CPServiceError writeFieldByteNoResponse(uint fieldID, byte inData, uint timeoutMs);

    /// <summary>
    /// Writes an array of data to the Receiver using a single CP protocol packet
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="pData"></param>
    /// <param name="dataLen"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldMultiNoResponse")]
    public static extern CPServiceError writeFieldMultiNoResponse(uint fieldID, IntPtr pData, byte dataLen);

    /// <summary>
    /// Writes a signed byte to the Receiver on the specified field ID.  The write will be verified by a read of the
    /// same field ID from the Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="inData"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldSByte")]
    public static extern CPServiceError writeFieldSByte(uint fieldID, sbyte inData, uint timeoutMs);

    /// <summary>
    /// Writes a word to the Receiver on the specified field ID.  The write will be verified by a read of the
    /// same field ID from the Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="inData"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldWord")]
    public static extern CPServiceError writeFieldWord(uint fieldID, ushort inData, uint timeoutMs);

    /// <summary>
    /// Writes a signed word to the Receiver on the specified field ID.  The write will be verified by a read of the
    /// same field ID from the Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="inData"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldSWord")]
    public static extern CPServiceError writeFieldSWord(uint fieldID, short inData, uint timeoutMs);

    /// <summary>
    /// Writes a dword to the Receiver on the specified field ID.  The write will be verified by a read of the
    /// same field ID from the Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="inData"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldDWord")]
    public static extern CPServiceError writeFieldDWord(uint fieldID, uint inData, uint timeoutMs);

    /// <summary>
    /// Writes a signed dword to the Receiver on the specified field ID.  The write will be verified by a read of the
    /// same field ID from the Receiver.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="inData"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "writeFieldSDWord")]
    public static extern CPServiceError writeFieldSDWord(uint fieldID, int inData, uint timeoutMs);

    /// <summary>
    /// Reads an array of data from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="data"></param>
    /// <param name="dataLen"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readField")]
    public static extern int readField(uint fieldID, IntPtr data, uint dataLen);

    /// <summary>
    /// Reads an array of data from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="data"></param>
    /// <param name="dataLen"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readField")]
    public static extern int readField(uint fieldID, IntPtr data, uint dataLen, uint timeoutMs);

    /// <summary>
    /// Reads an array of data from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="data"></param>
    /// <param name="dataLen"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readField")]
    public static extern int readField(uint fieldID, [MarshalAs(UnmanagedType.LPArray)] byte[] data, uint dataLen,
        uint timeoutMs);

    /// <summary>
    /// Reads an array of data from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="data"></param>
    /// <param name="dataLen"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readField")]
    public static extern int readField(uint fieldID, [MarshalAs(UnmanagedType.LPArray)] ushort[] data, uint dataLen,
        uint timeoutMs);

    /// <summary>
    /// Reads an array of data from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="data"></param>
    /// <param name="dataLen"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readField")]
    public static extern int readField(uint fieldID, [MarshalAs(UnmanagedType.LPArray)] short[] data, uint dataLen,
        uint timeoutMs);

    /// <summary>
    /// Reads a signed word from the Receiver for the specified field ID into the given buffer.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="pValue"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readFieldSWord")]
    public static extern int readFieldSWord(uint fieldID, IntPtr pValue, uint timeoutMs);

    /// <summary>
    /// Reads a byte from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readFieldByte")]
    public static extern int readFieldByte(uint fieldID, out byte value, uint timeoutMs);

    /// <summary>
    /// Reads a signed byte from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readFieldSByte")]
    public static extern int readFieldSByte(uint fieldID, out sbyte value, uint timeoutMs);

    /// <summary>
    /// Reads a word from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readFieldWord")]
    public static extern int readFieldWord(uint fieldID, out ushort value, uint timeoutMs);

    /// <summary>
    /// Reads a signed word from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readFieldSWord")]
    public static extern int readFieldSWord(uint fieldID, out short value, uint timeoutMs);

    /// <summary>
    /// Reads a dword from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readFieldDWord")]
    public static extern int readFieldDWord(uint fieldID, out uint value, uint timeoutMs);

    /// <summary>
    /// Reads a signed dword from the Receiver for the specified field ID.
    /// </summary>
    /// <param name="fieldID"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "readFieldSDWord")]
    public static extern int readFieldSDWord(uint fieldID, out int value, uint timeoutMs);
    #endregion
    #region Compliance
    /// <summary>
    /// Sets the compliance mode
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setComplianceMode")]
    internal static extern CPServiceError setComplianceMode(byte value);

    /// <summary>
    /// Sets the compliance region ID
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setComplianceRegion")]
    internal static extern CPServiceError setComplianceRegion(byte value);

    /// <summary>
    /// Gets the compliance region ID
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getComplianceRegion")]
    internal static extern CPServiceError getComplianceRegion(out byte value);

    /// <summary>
    /// Sets the compliance command ID
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setComplianceCommand")]
    internal static extern CPServiceError setComplianceCommand(byte value);

    /// <summary>
    /// Gets the compliance command ID
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getComplianceCommand")]
    internal static extern CPServiceError getComplianceCommand(out byte value);

    /// <summary>
    /// Sets the compliance command antenna
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setComplianceAntenna")]
    internal static extern CPServiceError setComplianceAntenna(byte value);

    /// <summary>
    /// Gets the compliance command antenna
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getComplianceAntenna")]
    internal static extern CPServiceError getComplianceAntenna(out byte value);

    /// <summary>
    /// Sets the compliance command protocol
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setComplianceProtocol")]
    internal static extern CPServiceError setComplianceProtocol(byte value);

    /// <summary>
    /// Gets the compliance command protocol
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getComplianceProtocol")]
    internal static extern CPServiceError getComplianceProtocol(out byte value);

    /// <summary>
    /// Place holder - do not utilize
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "complianceResetRF")]
    internal static extern CPServiceError complianceResetRF(byte value);

    /// <summary>
    /// Sets the model type
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "setModelType")]
    internal static extern CPServiceError setModelType(byte value);

    /// <summary>
    /// Gets the model type
    /// </summary>
    /// <param name="pValue"></param>
    /// <returns></returns>
    [DllImport(SG3_LIB_NAME, EntryPoint = "getModelType")]
    internal static extern CPServiceError getModelType(out byte pValue);
    #endregion
    #endregion

    #region Helper Functions

    /// <summary>
    /// Safely write a field that is of any non-primitive types
    /// </summary>
    /// <param name="fieldId">target field id</param>
    /// <param name="value">generic value</param>
    /// <param name="timeout">timeout for communications</param>
    /// <typeparam name="T">expected data type</typeparam>
    public static void WriteField<T>(uint fieldId, T value, uint timeout = 0)
    {
        // A timeout of 0 means "use the default", so 0 ms cannot be requested through this helper.
        // The default is DEFAULT_TIMEOUT, 250 ms.
        if (timeout == 0)
        {
            timeout = DEFAULT_TIMEOUT;
        }

        try
        {
            //Get the needed size and allocate the data array
            var dataSize = Marshal.SizeOf(value);
            // The buffer size comes from the marshalled layout of the value, not its managed size.
            // T must therefore be a type that Marshal.SizeOf and StructureToPtr accept, such as a
            // struct with sequential or explicit layout.
            var dataPtr = Marshal.AllocHGlobal(dataSize);

            //copy the struct to the allocated memory
            Marshal.StructureToPtr(value, dataPtr, false);

            // writeFieldMulti also verifies the write by reading the same field back, so a timeout
            // may come from either the write or the verification read.
            var ret = writeFieldMulti(fieldId, dataPtr, (uint)dataSize, timeout);
            // Only a timeout earns a retry, and only one. Any other error, or a failed retry,
            // throws once the buffer is freed.
            if(ret == CPServiceError.ERR_TIMEOUT)
            {
                // The retry reuses the already-filled buffer, so the same bytes are sent again.
                ret = writeFieldMulti(fieldId, dataPtr, (uint)dataSize, timeout);
                // The logged result is the retry's outcome, not the first call's.
                SollazaLogger.WriteLine($"!!Retrying WriteField (0x{fieldId:X8}) ({nFoo}) ({ret})");
            }

            // The count is incremented whether the write succeeded, timed out or was retried.
            nFoo++;

            //Deallocate all the memory
            Marshal.FreeHGlobal(dataPtr);
            if (ret < CPServiceError.None)
                throw new SG3CPApiException(ret);
        }
        catch (Exception e)
        {
            // Exceptions are logged and rethrown, so callers still see the failure.
            SollazaLogger.WriteLine(e);
            throw;
        }
    }
    /// <summary>
    /// Safely write a field that is of any non-primitive types with no response
    /// </summary>
    /// <param name="fieldId"></param>
    /// <param name="value"></param>
    /// <typeparam name="T"></typeparam>
    public static void WriteFieldNoResponse<T>(uint fieldId, T value)
    {
        // The no-response variant has no timeout and no retry. Its result code is not examined.
        try
        {
            //Get the needed size and allocate the data array
            var dataSize = Marshal.SizeOf(value);
            // The marshalled size must fit in a byte, because the length is passed to the library
            // as a byte. For example, 255 bytes is the most a single call can describe.
            var dataPtr = Marshal.AllocHGlobal(dataSize);

            //copy the struct to the allocated memory
            Marshal.StructureToPtr(value, dataPtr, false);

            // The write is sent as a single protocol packet with no read-back, so nothing here
            // confirms that the receiver took it.
            writeFieldMultiNoResponse(fieldId, dataPtr, (byte)dataSize);

            //Deallocate all the memory
            Marshal.FreeHGlobal(dataPtr);
        }
        catch (Exception e)
        {
            // Exceptions are logged and rethrown unchanged.
            SollazaLogger.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Safely write a field where data type is byte array
    /// </summary>
    /// <param name="fieldId">target field id</param>
    /// <param name="value">data value</param>
    /// <param name="timeout">timeout for communications</param>
    public static void WriteFieldBytes(uint fieldId, byte[] value, uint timeout = 0)
    {
        // A timeout of 0 selects DEFAULT_TIMEOUT. An explicit value passes through as given.
        if (timeout == 0)
        {
            timeout = DEFAULT_TIMEOUT;
        }

        try
        {
            //Get the needed size and allocate the data array
            var dataSize = value.Length;
            // Size is one byte per element. An empty array gives a zero-length allocation and a
            // zero-length write.
            var dataPtr = Marshal.AllocHGlobal(dataSize);

            //copy the bytes to the allocated memory
            Marshal.Copy(value, 0, dataPtr, dataSize);

            // This is a verified write; the library reads the field back after writing.
            var ret = writeFieldMulti(fieldId, dataPtr, (uint)dataSize, timeout);
            // Only a timeout triggers one further attempt with the same buffer; any other error,
            // or a failed retry, throws once the buffer is freed.
            if (ret == CPServiceError.ERR_TIMEOUT)
            {
                ret = writeFieldMulti(fieldId, dataPtr, (uint)dataSize, timeout);
                // The log records only that a retry happened and the current write count.
                SollazaLogger.WriteLine($"!!Retrying WriteFieldBytes(0x{fieldId:X8}) ({nFoo})");
            }

            // Every call increments the shared write counter regardless of outcome.
            nFoo++;

            //Deallocate all the memory
            Marshal.FreeHGlobal(dataPtr);
            if (ret < CPServiceError.None)
                throw new SG3CPApiException(ret);
        }
        catch (Exception e)
        {
            // Exceptions are logged and rethrown; a null array surfaces here as an exception.
            SollazaLogger.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Safely write a field where data type is byte array with no response
    /// </summary>
    /// <param name="fieldId"></param>
    /// <param name="value"></param>
    public static void WriteFieldBytesNoResponse(uint fieldId, byte[] value)
    {
        // No timeout and no retry apply. The packet is sent once without verification.
        try
        {
            //Get the needed size and allocate the data array
            var dataSize = value.Length;
            // The array length must fit in a byte, because writeFieldMultiNoResponse takes the
            // length as a byte.
            var dataPtr = Marshal.AllocHGlobal(dataSize);

            //copy the bytes to the allocated memory
            Marshal.Copy(value, 0, dataPtr, dataSize);

            // The length is truncated to a byte by the cast. For example, a 256-byte array is
            // described as length 0.
            writeFieldMultiNoResponse(fieldId, dataPtr, (byte)dataSize);

            //Deallocate all the memory
            Marshal.FreeHGlobal(dataPtr);
        }
        catch (Exception e)
        {
            // Exceptions are logged and rethrown.
            SollazaLogger.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Writes an array of 16-bit signed words as one verified multi-byte field. A timeout of 0
    /// selects DEFAULT_TIMEOUT.
    /// </summary>
    public static void WriteFieldWords(uint fieldId, short[] value, uint timeout = 0)
    {
        // A timeout of 0 selects DEFAULT_TIMEOUT.
        if (timeout == 0)
        {
            timeout = DEFAULT_TIMEOUT;
        }

        // The bytes are copied in the platform's native order, so word byte order follows the
        // device's CPU.
        try
        {
            //Get the needed size and allocate the data array
            var dataSize = value.Length * 2;
            // Each short takes two bytes. For example, 4 words gives an 8-byte buffer and an
            // 8-byte length.
            var dataPtr = Marshal.AllocHGlobal(dataSize);

            //copy the words to the allocated memory
            Marshal.Copy(value, 0, dataPtr, value.Length);

            // The length passed is in bytes, while the Marshal.Copy above counts elements.
            var ret = writeFieldMulti(fieldId, dataPtr, (uint)dataSize, timeout);
            // Only a timeout triggers one retry with the same buffer; any other error, or a failed
            // retry, throws once the buffer is freed.
            if (ret == CPServiceError.ERR_TIMEOUT)
            {
                ret = writeFieldMulti(fieldId, dataPtr, (uint)dataSize, timeout);
                // Unlike the other helpers, this log line does not include the field id.
                SollazaLogger.WriteLine($"!!Retrying WriteFieldWords ({nFoo})");
            }

            // Every call increments the shared write counter regardless of outcome.
            nFoo++;

            //Deallocate all the memory
            Marshal.FreeHGlobal(dataPtr);
            if (ret < CPServiceError.None)
                throw new SG3CPApiException(ret);
        }
        catch (Exception e)
        {
            // Exceptions are logged and rethrown.
            SollazaLogger.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// Attempts to Read a given field from the receiver
    /// </summary>
    /// <param name="fieldId"></param>
    /// <typeparam name="T"></typeparam>
    public static T ReadField<T>(uint fieldId, uint timeout = 0)
    {
        // The result is unboxed to T. This only works when T is exactly the type read; for a
        // struct this is the type's layout read from the field.
        return (T)ReadField(fieldId, typeof(T), timeout);
    }

    /// <summary>
    /// Reads a field into a freshly allocated unmanaged buffer sized from the type's marshalled
    /// layout.
    /// </summary>
    public static object ReadField(uint fieldId, Type type, uint timeout = 0)
    { 
        // The type must have a marshalable layout. Marshal.SizeOf throws for a type without one,
        // before any buffer is allocated.
        var dataSize = Marshal.SizeOf(type);
        // Ownership of this buffer passes to ReadFieldAttempt.
        var dataPtr = Marshal.AllocHGlobal(dataSize);

        // On a timeout or an unknown error, ReadFieldAttempt returns the type's default rather
        // than throwing.
        return ReadFieldAttempt(fieldId, dataPtr, type, dataSize, timeout);
    }
    
    /// <summary>
    /// the maximum amount of times a timed out read is retried before the default of the type is returned
    /// </summary>
    private static readonly int MAX_ATTEMPTS = 5;
    
    /// <summary>
    /// the number of times a read has returned an Error
    /// </summary>
    private static int _readErrorCount = 0;
    
    /// <summary>
    /// Repeat a ReadField request and return Type Default after a number of attempts if the function fails
    /// </summary>
    /// <param name="fieldId"></param>
    /// <param name="dataPtr"></param>
    /// <param name="type"></param>
    /// <param name="size"></param>
    /// <param name="timeout"></param>
    /// <param name="attempt"></param>
    /// <returns></returns>
    private static object ReadFieldAttempt(uint fieldId, IntPtr dataPtr, Type type, int size, uint timeout, int attempt = 0)
    {
        // The same unmanaged buffer is reused across every retry, so each attempt overwrites it
        // and nothing is reallocated while recursing.
        var error = readField(fieldId, dataPtr, (uint)size, timeout);

        //Timed Out error
        if (error == (int)CPServiceError.ERR_TIMEOUT)
        {
            //Try calling again after a wait, this will work to fix a lot of sporadic failure
            if (attempt < MAX_ATTEMPTS)
            {
                // Backoff grows linearly: 50, 100, 150, 200 and 250 ms for attempts 0 to 4. With
                // MAX_ATTEMPTS = 5 that is six readField calls in total and up to 750 ms of sleep
                // on top of the per-call timeouts.
                Thread.Sleep(50 * (attempt + 1));
                // Recursion depth is bounded by MAX_ATTEMPTS, so the stack grows by at most five
                // frames.
                return ReadFieldAttempt(fieldId, dataPtr, type, size, timeout, attempt + 1);
            }

            //No more attempts remaining
            Marshal.FreeHGlobal(dataPtr);
            
            SollazaLogger.WriteLine("Read Timed Out. Returning default of type");

            // After the retries are used up, the caller gets the type's default instead of an
            // exception. For a struct this is all-zero fields, so callers cannot tell a timed-out
            // read from a real zero value.
            return Activator.CreateInstance(type)!;
        }

        //Successful
        if (error >= 0)
        {
            // Any non-negative return counts as success. The buffer is unmarshalled into a new
            // boxed instance of the requested type before the memory is released.
            var val = Marshal.PtrToStructure(dataPtr, type)!;

            Marshal.FreeHGlobal(dataPtr);
            
            // Only a successful read clears the error streak. Timeouts leave the count unchanged,
            // so timeouts between two unknown errors do not reset it.
            _readErrorCount = 0;
            return val;
        }

        // Any negative return other than ERR_TIMEOUT lands here and is not retried.
        Marshal.FreeHGlobal(dataPtr);
        SollazaLogger.WriteLine("Unknown Error. Returning default of type");
        
        _readErrorCount++;

        // The library refresh fires on the sixth consecutive unknown error, because READ_ERROR_MAX
        // is 5 and the test is strictly greater. The count is not cleared here, so every further
        // unknown error triggers another refresh until a read succeeds.
        if (_readErrorCount > READ_ERROR_MAX)
        {
            SollazaLogger.WriteLine("Excessive Unknown Errors. Resetting LibSG3");
            
            // refreshLibSG3 terminates the library and re-inits it on the same port. Reads and
            // writes issued during this window go through the reinitialising context.
            refreshLibSG3();
        }
        
        // As with the timeout path, callers see the type's default value rather than an error.
        return Activator.CreateInstance(type)!;
    }
    /// <summary>
    /// This counter is incremented by every verified write helper and appears only in their retry
    /// log lines. It is shared static state and is not synchronised.
    /// </summary>
    private static int nFoo = 0;
    #endregion
}
