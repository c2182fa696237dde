using System;
using System.Collections.Generic;
using PritaRen.Core.CPComms;
using PritaRen.Core.Models;
using PritaRen.Core.RfMod;

namespace PritaRen.Core.Services
{
    /// <summary>
    /// The link to the CP, the co-processor that drives the RF link: setup, model settings sent to
    /// it, inputs and fields read from it.
    /// </summary>
    public interface ICPService
    {
        /// <summary>
        /// Events, telemetry and forward programming each come back through their own callback. A
        /// delegate passed on to native code as a function pointer must stay referenced for as long
        /// as it may be called. So keep these instances alive until Terminate.
        /// </summary>
        void Initialize(CPCallback eventCallback, CPCallback telemetryCallback, FwdPgmCallback fwdpgmCallback);
        void Terminate();
        bool IsInitialized { get; }
        bool IsEmulated { get; }
        bool IsFactoryMode { get; }
        event EventHandler<bool> HibernateHandler;
        event EventHandler<bool> ScreenOnHandler;

        byte GetProtocolVersion();
        byte GetFieldIdProtocolVersion();
        string GetSerialNumber();
        /// <summary>
        /// The argument is in milliseconds, per the method name.
        /// </summary>
        void WaitMilliseconds(uint inTimeout);
        VersionData GetVersionData();
        int GetSystemRegion();
        void SetSystemRegion(int value);
        void WakeUp();
        void Sleep();
        void StartBinding(EFrameRate frameRate);
        void SetBindingType(EBindType bindingType);
        void SetFrameRate(EFrameRate frameRate);
        void SetDModeAnalog(byte index, short value);
        bool IsRFEnabled();
        bool IsRFEnabledCached();
        int EnableRFCommunications(bool enabled);
        void InitializeModelDump();
        void PushModelDump();
        void SetModelType(ModelType type);
        ModelType GetModelType();
        RfModType GetRfModType();
        int GetRfCodeVersion();
        string GetRfPID();
        bool SetHeartbeatEnabled(bool enable);
        void SetModelMatchId(byte value);
        byte GetModelMatchId();
        /// <summary>
        /// numPos is the number of positions the control has.
        /// </summary>
        void SetDriveModeSwitch(Trimmer trimmer, int numPos);
        void SetDriveModeTable(EDriveMode[] pValue);
        EDriveMode GetAndUpdateDriveMode();
        short[] GetRadioRawCalibrationInputs();
        /// <summary>
        /// Which input each value of GetRadioRawCalibrationInputs is, in that order.
        /// </summary>
        EGlueIndex[] GetRawCalibrationOrder();
        void SetRadioCalibrationValues(short[] mins, short[] maxes, short[] centers);
        void SetChannelCalibrationValues(EGlueIndex index, short min, short max, short center);
        void SetRadioCalibrationValuesEx(short[] mins, short[] maxes, short[] centers, bool[] okToSave);
        void UpdateChannelData();
        ushort[] GetAllChannelData();
        void UpdateSwitchTrimData();
        byte[] GetAllSwitchData();
        byte[] GetAllTrimData();
        byte[] GetAllSequencerData();
        void SetServoHighLimit(byte servo, short limit);
        void SetServoLowLimit(byte servo, short limit);
        void SetServoSubtrim(byte servo, short subtrim);
        void SetServoReverse(byte servo, bool reversed);
        short GetInputValue(ECPSIDS inputID);
        void SetCurveType(EDriveMode driveMode, int servoNumber, ECurveType curveType);
        void SetExpoCurveRates(EDriveMode driveMode, int servoNumber, int rightThrottle, int leftBrake);
        void GetExpoCurveRates(int servoNumber, out int right, out int left);
        /// <summary>
        /// In these setters a Trimmer argument names the control that drives the function.
        /// Trimmer.None is the value TrimmerManager writes into the model when it releases a
        /// control.
        /// </summary>
        void SetExpoCurveOtfButton(int servoNumber, Trimmer trimmer);
        void SetCustomChannelCurve(EDriveMode driveMode, int servoNumber, CurveShape shape, IEnumerable<Point> points);
        int GetServoSpeed(int servoNumber);
        void SetServoSpeed(EDriveMode driveMode, int servoNumber, int speed);
        void SetServoSpeedOtfButton(int servoNumber, Trimmer trimmer);
        void SetTrimmerOtfButton(int servoNumber, Trimmer trimmer, bool extRange);
        void SetTrimMode(Trimmer trimmer, bool useCommonTrim);
        void SetTrimSteps(EDriveMode driveMode, Trimmer trimmer, int trimSteps);
        short GetTrimPercent(Trimmer trimmer);
        void SetTrimPercent(EDriveMode driveMode, Trimmer trimmer, short trimValue);
        /// <summary>
        /// The mix is active in the drive modes listed, given as bytes.
        /// </summary>
        void SetMixDriveModeActivation(int mixIndex, ICollection<byte> driveModes);
        /// <summary>
        /// isButtonMomentary tells whether the mix follows the button held down.
        /// </summary>
        void SetMixButtonActivation(int mixIndex, Trimmer trimmer, bool isButtonMomentary);
        void SetMixAlwaysOn(int mixIndex);
        void SetMixDisabled(int mixIndex);
        /// <summary>
        /// mixRight and mixLeft are the two directions of the mix, as in the expo rates.
        /// </summary>
        void SetMixSourceInput(int mixIndex, Trimmer trimmer, TrimmerBehavior behavior, int targetServo, bool trimInclude, int mixRight, int mixLeft);
        void SetMixSourceGroup(int mixIndex, int sourceServo, int targetServo, bool trimInclude, int mixRight, int mixLeft);
        void SetThrottleRate(EDriveMode driveMode, int rate);
        int GetThrottleRate();
        void SetBrakeRate(EDriveMode driveMode, int rate);
        int GetBrakeRate();
        void SetThrottleRateOtfButton(Trimmer trimmer);
        void SetBrakeRateOtfButton(Trimmer trimmer);
        void SetIdleUpOtfButton(Trimmer trimmer);
        void SetIdleUpValue(int position);
        void EnableMoa(int servoNumber);
        void DisableMoa();
        void SetMoaOtfButton(Trimmer trimmer);
        void SetMoaRearRate(EDriveMode driveMode, int rate);
        int GetMoaRearRate();
        void SetAbsEnabled(EDriveMode driveMode, bool enabled);
        void SetAbsParameters(EDriveMode driveMode, int pulses, int engagementPoint, int width, int delay);
        void SetTractionEnabled(EDriveMode driveMode, bool enabled);
        void SetTractionCutoffPct(EDriveMode driveMode, int value);
        void SetTractionRampRate(EDriveMode driveMode, int value);
        int GetTractionRampRate();
        void SetTractionOtfButton(Trimmer trimmer);
        void EnableIndependentBrake(int servoNumber);
        void DisableIndependentBrake();
        void EnableRoss(int servoNumber);
        void DisableRoss();
        void SetRossOtfButton(Trimmer trimmer);
        void SetSteeringRate(EDriveMode driveMode, int rate);
        int GetSteeringRate();
        int GetSteeringRearRate();
        void SetSteeringRateOtfButton(Trimmer trimmer);
        void EnableDualSteering(int servoNumber);
        void DisableDualSteering();
        void EnableAws(int servoNumber);
        void DisableAws();
        void SetAwsSettings(EDriveMode driveMode, EAWSMode awsMode, bool matchAwsTrims, int rearRate);
        void SetSteeringOverrideOtfButton(Trimmer trimmer);
        void SetSteeringOverrideRate(int rate);
        void EnableAvc();
        void DisableAvc();
        void SetAvcOtfButtons(Trimmer steeringGainTrimmer, Trimmer throttleGainTrimmer, Trimmer steeringPriorityTrimmer);
        void SetAvcSettings(EDriveMode driveMode, bool avcEnabled, int steeringGain, int throttleGain, int steeringPriority);
        void GetAvcSettings(out int priority, out int steeringGain, out int throttleGain);
        void ResetAuxChannelToDefaults(int servoNumber);
        void SetServoSourceId(int servoNumber, Trimmer trimmer, bool extRange);
        void ConfigureAuxInput(Trimmer trimmer, TrimmerBehavior behavior, TrimmerMomentaryOption momentaryOption, AuxBehavior auxType, int servoNumber, int auxChannel);
        void SetFileLoggingTriggerButton(Trimmer trimmer);
        void SetLaunchStartId(Trimmer trimmer);
        void SetLaunchBoostId(Trimmer trimmer);
        void SetLaunchBoostPercent(int percent);
        void SetLaunchCurveSelectId(Trimmer trimmer);
        void SetLaunchCurveSelectManual(int value);
        void SetLaunchModeTrimmerButton(Trimmer trimmer, bool isMomentary);
        void SetLaunchCurveStepsActive(int curveIdx, int value);
        void SetLaunchCurveSpeed(int curveIdx, int value);
        void SetLaunchCurveArray(int curveIdx, Point[] values);
        void SetLightbarColor(byte colorIdx, byte red, byte green, byte blue, byte brightness);
        void SetFlashlightState(bool enabled);
        bool GetFlashlightState();
        void SetDigitalToggle(Trimmer trimmer, bool isToggle);
        void SetLaunchModeAvailable(bool isAvailable);
        void SetVSwitchPosition(int vSwitchIndex, byte pos);
        byte GetVSwitchPosition(int vSwitchIndex);
        void SetSoftSwitchPosition(int vSwitchIndex, byte pos);
        byte GetSoftSwitchPosition(int vSwitchIndex);
        void UnreverseAllTrimmers();
        bool isTransmitLocked();
        bool setTransmitLock(bool setLock);
        bool IsHibernateActive();
        bool SetHibernateActive(bool setActive);
        bool IsScreenOn();
        bool SetIsScreenOn(bool isOn);
        void SetScreenState(byte isOn);
        void SendUIHeartbeat();
        /// <summary>
        /// The timeout defaults to 0 for callers that pass none. The NoResponse variants take no
        /// reply from the CP.
        /// </summary>
        void SetField<T>(IFieldData fieldData, T value, uint timeout = 0);
        void SetFieldNoResponse<T>(IFieldData fieldData, T value);
        void SetFieldBytes(IFieldData fieldData, byte[] value, uint timeout = 0);
        void SetFieldBytesNoResponse(IFieldData fieldData, byte[] value, uint timeout = 0);
        void SetFieldWords(IFieldData fieldData, short[] value);
        /// <summary>
        /// maxLength bounds the name sent.
        /// </summary>
        void SetFieldString(IFieldData fieldData, string newName, int maxLength);
        void SetByteNoResponse(uint fieldId, byte value);
        int SetByteWithResponse(uint fieldId, byte value);
        T GetCPField<T>(IFieldData fieldData);
        /// <summary>
        /// The timeout is in milliseconds, like the ReadBytes variants below.
        /// </summary>
        T GetCPFieldWithTimeout<T>(IFieldData fieldData, uint timeoutMs);
        object GetCPField(IFieldData fieldData, Type type, uint timeoutMs);
        T GetMarshaledField<T>(IFieldData fieldData);
        object GetMarshaledField(IFieldData fieldData, Type type);
        /// <summary>
        /// The caller owns and sizes the array, which is filled in place.
        /// </summary>
        int ReadBytes(IFieldData fieldData, byte[] bytes, uint timeoutMs);
        int ReadBytes(uint fieldId, byte[] bytes, uint timeoutMs);
        int ReadWords(IFieldData fieldData, short[] bytes, uint timeoutMs);
        /// <summary>
        /// Same arguments as ReadBytes. These variants retry the read.
        /// </summary>
        int ReadBytesWithRetry(IFieldData fieldData, byte[] bytes, uint timeoutMs);
        int ReadBytesWithRetry(uint fieldId, byte[] bytes, uint timeoutMs);
        int ReadWordsWithRetry(IFieldData fieldData, short[] bytes, uint timeoutMs);
        void SetComplianceMode(byte value);
        void SetComplianceRegion(byte value);
        byte GetComplianceRegion();
        void SetComplianceCommand(byte value);
        byte GetComplianceCommand();
        void SetComplianceAntenna(byte value);
        byte GetComplianceAntenna();
        void SetComplianceProtocol(byte value);
        byte GetComplianceProtocol();
        void ComplianceResetRF(byte value);

        /// <summary>
        /// Where binding stands, and the protocol the receiver was bound with.
        /// </summary>
        EBindState GetBindStatus();
        EBindType GetBindType();
    }
}
