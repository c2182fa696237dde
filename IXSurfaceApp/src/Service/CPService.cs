/*
 * Wraps the native CPApi transmitter library behind ICPService. Initialize opens the library over
 * the serial and USB ports and registers the native callbacks; every other call then goes through
 * CPApi. Most setters and getters take lockObj and make one CPApi call. Only when that call
 * returns NO_RESPONSE do they repeat it and hand the second result to ExWrap, which tolerates a
 * short run of timeouts through the shared _timeoutCount and otherwise throws SG3CPApiException.
 * Private helpers turn Trimmer values, mix indexes and servo numbers into ECPSIDS device ids, and
 * the getters with no drive-mode argument read with the cached _currentDriveMode, so
 * GetAndUpdateDriveMode refreshes what they see. Generic field access (SetField, GetCPField and
 * the Read helpers) moves ICPStruct types as raw bytes and all other types through marshaled reads
 * and writes.
 */
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.Extensions;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace IXSurfaceApp.Service
{
	/// <summary>
	/// Holds mutable state between calls: the RF mode cache, the current drive mode, the monitor
	/// and switch buffers, the timeout count, and the transmit-lock, hibernate and screen flags.
	/// Everything else is forwarded to CPApi.
	/// </summary>
	public class CPService
		: ICPService
	{
		/// <summary>
		/// Serializes CPApi access. A C# lock is reentrant on the same thread, so helpers such as
		/// SetTrimControl and SetDigitalToggle can run under it, or take it again, while an outer
		/// method already holds it.
		/// </summary>
		private readonly object lockObj = new object();

		/// <summary>
		/// Timeout used for marshaled field reads in GetMarshaledField, for string writes, and for
		/// single-byte writes.
		/// </summary>
		public static readonly uint DEFAULT_TIMEOUT = 250;

		/// <summary>
		/// Only UnreverseAllTrimmers reads this; it is passed as the isLinear flag for each of its
		/// six trimmers.
		/// </summary>
		private const bool _SUPPORTS_LINEAR = true;  //: if TV3 is present then this should be false
		/// <summary>
		/// The serial device, the two USB devices and their baud rates are handed together to
		/// initLibSG3_Ex2 on each initialization attempt.
		/// </summary>
		private const string SerialPortName = "/dev/ttyS3";
		private const int SerialBaudRate = 115200;
		private const string USBPortName = "/dev/ttyACM0";
		private const string USBPortName2 = "/dev/ttyACM1";
		private const int USBBaudRate = 115200;

		/// <summary>
		/// Number of consecutive NO_RESPONSE results that ExWrap lets pass. With 2, the third one
		/// in a row that reaches ExWrap throws.
		/// </summary>
		private const int _MAX_TIMEOUT_ALLOWED = 2;


#region Ctor Dtor

		public CPService()
		{

		}

#endregion


#region Initialization

		/// <summary>
		/// The three delegates are kept in fields after their function pointers go to native code.
		/// Marshal.GetFunctionPointerForDelegate does not keep a delegate alive, so these
		/// references keep the callbacks from being collected while the library may still call
		/// them.
		/// </summary>
		private CPCallback _eventCallback;
		private CPCallback _telemetryCallback;
		private FwdPgmCallback _fwdpgmCallback;
		/// <summary>
		/// Consecutive NO_RESPONSE count, shared by every method that goes through ExWrap. A
		/// NO_ERROR passed to ExWrap resets it to 0.
		/// </summary>
		private int _timeoutCount = 0;

		/// <summary>
		/// Runs under lockObj, and a null callback is sent as IntPtr.Zero. The init call is tried
		/// up to six times (retries 0 to 5) and stops at the first NO_ERROR. The
		/// forward-programming callback is registered and factory mode is read only after a
		/// success. If all six attempts fail, IsInitialized stays false and the method returns
		/// without throwing.
		/// </summary>
		void ICPService.Initialize(CPCallback eventCallback, CPCallback telemetryCallback, FwdPgmCallback fwdpgmCallback)
		{
			lock (lockObj)
			{
				_eventCallback = eventCallback;
				_telemetryCallback = telemetryCallback;
				_fwdpgmCallback = fwdpgmCallback;

				IntPtr event_cb = eventCallback == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(eventCallback);
				IntPtr telemetry_cb = telemetryCallback == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(telemetryCallback);
				int retries = 0;
				do
				{
					CPServiceError result = CPApi.initLibSG3_Ex2(SerialPortName, SerialBaudRate,
										  USBPortName,
										  USBPortName2,
										  USBBaudRate,
										  event_cb,
										  telemetry_cb);

					// IsInitialized is overwritten on every attempt, so after the loop it reflects
					// the last attempt.
					IsInitialized = result == CPServiceError.NO_ERROR;
					if (IsInitialized) break;

				} while (++retries < 6);


				if (IsInitialized)
				{
					CPServiceError err;

					// A failure here is only logged; initialization still counts as successful and
					// factory mode is still read.
					err = CPApi.setForwardProgrammingCallback(fwdpgmCallback == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(fwdpgmCallback));
					if (err != CPServiceError.NO_ERROR)
						SollazaLogger.WriteLine($"Initialize FwdPgm faild: {err}");

					// Factory mode is true only when the library returns exactly 1.
					IsFactoryMode = CPApi.isFactoryTestRequired() == 1;
				}
			}
		}

		/// <summary>
		/// Set only by Initialize and cleared by Terminate. While it is false, SetField and
		/// SetFieldNoResponse return without writing, and GetCPField and GetMarshaledField return a
		/// default instance.
		/// </summary>
		public bool IsInitialized { get; private set; }

		public bool IsEmulated
		{
			get { return false; }
		}

		public bool IsFactoryMode { get; private set; }

		/// <summary>
		/// Does nothing if the library was never initialized. Otherwise it shuts the library down
		/// and clears IsInitialized, after which the generic field reads return defaults.
		/// </summary>
		void ICPService.Terminate()
		{
			if (!IsInitialized) return;

			CPApi.termLibSG3();
			IsInitialized = false;
		}
#endregion


#region Advanced Setup methods

		/// <summary>
		/// Passes 0 as the second argument (Convert.ToByte(false)). GetVersionData makes the same
		/// call with 1.
		/// </summary>
		public byte GetProtocolVersion()
		{
			byte protocolVersion = 0;
			
			lock (lockObj)
			{
				// This is the retry pattern used throughout the class. The first result is checked
				// only for NO_RESPONSE; on NO_RESPONSE the call is repeated and the second result
				// goes to ExWrap, which may throw. Any other first result, success or error, skips
				// both the retry and ExWrap.
				if (CPApi.getSG3ProtocolVersion(out protocolVersion, Convert.ToByte(false)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getSG3ProtocolVersion(out protocolVersion, Convert.ToByte(false)), _MAX_TIMEOUT_ALLOWED);
			}
			return protocolVersion;
		}

		public byte GetFieldIdProtocolVersion()
		{
			byte fieldIDProtocolVersion = 0;

			lock (lockObj)
			{
				if (CPApi.getFieldIDProtocolVersion(out fieldIDProtocolVersion, Convert.ToByte(false)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getFieldIDProtocolVersion(out fieldIDProtocolVersion, Convert.ToByte(false)), _MAX_TIMEOUT_ALLOWED);
			}

			return fieldIDProtocolVersion;
		}

		/// <summary>
		/// Reads into a fixed 32-byte buffer and decodes all 32 bytes as ASCII. Unused trailing
		/// zero bytes therefore stay in the returned string as '\0' characters.
		/// </summary>
		public string GetSerialNumber()
		{
			byte[] serialnumber = new byte[32];

			lock (lockObj)
			{
				if (CPApi.getSerialNumber(serialnumber, serialnumber.Length) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getSerialNumber(serialnumber, serialnumber.Length), _MAX_TIMEOUT_ALLOWED);
			}

			return Encoding.ASCII.GetString(serialnumber);
		}

		/// <summary>
		/// Waits inside the library while holding lockObj, so other calls on this service block for
		/// that long.
		/// </summary>
		public void WaitMilliseconds(uint inTimeout)
		{
			lock (lockObj)
			{
				CPApi.libsg3_waitMilliseconds(inTimeout);
			}
		}

		/// <summary>
		/// Reads every version item inside one locked section. GetRfPID also runs under this lock,
		/// which works because the lock is reentrant. Region starts at 1 before the read.
		/// </summary>
		public VersionData GetVersionData()
		{
			byte sg3_build;
			byte sg3_major;
			byte sg3_minor;
			byte sg3_protocol;
			byte field_protocol;
			byte productcode;
			byte firmware_build;
			byte firmware_major;
			byte firmware_minor;
			byte region = 1;
			string rfpid = "--";

			var data = new VersionData();

			lock (lockObj)
			{
				if (CPApi.getSG3SurfaceLibraryVersion(out sg3_major, out sg3_minor, out sg3_build) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getSG3SurfaceLibraryVersion(out sg3_major, out sg3_minor, out sg3_build), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.getSG3ProtocolVersion(out sg3_protocol, Convert.ToByte(true)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getSG3ProtocolVersion(out sg3_protocol, Convert.ToByte(true)), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.getFieldIDProtocolVersion(out field_protocol, Convert.ToByte(true)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getFieldIDProtocolVersion(out field_protocol, Convert.ToByte(true)), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.getProductCode(out productcode) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getProductCode(out productcode), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.getFirmwareMajorVersion(out firmware_major) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getFirmwareMajorVersion(out firmware_major), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.getFirmwareMinorVersion(out firmware_minor) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getFirmwareMinorVersion(out firmware_minor), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.getFirmwareBuildVersion(out firmware_build) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getFirmwareBuildVersion(out firmware_build), _MAX_TIMEOUT_ALLOWED);

				rfpid = GetRfPID();

				if (CPApi.getSystemRegion(out region) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getSystemRegion(out region), _MAX_TIMEOUT_ALLOWED);
			}

			data.SG3Build = sg3_build;
			data.SG3Major = sg3_major;
			data.SG3Minor = sg3_minor;
			data.SG3ProtocolVersion = sg3_protocol;
			data.FieldIDProtocolVersion = field_protocol;
			data.ProductCode = productcode;
			data.FirmwareBuild = firmware_build;
			data.FirmwareMajor = firmware_major;
			data.FirmwareMinor = firmware_minor;
			data.RFPID = rfpid;
			// Region 0 maps to "US"; any other value, including the initial 1, maps to "EU".
			data.Region = region == 0 ? "US" : "EU";

			return data;
		}

		/// <summary>
		/// Returns the raw region byte; unlike GetVersionData it does not map the value to a name.
		/// </summary>
		public int GetSystemRegion()
		{
			byte region = 0;

			if (CPApi.getSystemRegion(out region) == CPServiceError.NO_RESPONSE)
				ExWrap(CPApi.getSystemRegion(out region), _MAX_TIMEOUT_ALLOWED);

			return region;
		}

		public void SetSystemRegion(int value)
		{
			// Only 1 is sent as 1; any other input, for example 2 or -1, is sent as 0.
			var region = value == 1 ? Convert.ToByte(1) : Convert.ToByte(0);

			if (CPApi.setSystemRegion(region) == CPServiceError.NO_RESPONSE)
				ExWrap(CPApi.setSystemRegion(region), _MAX_TIMEOUT_ALLOWED);
		}


		public void WakeUp()
		{
		}

		public void Sleep()
		{
		}


		/// <summary>
		/// The frame rate is sent before binding starts, and each of the two calls has its own
		/// retry.
		/// </summary>
		public void StartBinding(EFrameRate frameRate)
		{
			var model = IoC.Resolve<SystemSettings>().CurrentModel;

			lock (lockObj)
			{
				if (CPApi.setFrameRate(frameRate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setFrameRate(frameRate), _MAX_TIMEOUT_ALLOWED);
				if (CPApi.startBind() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.startBind(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetBindingType(EBindType bindingType)
		{
			lock (lockObj)
			{
				if (CPApi.setBindType(bindingType) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setBindType(bindingType), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetFrameRate(EFrameRate frameRate)
		{
			lock (lockObj)
			{
				if (CPApi.setFrameRate(frameRate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setFrameRate(frameRate), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetDModeAnalog(byte index, short value)
		{
			lock (lockObj)
			{
				if (CPApi.setDModeAnalog(index, value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setDModeAnalog(index, value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// 0xff means the RF status has not been read yet. After a read this holds the status byte,
		/// where 1 means enabled.
		/// </summary>
		protected byte _rfModeCache = 0xff;
		/// <summary>
		/// Field at group 209, sub-group 12 that IsRFEnabled reads for the RF status.
		/// </summary>
		protected IFieldData _rfModeFieldData = new FieldDataX()
		{
			GroupId = 209,
			SubGroupId = 12,
		};

		/// <summary>
		/// Reads the RF status field through whatever ICPService the IoC container resolves. If
		/// resolving or reading throws, the status is taken as 0; if the container returns null,
		/// the status stays 0xFF, which sets the cache back to its not-read value. The cache is
		/// updated and logged only when the value changes. The result is true only for a status of
		/// exactly 1, so 0, 2 and 0xFF all give false.
		/// </summary>
		public bool IsRFEnabled()
		{
			bool retValue = false;
			byte rfStatus = 0xFF;
			try
			{
				var cp = IoC.Resolve<ICPService>();
				if (cp != null) rfStatus = cp.GetCPField<byte>(_rfModeFieldData);
			}
			catch (Exception)
			{
				rfStatus = 0;
			}
			if (_rfModeCache != rfStatus)
			{
				_rfModeCache = rfStatus;
				string str = _rfModeCache == 1 ? "ON" : "OFF";
				SollazaLogger.WriteLine("RF Mode Cache = " + str);
			}
			if (_rfModeCache == 1)
			{
				retValue = true;
			}
			else
			{
				retValue = false;
			}
			return retValue;
		}

		/// <summary>
		/// Uses the cache unless it still holds 0xff; in that case it performs a full IsRFEnabled
		/// read.
		/// </summary>
		public bool IsRFEnabledCached()
		{
			if (_rfModeCache == 0xff) return IsRFEnabled();
			return _rfModeCache == 1;
		}

		public int EnableRFCommunications(bool enabled)
		{
			// Sends 1 to enable and 0 to disable. On NO_RESPONSE the call is repeated, and that
			// second result both goes to ExWrap and becomes the returned value.
			var result = CPApi.enableRFCommunications(Convert.ToByte(enabled));
			if (result == CPServiceError.NO_RESPONSE) { result = CPApi.enableRFCommunications(Convert.ToByte(enabled)); ExWrap(result, _MAX_TIMEOUT_ALLOWED); }
			// The cache is updated only when the call, or its retry, returns NO_ERROR. The returned
			// int is also that result.
			if (result == CPServiceError.NO_ERROR)
			{
				byte rfStatus = (byte)(enabled ? 1 : 0);
				if (_rfModeCache != rfStatus)
				{
					_rfModeCache = rfStatus;
					string str = _rfModeCache == 1 ? "ON" : "OFF";
					SollazaLogger.WriteLine("RF Mode Cache = " + str);
				}
			}
			return (int)result;
		}

		public void InitializeModelDump()
		{
			lock (lockObj)
			{
				if (CPApi.initializeModelDump() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.initializeModelDump(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// First marks the center report alarm as pending, retrying once on NO_RESPONSE and
		/// ignoring the second result, then pushes the model dump. Any push result other than
		/// NO_ERROR throws SG3CPApiException directly, without ExWrap's timeout allowance.
		/// </summary>
		public void PushModelDump()
		{
			lock (lockObj)
			{
				var result = CPApi.setCenterReportAlarm(ECPSIDS.kCPSID_CenterReportPending, Convert.ToByte(ECenterReportAlarmFlag.ECenterReportAlarmOn));
				if (result == CPServiceError.NO_RESPONSE)
					CPApi.setCenterReportAlarm(ECPSIDS.kCPSID_CenterReportPending, Convert.ToByte(ECenterReportAlarmFlag.ECenterReportAlarmOn));

				result = CPApi.pushModelDump();
				if (result != CPServiceError.NO_ERROR)
					throw new SG3CPApiException(result);
			}
		}

		public void SetModelType(ModelType type)
		{
			lock (lockObj)
			{
				if (CPApi.setModelType((byte)type) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setModelType((byte)type), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// A type byte of 1 gives Boat; any other value gives Car.
		/// </summary>
		public ModelType GetModelType()
		{
			byte type;
			lock (lockObj)
			{
				if (CPApi.getModelType(out type) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getModelType(out type), _MAX_TIMEOUT_ALLOWED);
			}
			return type == 1 ? ModelType.Boat : ModelType.Car;
		}

		/// <summary>
		/// Field ids read by GetRfModType (group 170, sub-group 9) and GetRfCodeVersion (group 208,
		/// sub-group 10, below).
		/// </summary>
		private IFieldData _fieldIdForModType = new FieldDataX
		{
			GroupId = 170,
			SubGroupId = 9,
		};
		private IFieldData _fieldIdForVers = new FieldDataX
		{
			GroupId = 208,
			SubGroupId = 10,
		};

		/// <summary>
		/// Reads one byte through GetCPField and casts it to RfModType without a range check.
		/// </summary>
		public RfModType GetRfModType()
		{
			var retValue = this.GetCPField<byte>(_fieldIdForModType);
			return(RfModType)retValue;
		}
		public int GetRfCodeVersion()
		{
			return this.GetCPField<byte>(_fieldIdForVers);
		}
		/// <summary>
		/// Splits the version byte into its high and low nibbles, each 0 to 15, and uses each one
		/// as an index into the 16-character table p, so every byte gives two characters. For
		/// example, version 0x3A gives a = 3 and b = 10, and the result is p[3] followed by p[10].
		/// When the service is not initialized, GetCPField returns 0, so both characters are p[0].
		/// </summary>
		public string GetRfPID()
		{
			string p = "SHTEAMROCKUVWXYZ";
			int version = GetRfCodeVersion();
			byte a = (byte)((version & 0xf0) >> 4);
			byte b = (byte)(version & 0x0f);
			string retValue = $"{p[a]}{p[b]}";
			return retValue;
		}

		/// <summary>
		/// Returns true only when the library's result equals 1; there is no retry.
		/// </summary>
		public bool SetHeartbeatEnabled(bool enable)
		{
			bool retValue = false;

			lock (lockObj)
			{
				retValue = CPApi.setHeartbeatEnabled((byte)(enable ? 1 : 0)) == 1;
			}
			return retValue;
		}

		/// <summary>
		/// After setting the id, the cached drive mode is reset to Normal. Drive-mode getters then
		/// read for Normal until GetAndUpdateDriveMode refreshes the cache.
		/// </summary>
		public void SetModelMatchId(byte value)
		{
			lock (lockObj)
			{
				if (CPApi.setModelMatchID(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setModelMatchID(value), _MAX_TIMEOUT_ALLOWED);
			}

			_currentDriveMode = EDriveMode.Normal;
		}

		public byte GetModelMatchId()
		{
			byte value;
			lock (lockObj)
			{
				if (CPApi.getModelMatchID(out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getModelMatchID(out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		/// <summary>
		/// Prepares the control before assigning it: a trimmer leaves common trim mode and a button
		/// becomes a toggle. The switch id is then set, and a trimmer is configured with numPos
		/// positions and none of the momentary, reversed, cyclic or linear flags. Any other Trimmer
		/// value skips the preparation but still has its device id, which may be 0, sent.
		/// </summary>
		public void SetDriveModeSwitch(Trimmer trimmer, int numPos)
		{
			// If it was a trimmer, it needs to be removed from whatever else it was doing and set to not be reversed
			if (trimmer.IsTrimmer())
			{
				SetTrimMode(trimmer, false);
			}
			// If it was a button, it needs to be set to digital
			else if (trimmer.IsButton())
			{
				lock (lockObj)
				{
					SetDigitalToggle(trimmer, true);
				}
			}

			lock (lockObj)
			{
				var devID = GetDevIDFromTrimmer(trimmer);
				if (CPApi.setDriveModeSwitch(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setDriveModeSwitch(devID), _MAX_TIMEOUT_ALLOWED);

				if (trimmer.IsTrimmer())
				{
					SetTrimControl(devID, numPos, false, false, false, false);
				}
			}
		}

		public void SetDriveModeTable(EDriveMode[] pValue)
		{
			lock (lockObj)
			{
				if (CPApi.setDriveModeTable(pValue) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setDriveModeTable(pValue), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Drive mode cached for the getters that take no drive-mode argument. It starts at the
		/// enum's default value, is written by GetAndUpdateDriveMode and is reset to Normal by
		/// SetModelMatchId.
		/// </summary>
		private EDriveMode _currentDriveMode;

		public EDriveMode GetAndUpdateDriveMode()
		{
			lock (lockObj)
			{
				// The API writes straight into _currentDriveMode, so the read refreshes the cache
				// as a side effect.
				if (CPApi.getCurrentDriveMode(out _currentDriveMode) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getCurrentDriveMode(out _currentDriveMode), _MAX_TIMEOUT_ALLOWED);
			}
			return _currentDriveMode;
		}

		/// <summary>
		/// Reads the glue data and reorders the first four channels in place. The order of the
		/// three assignments matters, because index 1 is copied into index 2 before index 1 is
		/// overwritten. For example, raw [a, b, c, d] becomes [c, d, b, d]. The array returned is
		/// the struct's own Channels array.
		/// </summary>
		public short[] GetRadioRawCalibrationInputs()
		{
			GlueData glueData = new GlueData();
			glueData.Init();

			lock (lockObj)
			{
				if (CPApi.getGlueData(out glueData) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getGlueData(out glueData), _MAX_TIMEOUT_ALLOWED);
			}

			glueData.Channels[0] = glueData.Channels[2];
			glueData.Channels[2] = glueData.Channels[1];
			glueData.Channels[1] = glueData.Channels[3];

			return glueData.Channels;
		}

		/// <summary>
		/// Fixed order of the three inputs used for raw calibration.
		/// </summary>
		public EGlueIndex[] GetRawCalibrationOrder()
		{
			return new[] { EGlueIndex.RightWheel, EGlueIndex.Knob, EGlueIndex.LeftTrigger };
		}

		/// <summary>
		/// Array index 0 calibrates RightTrigger, index 1 LeftTrigger and index 2 RightWheel, so
		/// each array needs at least three elements. Values reach setCalibration in max, min,
		/// center order.
		/// </summary>
		public void SetRadioCalibrationValues(short[] mins, short[] maxes, short[] centers)
		{
			lock (lockObj)
			{
				if (CPApi.setCalibration(EGlueIndex.RightTrigger, maxes[0], mins[0], centers[0]) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setCalibration(EGlueIndex.RightTrigger, maxes[0], mins[0], centers[0]), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.setCalibration(EGlueIndex.LeftTrigger, maxes[1], mins[1], centers[1]) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setCalibration(EGlueIndex.LeftTrigger, maxes[1], mins[1], centers[1]), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.setCalibration(EGlueIndex.RightWheel, maxes[2], mins[2], centers[2]) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setCalibration(EGlueIndex.RightWheel, maxes[2], mins[2], centers[2]), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetChannelCalibrationValues(EGlueIndex index, short min, short max, short center)
		{
			lock (lockObj)
			{
				// setCalibration takes max before min, which is the reverse of this method's
				// parameter order.
				if (CPApi.setCalibration(index, max, min, center) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setCalibration(index, max, min, center), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Uses the same mapping as SetRadioCalibrationValues, but an entry whose okToSave flag is
		/// false is skipped entirely. The &amp;&amp; short-circuits before the first call, so
		/// neither attempt is made for that entry.
		/// </summary>
		public void SetRadioCalibrationValuesEx(short[] mins, short[] maxes, short[] centers, bool[] okToSave)
		{
			lock (lockObj)
			{
				if (okToSave[0] && CPApi.setCalibration(EGlueIndex.RightTrigger, maxes[0], mins[0], centers[0]) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setCalibration(EGlueIndex.RightTrigger, maxes[0], mins[0], centers[0]), _MAX_TIMEOUT_ALLOWED);

				if (okToSave[1] && CPApi.setCalibration(EGlueIndex.LeftTrigger, maxes[1], mins[1], centers[1]) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setCalibration(EGlueIndex.LeftTrigger, maxes[1], mins[1], centers[1]), _MAX_TIMEOUT_ALLOWED);

				if (okToSave[2] && CPApi.setCalibration(EGlueIndex.RightWheel, maxes[2], mins[2], centers[2]) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setCalibration(EGlueIndex.RightWheel, maxes[2], mins[2], centers[2]), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Filled in place by UpdateChannelData. GetAllChannelData returns this same array, so a
		/// caller holding the reference sees every later update.
		/// </summary>
		private ushort[] _monitorBuffer = new ushort[16];

		public void UpdateChannelData()
		{
			lock (lockObj)
			{
				if (CPApi.getAllChannelMonitorData(_monitorBuffer) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getAllChannelMonitorData(_monitorBuffer), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Returns the buffer without reading the device; UpdateChannelData has to run first for
		/// current values.
		/// </summary>
		public ushort[] GetAllChannelData()
		{
			return _monitorBuffer;
		}

		/// <summary>
		/// Three six-byte buffers filled together by UpdateSwitchTrimData and handed out by
		/// reference by the three getters below.
		/// </summary>
		private byte[] _switchBuffer = new byte[6];
		private byte[] _trimBuffer = new byte[6];
		private byte[] _seqBuffer = new byte[6];

		public void UpdateSwitchTrimData()
		{
			lock (lockObj)
			{
				if (CPApi.getAllSwitchTrimData(_switchBuffer, _trimBuffer, _seqBuffer) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getAllSwitchTrimData(_switchBuffer, _trimBuffer, _seqBuffer), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public byte[] GetAllSwitchData()
		{
			return _switchBuffer;
		}

		public byte[] GetAllTrimData()
		{
			return _trimBuffer;
		}

		public byte[] GetAllSequencerData()
		{
			return _seqBuffer;
		}

		public void SetServoHighLimit(byte servo, short limit)
		{
			lock (lockObj)
			{
				if (CPApi.setServoTravelLimitHigh(servo, limit) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoTravelLimitHigh(servo, limit), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetServoLowLimit(byte servo, short limit)
		{
			lock (lockObj)
			{
				if (CPApi.setServoTravelLimitLow(servo, limit) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoTravelLimitLow(servo, limit), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetServoSubtrim(byte servo, short subtrim)
		{
			lock (lockObj)
			{
				if (CPApi.setServoSubTrim(servo, subtrim) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoSubTrim(servo, subtrim), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetServoReverse(byte servo, bool reversed)
		{
			lock (lockObj)
			{
				if (CPApi.setServoReverse(servo, Convert.ToByte(reversed)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoReverse(servo, Convert.ToByte(reversed)), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// The value for the given id is read through getOutputValue.
		/// </summary>
		public short GetInputValue(ECPSIDS inputID)
		{
			short value;
			lock (lockObj)
			{
				if (CPApi.getOutputValue(inputID, out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getOutputValue(inputID, out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetCurveType(EDriveMode driveMode, int servoNumber, ECurveType curveType)
		{
			// Servo 0 selects the throttle curve; any other servo number selects the steering
			// curve.
			var ss = servoNumber == 0 ? ECPSIDS.kCPSID_ThrottleCurveSelect : ECPSIDS.kCPSID_SteeringCurveSelect;

			lock (lockObj)
			{
				if (CPApi.setChannelCurveType(ss, driveMode, curveType) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setChannelCurveType(ss, driveMode, curveType), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetExpoCurveRates(EDriveMode driveMode, int servoNumber, int rightThrottle, int leftBrake)
		{
			// Servo 0 maps to throttle expo and any other number to steering expo; both rates are
			// cast to short.
			var devID = servoNumber == 0 ? ECPSIDS.kCPSID_ThrottleExpo : ECPSIDS.kCPSID_SteeringExpo;
			lock (lockObj)
			{
				if (CPApi.setExpoRates(devID, driveMode, (short)rightThrottle, (short)leftBrake) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setExpoRates(devID, driveMode, (short)rightThrottle, (short)leftBrake), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void GetExpoCurveRates(int servoNumber, out int right, out int left)
		{
			var devID = servoNumber == 0 ? ECPSIDS.kCPSID_ThrottleExpo : ECPSIDS.kCPSID_SteeringExpo;
			short sRight, sLeft;
			lock (lockObj)
			{
				// The setter takes an explicit drive mode, but this read uses the cached
				// _currentDriveMode.
				if (CPApi.getExpoRates(devID, _currentDriveMode, out sRight, out sLeft) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getExpoRates(devID, _currentDriveMode, out sRight, out sLeft), _MAX_TIMEOUT_ALLOWED);
			}
			right = sRight;
			left = sLeft;
		}


		public void SetExpoCurveOtfButton(int servoNumber, Trimmer trimmer)
		{
			var devID = servoNumber == 0 ? ECPSIDS.kCPSID_ThrottleExpo : ECPSIDS.kCPSID_SteeringExpo;
			var otfDevID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setExpoOTFId(devID, otfDevID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setExpoOTFId(devID, otfDevID), _MAX_TIMEOUT_ALLOWED);
				// SetTrimmerReverse configures the control only if it is a trimmer: three
				// positions, reversed for the Down variants.
				SetTrimmerReverse(trimmer, otfDevID, true);
			}
		}



		/// <summary>
		/// Sorts the points by X and copies X and Y into fixed seven-element arrays. Fewer than
		/// seven points leave zeros at the end, and more than seven make List.CopyTo throw
		/// ArgumentException. The point count becomes the ECurvePoints value, with extra flags
		/// added below. For example, three points on a convex curve send CurvePoints3 combined with
		/// SystemInternalHiddenPointCount3.
		/// </summary>
		public void SetCustomChannelCurve(EDriveMode driveMode, int servoNumber, CurveShape shape, System.Collections.Generic.IEnumerable<Point> points)
		{
			var channel = servoNumber == 0 ? ECPSIDS.kCPSID_ThrottleCurveSelect : ECPSIDS.kCPSID_SteeringCurveSelect;

			points = points.OrderBy(p => p.X);
			short[] px = new short[7];
			points.Select(p => (short)p.X).ToList().CopyTo(px);
			short[] py = new short[7];
			points.Select(p => (short)p.Y).ToList().CopyTo(py);

			var cPoints = (ECurvePoints)(short)points.Count();

			// For some reason we're required to have an extra hidden point for 3 points curves
			if (cPoints == ECurvePoints.CurvePoints3)
				cPoints |= ECurvePoints.SystemInternalHiddenPointCount3;

			// For concave curves, we need to bit wise OR with the convex point
			if (shape == CurveShape.Concave)
				cPoints |= ECurvePoints._ECurve6OrMoreMask;

			lock (lockObj)
			{
				if (CPApi.setChannelCurve(channel, driveMode, cPoints, px, py) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setChannelCurve(channel, driveMode, cPoints, px, py), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public int GetServoSpeed(int servoNumber)
		{
			short value;
			lock (lockObj)
			{
				// servoNumber is narrowed to a byte, and the value is read for the cached drive
				// mode.
				if (CPApi.getServoSpeedValue((byte)servoNumber, _currentDriveMode, out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getServoSpeedValue((byte)servoNumber, _currentDriveMode, out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetServoSpeed(EDriveMode driveMode, int servoNumber, int speed)
		{
			lock (lockObj)
			{
				if (CPApi.setServoSpeedValue((byte)servoNumber, driveMode, (short)speed) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoSpeedValue((byte)servoNumber, driveMode, (short)speed), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetServoSpeedOtfButton(int servoNumber, Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setServoSpeedOTFId((byte)servoNumber, devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoSpeedOTFId((byte)servoNumber, devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		public void SetTrimmerOtfButton(int servoNumber, Trimmer trimmer, bool extRange)
		{
			// With extRange, GetExtendedDevID moves the trimmer's id into its extended range
			// before it is sent.
			var devID = GetDevIDFromTrimmer(trimmer);
			if (extRange)
				devID = GetExtendedDevID(devID);

			lock (lockObj)
			{
				if (CPApi.setServoTrimId((byte)servoNumber, devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoTrimId((byte)servoNumber, devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		public void SetTrimMode(Trimmer trimmer, bool useCommonTrim)
		{
			// Trimmer.None returns without any call.
			if (trimmer == Trimmer.None) return;
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setTrimCommonMode(devID, Convert.ToByte(useCommonTrim)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTrimCommonMode(devID, Convert.ToByte(useCommonTrim)), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetTrimSteps(EDriveMode driveMode, Trimmer trimmer, int trimSteps)
		{
			if (trimmer == Trimmer.None) return;
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setTrimSteps(devID, driveMode, (byte)trimSteps) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTrimSteps(devID, driveMode, (byte)trimSteps), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Trimmer.None returns 0 without a call; any other trimmer is read for the cached drive
		/// mode.
		/// </summary>
		public short GetTrimPercent(Trimmer trimmer)
		{
			short value = 0;
			if (trimmer != Trimmer.None)
			{
				var devID = GetDevIDFromTrimmer(trimmer);
				lock (lockObj)
				{
					if (CPApi.getTrimCurrentValue(devID, _currentDriveMode, out value) == CPServiceError.NO_RESPONSE)
						ExWrap(CPApi.getTrimCurrentValue(devID, _currentDriveMode, out value), _MAX_TIMEOUT_ALLOWED);
				}
			}
			return value;
		}

		public void SetTrimPercent(EDriveMode driveMode, Trimmer trimmer, short trimValue)
		{
			// Trimmer.None is not special-cased here and maps to device id 0.
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setTrimCurrentValue(devID, driveMode, trimValue) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTrimCurrentValue(devID, driveMode, trimValue), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetMixDriveModeActivation(int mixIndex, System.Collections.Generic.ICollection<byte> driveModes)
		{
			// The mix index becomes a device id and the drive-mode set becomes flags, which are
			// sent as a ushort.
			var id = GetDevIDFromMixIndex(mixIndex);
			var dm_flags = GetMixActivationDriveModeFlags(driveModes);

			if (CPApi.setPMixDriveModeActivation(id, (ushort)dm_flags) == CPServiceError.NO_RESPONSE)
				ExWrap(CPApi.setPMixDriveModeActivation(id, (ushort)dm_flags), _MAX_TIMEOUT_ALLOWED);
		}

		/// <summary>
		/// Sets one flag for each drive mode number 0 to 4 that is present in the collection. Other
		/// numbers are ignored, and an empty collection gives no flags. For example, {0, 2, 7}
		/// gives DriveModeIs0 | DriveModeIs2.
		/// </summary>
		private EDriveModeFlags GetMixActivationDriveModeFlags(System.Collections.Generic.ICollection<byte> driveModes)
		{
			var dm_flags = new EDriveModeFlags();

			if (driveModes.Contains(0)) dm_flags |= EDriveModeFlags.DriveModeIs0;
			if (driveModes.Contains(1)) dm_flags |= EDriveModeFlags.DriveModeIs1;
			if (driveModes.Contains(2)) dm_flags |= EDriveModeFlags.DriveModeIs2;
			if (driveModes.Contains(3)) dm_flags |= EDriveModeFlags.DriveModeIs3;
			if (driveModes.Contains(4)) dm_flags |= EDriveModeFlags.DriveModeIs4;
			return dm_flags;
		}

		/// <summary>
		/// The mix is always activated by the button's device id with the Always flag. The control
		/// itself is configured afterwards, as a toggle when it is not momentary.
		/// </summary>
		public void SetMixButtonActivation(int mixIndex, Trimmer trimmer, bool isButtonMomentary)
		{
			var id = GetDevIDFromMixIndex(mixIndex);
			var flags = EPositionFlags.Always;
			var buttonDevId = GetDevIDFromTrimmer(trimmer);

			lock (lockObj)
			{
				if (CPApi.setPMixButtonActivation(id, buttonDevId, (ushort)flags) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setPMixButtonActivation(id, buttonDevId, (ushort)flags), _MAX_TIMEOUT_ALLOWED);
			}

			ConfigureMixActivationButton(trimmer, !isButtonMomentary, buttonDevId);
		}

		/// <summary>
		/// Uses DialPosition0 with the Always flag as the activation source.
		/// </summary>
		public void SetMixAlwaysOn(int mixIndex)
		{
			var id = GetDevIDFromMixIndex(mixIndex);
			var flags = EPositionFlags.Always;

			lock (lockObj)
			{
				if (CPApi.setPMixButtonActivation(id, ECPSIDS.kCPSID_DialPosition0, (ushort)flags) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setPMixButtonActivation(id, ECPSIDS.kCPSID_DialPosition0, (ushort)flags), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Disables the mix by sending source 0, trim excluded, target 0 and both rates 0.
		/// </summary>
		public void SetMixDisabled(int mixIndex)
		{
			var id = GetDevIDFromMixIndex(mixIndex);

			lock (lockObj)
			{
				if (CPApi.setPMix(id, 0, Convert.ToByte(false), 0, 0, 0) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setPMix(id, 0, Convert.ToByte(false), 0, 0, 0), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Sends the mix parameters first, then configures the source control.
		/// ConfigureAuxAndMixTrimmerBehavior also forces momentary when the behavior is Linear, so
		/// a trimmer source ends up momentary for every behavior. For a button, only Toggle makes
		/// it a toggle.
		/// </summary>
		public void SetMixSourceInput(int mixIndex, Trimmer trimmer, TrimmerBehavior behavior, int targetServo, bool trimInclude, int mixRight, int mixLeft)
		{
			var id = GetDevIDFromMixIndex(mixIndex);
			var sourceDevId = GetDevIDFromTrimmer(trimmer);

			SendMixParameters(mixIndex, targetServo, trimInclude, mixRight, mixLeft, sourceDevId);

			if (trimmer.IsTrimmer())
				ConfigureAuxAndMixTrimmerBehavior(trimmer, behavior, isMomentary: behavior != TrimmerBehavior.Linear, isLinear: behavior == TrimmerBehavior.Linear);
			else if (trimmer.IsButton())
				ConfigureAuxAndMixButtonBehavior(trimmer, behavior: behavior);
		}


		/// <summary>
		/// The source is a servo channel converted by GetDevIDFromSourceChannel, and no control
		/// configuration follows.
		/// </summary>
		public void SetMixSourceGroup(int mixIndex, int sourceServo, int targetServo, bool trimInclude, int mixRight, int mixLeft)
		{
			var sourceDevId = GetDevIDFromSourceChannel(sourceServo);
			var id = GetDevIDFromMixIndex(mixIndex);

			SendMixParameters(mixIndex, targetServo, trimInclude, mixRight, mixLeft, sourceDevId);
		}

		/// <summary>
		/// Buttons become toggle or momentary switches. A trimmer gets two positions, its reversal
		/// from IsReversed, and momentary set to the inverse of isButtonToggle. Other values get
		/// nothing.
		/// </summary>
		private void ConfigureMixActivationButton(Trimmer trimmer, bool isButtonToggle, ECPSIDS devID)
		{
			if (trimmer.IsButton())
			{
				lock (lockObj)
				{
					SetDigitalToggle(trimmer, isButtonToggle);
				}
			}
			else
			{
				var isReversed = trimmer.IsReversed();
				bool momentary = !isButtonToggle;

				if (trimmer.IsTrimmer() || trimmer.IsButton())
				{
					SetTrimControl(devID, 2, momentary, isReversed, false, false);
				}
			}
		}

		/// <summary>
		/// Converts the mix index and the target servo to device ids. The rates are cast to short
		/// and trimInclude is sent as 0 or 1.
		/// </summary>
		private void SendMixParameters(int mixIndex, int targetServo, bool trimInclude, int mixRight, int mixLeft, ECPSIDS source)
		{
			var id = GetDevIDFromMixIndex(mixIndex);
			var target = GetDevIDFromTargetChannel(targetServo);

			lock (lockObj)
			{
				if (CPApi.setPMix(id, source, Convert.ToByte(trimInclude), target, (short)mixRight, (short)mixLeft) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setPMix(id, source, Convert.ToByte(trimInclude), target, (short)mixRight, (short)mixLeft), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetThrottleRate(EDriveMode driveMode, int rate)
		{
			lock (lockObj)
			{
				if (CPApi.setThrottleRate(driveMode, (short)rate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setThrottleRate(driveMode, (short)rate), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Reads the rate for the cached drive mode.
		/// </summary>
		public int GetThrottleRate()
		{
			short value;
			lock (lockObj)
			{
				if (CPApi.getThrottleRate(_currentDriveMode, out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getThrottleRate(_currentDriveMode, out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetBrakeRate(EDriveMode driveMode, int rate)
		{
			lock (lockObj)
			{
				if (CPApi.setBrakeRate(driveMode, (short)rate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setBrakeRate(driveMode, (short)rate), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public int GetBrakeRate()
		{
			short value;
			lock (lockObj)
			{
				if (CPApi.getBrakeRate(_currentDriveMode, out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getBrakeRate(_currentDriveMode, out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetThrottleRateOtfButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);

			lock (lockObj)
			{
				if (CPApi.setThrottleRateOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setThrottleRateOTFId(devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		public void SetBrakeRateOtfButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);

			lock (lockObj)
			{
				if (CPApi.setBrakeRateOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setBrakeRateOTFId(devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		/// <summary>
		/// After the id is assigned, anything that is not a button gets a two-position,
		/// non-momentary, linear trim control with its own reversal; this includes Trimmer.None,
		/// whose id is 0. A button becomes a toggle.
		/// </summary>
		public void SetIdleUpOtfButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);

			lock (lockObj)
			{
				if (CPApi.setIdleUpOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setIdleUpOTFId(devID), _MAX_TIMEOUT_ALLOWED);
				if (!trimmer.IsButton())
				{
					var isReversed = trimmer.IsReversed();
					SetTrimControl(devID, 2, false, isReversed, false, true);
				}
				else
				{
					SetDigitalToggle(trimmer, true);
				}
			}
		}

		public void SetIdleUpValue(int position)
		{
			lock (lockObj)
			{
				if (CPApi.setIdleUpValue((byte)position) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setIdleUpValue((byte)position), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void EnableMoa(int servoNumber)
		{
			lock (lockObj)
			{
				if (CPApi.enableMOA((byte)servoNumber) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.enableMOA((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void DisableMoa()
		{
			lock (lockObj)
			{
				if (CPApi.disableMOA() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.disableMOA(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetMoaOtfButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);

			lock (lockObj)
			{
				if (CPApi.setMoaOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setMoaOTFId(devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		public void SetMoaRearRate(EDriveMode driveMode, int rate)
		{
			lock (lockObj)
			{
				if (CPApi.setMoaRearRate(driveMode, (short)rate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setMoaRearRate(driveMode, (short)rate), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public int GetMoaRearRate()
		{
			short value;
			lock (lockObj)
			{
				if (CPApi.getMoaRearRate(_currentDriveMode, out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getMoaRearRate(_currentDriveMode, out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetAbsEnabled(EDriveMode driveMode, bool enabled)
		{
			lock (lockObj)
			{
				if (CPApi.setAbsEnabled(driveMode, Convert.ToByte(enabled)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setAbsEnabled(driveMode, Convert.ToByte(enabled)), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetAbsParameters(EDriveMode driveMode, int pulses, int engagementPoint, int width, int delay)
		{
			lock (lockObj)
			{
				if (CPApi.setABSParameters(driveMode, (byte)pulses, (short)engagementPoint, (short)width, (byte)delay) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setABSParameters(driveMode, (byte)pulses, (short)engagementPoint, (short)width, (byte)delay), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetTractionEnabled(EDriveMode driveMode, bool enabled)
		{
			lock (lockObj)
			{
				if (CPApi.setTractionEnabled(driveMode, Convert.ToByte(enabled)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTractionEnabled(driveMode, Convert.ToByte(enabled)), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetTractionCutoffPct(EDriveMode driveMode, int value)
		{
			lock (lockObj)
			{
				if (CPApi.setTractionCutoffPct((short)value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTractionCutoffPct((short)value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetTractionRampRate(EDriveMode driveMode, int value)
		{
			lock (lockObj)
			{
				if (CPApi.setTractionRampRate(driveMode, (short)value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTractionRampRate(driveMode, (short)value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public int GetTractionRampRate()
		{
			short value;
			lock (lockObj)
			{
				if (CPApi.getTractionRampRate(_currentDriveMode, out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getTractionRampRate(_currentDriveMode, out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetTractionOtfButton(Trimmer trimmer)
		{
			ECPSIDS devID = GetDevIDFromTrimmer(trimmer);

			lock (lockObj)
			{
				if (CPApi.setTractionOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTractionOTFId(devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		public void EnableIndependentBrake(int servoNumber)
		{
			lock (lockObj)
			{
				if (CPApi.enableIndependentBrake((byte)servoNumber) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.enableIndependentBrake((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void DisableIndependentBrake()
		{
			lock (lockObj)
			{
				if (CPApi.disableIndependentBrake() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.disableIndependentBrake(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void EnableRoss(int servoNumber)
		{
			lock (lockObj)
			{
				if (CPApi.enableROSS((byte)servoNumber) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.enableROSS((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void DisableRoss()
		{
			lock (lockObj)
			{
				if (CPApi.disableROSS() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.disableROSS(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// The OTF id is sent under one lock, and then the control is configured. A trimmer gets
		/// two-position momentary control, and any other non-None value becomes a momentary
		/// (non-toggle) switch.
		/// </summary>
		public void SetRossOtfButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);

			lock (lockObj)
			{
				if (CPApi.setROSSOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setROSSOTFId(devID), _MAX_TIMEOUT_ALLOWED);
			}

			if (trimmer.IsTrimmer())
			{
				SetTrimControl(devID, 2, true, false, false, false);
			}
			else if (trimmer != Trimmer.None)
			{
				lock (lockObj)
				{
					SetDigitalToggle(trimmer, false);
				}
			}
		}

		public void SetSteeringRate(EDriveMode driveMode, int rate)
		{
			lock (lockObj)
			{
				// The same rate is sent for both of the call's rate arguments.
				if (CPApi.setSteeringRates(driveMode, (short)rate, (short)rate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setSteeringRates(driveMode, (short)rate, (short)rate), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public int GetSteeringRate()
		{
			short steeringRate, rearSteerRate;
			lock (lockObj)
			{
				if (CPApi.getSteeringRates(_currentDriveMode, out steeringRate, out rearSteerRate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getSteeringRates(_currentDriveMode, out steeringRate, out rearSteerRate), _MAX_TIMEOUT_ALLOWED);
			}
			// Returns the second value read from getSteeringRates.
			return rearSteerRate;
		}

		public int GetSteeringRearRate()
		{
			short steeringRate, rearSteerRate;
			lock (lockObj)
			{
				EAWSMode awsMode;
				EAWSTrim awsTrim;
				// Reads the rear rate through the AWS settings call; mode, trim and steering rate
				// are discarded.
				if (CPApi.getAWSSettings(_currentDriveMode, out awsMode, out awsTrim, out steeringRate, out rearSteerRate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getAWSSettings(_currentDriveMode, out awsMode, out awsTrim, out steeringRate, out rearSteerRate), _MAX_TIMEOUT_ALLOWED);
			}
			return rearSteerRate;
		}

		public void SetSteeringRateOtfButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setSteeringRateOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setSteeringRateOTFId(devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		public void EnableDualSteering(int servoNumber)
		{
			lock (lockObj)
			{
				if (CPApi.enableDualSteering((byte)servoNumber) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.enableDualSteering((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void DisableDualSteering()
		{
			lock (lockObj)
			{
				if (CPApi.disableDualSteering() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.disableDualSteering(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void EnableAws(int servoNumber)
		{
			lock (lockObj)
			{
				if (CPApi.enableAWS((byte)servoNumber) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.enableAWS((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void DisableAws()
		{
			lock (lockObj)
			{
				if (CPApi.disableAWS() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.disableAWS(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetAwsSettings(EDriveMode driveMode, EAWSMode awsMode, bool matchAwsTrims, int rearRate)
		{
			var trimsMode = matchAwsTrims ? EAWSTrim.MatchTrims : EAWSTrim.NoTrimAdjust;

			lock (lockObj)
			{
				// The rear rate is sent both as given and negated, so 40 sends 40 and -40.
				if (CPApi.setAWSSettings(driveMode, awsMode, trimsMode, (short)rearRate, (short)(-rearRate)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setAWSSettings(driveMode, awsMode, trimsMode, (short)rearRate, (short)(-rearRate)), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetSteeringOverrideOtfButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setSteeringOverrideOTFId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setSteeringOverrideOTFId(devID), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(trimmer, devID, true);
			}
		}

		public void SetSteeringOverrideRate(int rate)
		{
			lock (lockObj)
			{
				if (CPApi.setSteeringOverrideRate((short)rate) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setSteeringOverrideRate((short)rate), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void EnableAvc()
		{
			lock (lockObj)
			{
				if (CPApi.enableAVC() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.enableAVC(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void DisableAvc()
		{
			lock (lockObj)
			{
				if (CPApi.disableAVC() == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.disableAVC(), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// All three ids go in one call. Each trimmer is then configured separately, and controls
		/// that are not trimmers are left as they are.
		/// </summary>
		public void SetAvcOtfButtons(Trimmer steeringGainTrimmer, Trimmer throttleGainTrimmer, Trimmer steeringPriorityTrimmer)
		{
			var steeringGain = GetDevIDFromTrimmer(steeringGainTrimmer);
			var throttleGain = GetDevIDFromTrimmer(throttleGainTrimmer);
			var steeringPriority = GetDevIDFromTrimmer(steeringPriorityTrimmer);
			lock (lockObj)
			{
				if (CPApi.setAVCCfg(steeringGain, throttleGain, steeringPriority) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setAVCCfg(steeringGain, throttleGain, steeringPriority), _MAX_TIMEOUT_ALLOWED);
				SetTrimmerReverse(steeringGainTrimmer, steeringGain, true);
				SetTrimmerReverse(throttleGainTrimmer, throttleGain, true);
				SetTrimmerReverse(steeringPriorityTrimmer, steeringPriority, true);
			}
		}

		public void SetAvcSettings(EDriveMode driveMode, bool avcEnabled, int steeringGain, int throttleGain, int steeringPriority)
		{
			lock (lockObj)
			{
				// Gains and priority are cast to sbyte, so values outside -128 to 127 wrap; for
				// example, 200 becomes -56.
				if (CPApi.setAVCValues(driveMode, Convert.ToByte(avcEnabled), (sbyte)steeringGain, (sbyte)throttleGain, (sbyte)steeringPriority) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setAVCValues(driveMode, Convert.ToByte(avcEnabled), (sbyte)steeringGain, (sbyte)throttleGain, (sbyte)steeringPriority), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void GetAvcSettings(out int priority, out int steeringGain, out int throttleGain)
		{
			sbyte _steeringGain;
			sbyte _throttleGain;
			sbyte _steeringPriority;
			lock (lockObj)
			{
				byte activated;
				// The activated flag is read and discarded, and the values come from the cached
				// drive mode.
				if (CPApi.getAVCValues(_currentDriveMode, out activated, out _steeringGain, out _throttleGain, out _steeringPriority) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getAVCValues(_currentDriveMode, out activated, out _steeringGain, out _throttleGain, out _steeringPriority), _MAX_TIMEOUT_ALLOWED);
			}
			priority = _steeringPriority;
			steeringGain = _steeringGain;
			throttleGain = _throttleGain;
		}

		public void ResetAuxChannelToDefaults(int servoNumber)
		{
			lock (lockObj)
			{
				if (CPApi.resetAuxChannelToDefaults((byte)servoNumber) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.resetAuxChannelToDefaults((byte)servoNumber), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetServoSourceId(int servoNumber, Trimmer trimmer, bool extRange)
		{
			// With extRange the id is converted by GetExtendedDevID. Trimmer.None sends id 0 when
			// not extended.
			var devID = GetDevIDFromTrimmer(trimmer);
			if (extRange)
				devID = GetExtendedDevID(devID);
			lock (lockObj)
			{
				if (CPApi.setServoSourceId((byte)servoNumber, devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoSourceId((byte)servoNumber, devID), _MAX_TIMEOUT_ALLOWED);
			}
		}

		private void SetServoVSource(int servoNumber, int auxChannel)
		{
			// The virtual source id is 1 + auxChannel, so aux channel 0 becomes 1.
			var vSourceID = GetVSourceIDFromTrimmer(auxChannel);
			lock (lockObj)
			{
				if (CPApi.setServoVSource((byte)servoNumber, vSourceID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setServoVSource((byte)servoNumber, vSourceID), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Dispatches on the kind of control: trimmers first, then buttons, then a fixed set of
		/// other controls that only get the default setup. Any other Trimmer value changes nothing.
		/// </summary>
		public void ConfigureAuxInput(Trimmer trimmer, TrimmerBehavior behavior, TrimmerMomentaryOption momentaryOption, AuxBehavior auxType, int servoNumber, int auxChannel)
		{
			if (trimmer.IsTrimmer())
			{
				ConfigureAuxAsTrimmer(trimmer, behavior, momentaryOption, auxType, servoNumber, auxChannel);
			}
			else if (trimmer.IsButton())
			{
				ConfigureAuxAsButton(trimmer, behavior, servoNumber, auxChannel);
			}
			else if (trimmer == Trimmer.AuxTrim1_Up || trimmer == Trimmer.CenterReport ||
				trimmer == Trimmer.AuxTrim ||
				trimmer.IsVirtualSwitch() || trimmer == Trimmer.None)
			{
				ConfigureDefaultAux(trimmer, servoNumber, auxChannel);
			}
		}

		/// <summary>
		/// The servo source is the control's own id in the normal range, the virtual source comes
		/// from auxChannel, and any OTF trim is cleared by sending Trimmer.None.
		/// </summary>
		private void ConfigureDefaultAux(Trimmer trimmer, int servoNumber, int auxChannel)
		{
			SetServoSourceId(servoNumber, trimmer, false);
			SetServoVSource(servoNumber, auxChannel);
			SetTrimmerOtfButton(servoNumber, Trimmer.None, false);
		}
		private void ConfigureAuxAsButton(Trimmer trimmer, TrimmerBehavior behavior, int servoNumber, int auxChannel)
		{
			ConfigureDefaultAux(trimmer, servoNumber, auxChannel);
			ConfigureAuxAndMixButtonBehavior(trimmer, behavior: behavior);
		}
		/// <summary>
		/// auxType decides where the trimmer goes. Center puts it on the servo source only, and
		/// EndToEnd does the same in the extended range. Extended puts it on the OTF trim only, and
		/// ExtendedEndToEnd does the same in the extended range. Any other type sets both. The
		/// trimmer's behavior is configured last, momentary when the option is On or the behavior
		/// is Linear.
		/// </summary>
		private void ConfigureAuxAsTrimmer(Trimmer trimmer, TrimmerBehavior behavior, TrimmerMomentaryOption momentaryOption, AuxBehavior auxType, int servoNumber, int auxChannel)
		{
			var servoTrimmer = trimmer;
			var otfTrimmer = trimmer;
			if (auxType == AuxBehavior.Center || auxType == AuxBehavior.EndToEnd)
				otfTrimmer = Trimmer.None;
			else if (auxType == AuxBehavior.Extended || auxType == AuxBehavior.ExtendedEndToEnd)
				servoTrimmer = Trimmer.None;

			SetServoSourceId(servoNumber, servoTrimmer, auxType == AuxBehavior.EndToEnd);
			SetServoVSource(servoNumber, auxChannel);
			SetTrimmerOtfButton(servoNumber, otfTrimmer, auxType == AuxBehavior.ExtendedEndToEnd);
			ConfigureAuxAndMixTrimmerBehavior(
				trimmer, 
				behavior, 
				isMomentary: momentaryOption == TrimmerMomentaryOption.On, 
				isLinear: behavior == TrimmerBehavior.Linear);
		}

		/// <summary>
		/// Only configures the control: a trimmer gets two-position momentary control, and any
		/// other non-None value becomes a momentary switch. No trigger id is sent to the API here.
		/// </summary>
		public void SetFileLoggingTriggerButton(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			if (trimmer.IsTrimmer())
			{
				SetTrimControl(devID, 2, true, false, false, false);
			}
			else if (trimmer != Trimmer.None)
			{
				lock (lockObj)
				{
					SetDigitalToggle(trimmer, false);
				}
			}
		}

		public void SetLaunchStartId(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setLaunchStartId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchStartId(devID), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetLaunchBoostId(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setLaunchBoostId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchBoostId(devID), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetLaunchBoostPercent(int percent)
		{
			lock (lockObj)
			{
				// makeAnalog scales the percent to the 0 to 2047 analog range, so 50 gives 1023.
				var analog = makeAnalog(percent);
				if (CPApi.setLaunchBoost(analog) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchBoost(analog), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetLaunchCurveSelectId(Trimmer trimmer)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			lock (lockObj)
			{
				if (CPApi.setLaunchCurveSelectId(devID) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchCurveSelectId(devID), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetLaunchCurveSelectManual(int value)
		{
			lock (lockObj)
			{
				if (CPApi.setLaunchCurveSelectManual((byte)value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchCurveSelectManual((byte)value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Only trimmers use isMomentary; any other non-None control is always set as a momentary
		/// switch.
		/// </summary>
		public void SetLaunchModeTrimmerButton(Trimmer trimmer, bool isMomentary)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			if (trimmer.IsTrimmer())
			{
				SetTrimControl(devID, 2, isMomentary, false, false, false);
			}
			else if (trimmer != Trimmer.None)
			{
				lock (lockObj)
				{
					SetDigitalToggle(trimmer, false);
				}
			}
		}

		public void SetLaunchCurveStepsActive(int curveIdx, int value)
		{
			lock (lockObj)
			{
				if (CPApi.setLaunchCurveStepsActive((byte)curveIdx, (byte)value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchCurveStepsActive((byte)curveIdx, (byte)value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetLaunchCurveSpeed(int curveIdx, int value)
		{
			lock (lockObj)
			{
				if (CPApi.setLaunchCurveSpeed((byte)curveIdx, (uint)value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchCurveSpeed((byte)curveIdx, (uint)value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Integer scaling with truncation, 2047 * percent / 100: 100 gives 2047, 50 gives 1023 and
		/// 1 gives 20. Negative percents give negative values.
		/// </summary>
		private short makeAnalog(int percent)
		{
			var analog = (short)((2047 * percent / 100));
			return analog;
		}

		/// <summary>
		/// Takes at most eight points, and unused slots stay 0. Positions are scaled by makeAnalog
		/// and then multiplied by 16, while targets are only scaled. For example, point (50, 100)
		/// gives position 1023 * 16 = 16368 and target 2047. Positions and targets are sent in two
		/// separate calls.
		/// </summary>
		public void SetLaunchCurveArray(int curveIdx, Point[] values)
		{
			var posArray = new short[8];
			var targetArray = new short[8];

			int count = Math.Min(8, values.Count());

			for (int i = 0; i < count; i++)
			{
				posArray[i] = (short)(makeAnalog(values[i].X) * 16);
				targetArray[i] = makeAnalog(values[i].Y);
			}

			lock (lockObj)
			{
				if (CPApi.setLaunchCurveTripPosition((byte)curveIdx, posArray) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchCurveTripPosition((byte)curveIdx, posArray), _MAX_TIMEOUT_ALLOWED);

				if (CPApi.setLaunchCurveTarget((byte)curveIdx, targetArray) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setLaunchCurveTarget((byte)curveIdx, targetArray), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetLightbarColor(byte colorIdx, byte red, byte green, byte blue, byte brightness)
		{
			lock (lockObj)
			{
				if (
					CPApi.setLightbarColor(colorIdx, red, green, blue, brightness) ==
					CPServiceError.NO_RESPONSE)
					ExWrap(
						CPApi.setLightbarColor(colorIdx, red, green, blue, brightness), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetFlashlightState(bool enabled)
		{
			lock (lockObj)
			{
				byte value = (byte)(enabled ? 1 : 0);
				if (CPApi.setFlashlightState(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setFlashlightState(value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Returns true only when the final result is NO_ERROR and the value is 1. Any other
		/// outcome gives false, including a first error that is not NO_RESPONSE.
		/// </summary>
		public bool GetFlashlightState()
		{
			var state = false;
			lock (lockObj)
			{
				byte value;
				var er = CPApi.getFlashlightState(out value);
				if (er == CPServiceError.NO_RESPONSE) { er = CPApi.getFlashlightState(out value); ExWrap(er, _MAX_TIMEOUT_ALLOWED); }
				if (er == CPServiceError.NO_ERROR)
				{
					state = value == 1 ? true : false;
				}
			}
			return state;
		}

		/// <summary>
		/// Timeout tolerance shared by all methods. NO_ERROR resets _timeoutCount. NO_RESPONSE
		/// increments it and is ignored while the count is at most maxTimeoutAllowed. Any other
		/// error, or a NO_RESPONSE that pushes the count past the limit, throws SG3CPApiException.
		/// The count is not reset on a throw, so every later NO_RESPONSE also throws until a
		/// NO_ERROR arrives, and a NO_ERROR only arrives here when a first attempt timed out and
		/// its retry succeeded.
		/// </summary>
		private void ExWrap(CPServiceError error, int maxTimeoutAllowed = _MAX_TIMEOUT_ALLOWED)
		{
			if (error != CPServiceError.NO_ERROR)
			{
				if (error == CPServiceError.NO_RESPONSE && ++_timeoutCount <= maxTimeoutAllowed)
				{
					// ignore this one...
				}
				else
				{
					throw new SG3CPApiException(error);
				}
			}
			else
			{
				_timeoutCount = 0;
			}
		}


		private ECPSIDS GetExtendedDevID(ECPSIDS devID)
		{
			// Moves an id into the extended range by subtracting 108 and adding 91, so id 110
			// becomes 93.
			return (ECPSIDS)(ushort)(91 + ((int)devID - 108));
		}

		/// <summary>
		/// The Up and Down variants of a trim share one device id; SetTrimmerReverse applies the
		/// direction separately. Trimmer.None and any unlisted value give 0.
		/// </summary>
		private ECPSIDS GetDevIDFromTrimmer(Trimmer trimmer)
		{
			switch (trimmer)
			{
				case Trimmer.Ch1_Trim_Up:
				case Trimmer.Ch1_Trim_Down:
					return ECPSIDS.kCPSID_ThrottleTrim;
					
				case Trimmer.Ch2_Trim_Up:
				case Trimmer.Ch2_Trim_Down:
					return ECPSIDS.kCPSID_SteeringTrim;
					
				case Trimmer.Ch3_Trim_Up:
				case Trimmer.Ch3_Trim_Down:
					return ECPSIDS.kCPSID_AuxTrim;
					
				case Trimmer.Ch4_Trim_Up:
				case Trimmer.Ch4_Trim_Down:
					return ECPSIDS.kCPSID_ServoCh4Trim;
					
				case Trimmer.ForwardProgramming:
					return ECPSIDS.kCPSID_IXButtonForwardProgrammingEnableWithRadio;
					
				case Trimmer.RudderTrim_Up:
				case Trimmer.RudderTrim_Down:
					return ECPSIDS.kCPSID_BoatRudderTrim;
					
				case Trimmer.PortTrim_Up:
				case Trimmer.PortTrim_Down:
					return ECPSIDS.kCPSID_PropPortTrim;
					
				case Trimmer.TkOffRevCenter_Up:
					return ECPSIDS.kCPSID_BoatTakeoffRevCenter;
					
				case Trimmer.AuxTrim1_Up:
					return ECPSIDS.kCPSID_LeftSmokeSelect;
					
				case Trimmer.AuxTrim2_Up:
					return ECPSIDS.kCPSID_CenterSmokeSelect;
					
				case Trimmer.AuxTrim3_Up:
					return ECPSIDS.kCPSID_RightSmokeSelect;

				case Trimmer.CenterReport:
					return ECPSIDS.kCPSID_CenterReportPending;

				case Trimmer.AuxTrim:
					return ECPSIDS.kCPSID_AuxTrimSelect;
					
				case Trimmer.VirtualSwitch_0:
					return ECPSIDS.kCPSID_IXVirtualSwitch_0;
					
				case Trimmer.VirtualSwitch_1:
					return ECPSIDS.kCPSID_IXVirtualSwitch_1;
					
				case Trimmer.VirtualSwitch_2:
					return ECPSIDS.kCPSID_IXVirtualSwitch_2;
					
				case Trimmer.VirtualSwitch_3:
					return ECPSIDS.kCPSID_IXVirtualSwitch_3;
					
				case Trimmer.VirtualSwitch_4:
					return ECPSIDS.kCPSID_IXVirtualSwitch_4;
					
				case Trimmer.VirtualSwitch_5:
					return ECPSIDS.kCPSID_IXVirtualSwitch_5;

				case Trimmer.DialPos0:
					return ECPSIDS.kCPSID_IXDialPosition0;
					
				case Trimmer.DialPos1:
					return ECPSIDS.kCPSID_IXDialPosition1;
					
				case Trimmer.DialPos2:
					return ECPSIDS.kCPSID_IXDialPosition2;

				case Trimmer.DialPos3:
					return ECPSIDS.kCPSID_IXDialPosition3;
					
				case Trimmer.DialPos4:
					return ECPSIDS.kCPSID_IXDialPosition4;

				default:
				case Trimmer.None:
					return 0;
			}
		}
		private EVSource GetVSourceIDFromTrimmer(int auxChannel)
		{
			return (EVSource)(byte)(1 + auxChannel);
		}

		/// <summary>
		/// The device id is narrowed to a byte for setSwitchIsToggle. This method takes no lock
		/// itself; its callers in this class hold lockObj around it.
		/// </summary>
		public void SetDigitalToggle(Trimmer trimmer, bool isToggle)
		{
			var devID = GetDevIDFromTrimmer(trimmer);
			if (CPApi.setSwitchIsToggle((byte)(int)devID, isToggle) == CPServiceError.NO_RESPONSE)
				ExWrap(CPApi.setSwitchIsToggle((byte)(int)devID, isToggle), _MAX_TIMEOUT_ALLOWED);
		}

#endregion

		#region Digital Switches

		/// <summary>
		/// Switch indexes for launch and UI: soft switches 0 and 1, virtual switches 10 and 11.
		/// </summary>
		protected int SS_LAUNCH;
		protected int SS_UI = 1;
		protected int VS_LAUNCH = 10;
		protected int VS_UI = 11;

		// Enables or disables Launch Mode
		public void SetLaunchModeAvailable(bool isAvailable)
		{
			byte abValue = (byte)(isAvailable ? 1 : 0);
			// Features.LaunchModeUsesSoftSwitches chooses between soft switch SS_UI and virtual
			// switch VS_UI. Virtual switch 11 becomes ECPSIDS 211.
			if (Features.LaunchModeUsesSoftSwitches)
				SetSoftSwitchPosition(SS_UI, abValue);
			else
				SetVSwitchPosition(VS_UI, abValue);
		}

		// Sets the position of one of several virtual switches.
		public void SetVSwitchPosition(int vSwitchIndex, byte pos)
		{
			lock (lockObj)
			{
				// Virtual switch ids start at 200, so index 3 becomes 203.
				var vSwitch = (ECPSIDS)(200 + vSwitchIndex);
				if (CPApi.field_setVSwitchCurrentPosition(vSwitch, pos) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.field_setVSwitchCurrentPosition(vSwitch, pos), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public byte GetVSwitchPosition(int vSwitchIndex)
		{
			byte pos = 0x00;

			lock (lockObj)
			{
				var vSwitch = (ECPSIDS)(200 + vSwitchIndex);
				if (CPApi.field_getVSwitchCurrentPosition(vSwitch, out pos) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.field_getVSwitchCurrentPosition(vSwitch, out pos), _MAX_TIMEOUT_ALLOWED);
			}

			return pos;
		}

		public void SetSoftSwitchPosition(int vSwitchIndex, byte pos)
		{
			lock (lockObj)
			{
				// Soft switches are addressed by the raw index as a byte, without the 200 offset.
				var vSwitch = (byte)(vSwitchIndex);
				if (CPApi.field_setSoftSwitch(vSwitch, pos) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.field_setSoftSwitch(vSwitch, pos), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public byte GetSoftSwitchPosition(int vSwitchIndex)
		{
			byte pos = 0x00;

			lock (lockObj)
			{
				var vSwitch = (byte)(vSwitchIndex);
				if (CPApi.field_getSoftSwitch(vSwitch, out pos) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.field_getSoftSwitch(vSwitch, out pos), _MAX_TIMEOUT_ALLOWED);
			}

			return pos;
		}

		#endregion

		#region Private helpers

		/// <summary>
		/// The booleans are sent as 0 or 1, and numPos is narrowed to a byte.
		/// </summary>
		private void SetTrimControl(ECPSIDS devID, int numPos, bool isMomentary, bool isReversed, bool isCyclic, bool isLinear)
		{
			lock (lockObj)
			{
				if (CPApi.setTrimControl(devID, (byte)numPos
					, Convert.ToByte(isMomentary)
					, Convert.ToByte(isReversed)
					, Convert.ToByte(isCyclic)
					, Convert.ToByte(isLinear)) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setTrimControl(devID, (byte)numPos
							, Convert.ToByte(isMomentary)
							, Convert.ToByte(isReversed)
							, Convert.ToByte(isCyclic)
							, Convert.ToByte(isLinear)), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Only trimmers are configured; buttons and other values return at once. The local
		/// isCyclic (true) is passed in the isMomentary position and false in the isCyclic
		/// position. Each trimmer is therefore set momentary with three positions, reversed for
		/// Down and not reversed for Up.
		/// </summary>
		private void SetTrimmerReverse(Trimmer trimmer, ECPSIDS devID, bool isLinear)
		{
			if (!trimmer.IsTrimmer()) return;

			var isCyclic = true;

			switch (trimmer)
			{
				// reverse = down
				case Trimmer.Ch1_Trim_Down:
				case Trimmer.Ch2_Trim_Down:
				case Trimmer.Ch3_Trim_Down:
				case Trimmer.Ch4_Trim_Down:
				case Trimmer.RudderTrim_Down:
				case Trimmer.PortTrim_Down:
					SetTrimControl(devID, 3, isCyclic, true, false, isLinear);
					break;

				// No Reverse = up
				case Trimmer.Ch1_Trim_Up:
				case Trimmer.Ch2_Trim_Up:
				case Trimmer.Ch3_Trim_Up:
				case Trimmer.Ch4_Trim_Up:
				case Trimmer.RudderTrim_Up:
				case Trimmer.PortTrim_Up:
					SetTrimControl(devID, 3, isCyclic, false, false, isLinear);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Puts each of the six trim channels into its Up (not reversed) three-position
		/// configuration.
		/// </summary>
		public void UnreverseAllTrimmers()
		{
			lock (lockObj)
			{
				SetTrimmerReverse(Trimmer.Ch1_Trim_Up, ECPSIDS.kCPSID_ThrottleTrim, _SUPPORTS_LINEAR);
				SetTrimmerReverse(Trimmer.Ch2_Trim_Up, ECPSIDS.kCPSID_SteeringTrim, _SUPPORTS_LINEAR);
				SetTrimmerReverse(Trimmer.Ch3_Trim_Up, ECPSIDS.kCPSID_AuxTrim, _SUPPORTS_LINEAR);
				SetTrimmerReverse(Trimmer.Ch4_Trim_Up, ECPSIDS.kCPSID_ServoCh4Trim, _SUPPORTS_LINEAR);
				SetTrimmerReverse(Trimmer.RudderTrim_Up, ECPSIDS.kCPSID_BoatRudderTrim, _SUPPORTS_LINEAR);
				SetTrimmerReverse(Trimmer.PortTrim_Up, ECPSIDS.kCPSID_PropPortTrim, _SUPPORTS_LINEAR);
			}
		}

		private ECPSIDS GetDevIDFromSourceChannel(int sourceServo)
		{
			// Servos 0 and 1 map to the expo ids. Higher servos map to 3 + (servo - 2), so servo 2
			// gives 3 and servo 5 gives 6.
			if (sourceServo == 0) return ECPSIDS.kCPSID_ThrottleExpo;
			else if (sourceServo == 1) return ECPSIDS.kCPSID_SteeringExpo;
			else return (ECPSIDS)(ushort)(3 + (sourceServo - 2));
		}

		private ECPSIDS GetDevIDFromTargetChannel(int targetServo)
		{
			// Target channel ids start at 32, so servo 2 gives 34.
			return (ECPSIDS)(ushort)(32 + targetServo);
		}

		private ECPSIDS GetDevIDFromMixIndex(int mixIndex)
		{
			// Mix ids run from 146 to 161, so mix indexes 0 to 15 are accepted. Index 16 or more
			// gives 162 or above, which is replaced by 0.
			var retValue = (ECPSIDS)(ushort)(146 + mixIndex);
			if ((int)retValue > 161)
				retValue = 0;
			return retValue;
		}

		/// <summary>
		/// Neutral behavior uses two positions and every other behavior three, and Linear always
		/// makes the control momentary. Only trimmers and buttons are configured.
		/// </summary>
		private void ConfigureAuxAndMixTrimmerBehavior(Trimmer trimmer, TrimmerBehavior behavior, bool isMomentary, bool isLinear)
		{
			int numPos = (behavior == TrimmerBehavior.Neutral ? 2 : 3);
			isMomentary |= (behavior == TrimmerBehavior.Linear);
			var reversed = trimmer.IsReversed();

			var devID = GetDevIDFromTrimmer(trimmer);

			if (trimmer.IsTrimmer() || trimmer.IsButton())
			{
				SetTrimControl(devID, numPos, isMomentary, reversed, false, isLinear);
			}
		}

		/// <summary>
		/// Only Toggle behavior makes the button a toggle; every other behavior makes it momentary.
		/// </summary>
		private void ConfigureAuxAndMixButtonBehavior(Trimmer trimmer, TrimmerBehavior behavior)
		{
			lock (lockObj)
			{
				SetDigitalToggle(trimmer, behavior == TrimmerBehavior.Toggle);
			}
		}

		#endregion

		#region IX.88 Emulation mode in SP4 for backward compatibility with SR.125
		/// <summary>
		/// Local flag only; nothing in this class sends it to the device.
		/// </summary>
		private bool _isTransmitLocked;

		public bool isTransmitLocked()
		{
			return _isTransmitLocked;
		}

		/// <summary>
		/// Sets the flag and returns the previous value.
		/// </summary>
		public bool setTransmitLock(bool setLock)
		{
			var wasLocked = _isTransmitLocked;
			_isTransmitLocked = setLock;
			return wasLocked;
		}
		#endregion



		#region Hibernate Active
		public event EventHandler<bool> HibernateHandler;
		private bool _hibernateActive = false;

		public bool IsHibernateActive()
		{
			return _hibernateActive;
		}

		// Returns the old value
		public bool SetHibernateActive(bool setActive)
		{
			bool retValue = _hibernateActive;
			_hibernateActive = setActive;
			// Logs and raises HibernateHandler only when the value changes; setting the same value
			// again does nothing more. Handlers run synchronously on the caller's thread.
			if (retValue != _hibernateActive)
			{
				if (_hibernateActive)
				{
					SollazaLogger.WriteLine("==== Entering Hibernate");
					HibernateHandler?.Invoke(this, true);
				}
				else
				{
					SollazaLogger.WriteLine("==== Leaving Hibernate");
					HibernateHandler?.Invoke(this, false);
				}
			}
			return retValue;
		}
		#endregion

		#region Screen on/off management
		public event EventHandler<bool> ScreenOnHandler;
		private bool _isScreenOn = false;

		public bool IsScreenOn()
		{
			return _isScreenOn;
		}

		// Returns the old value
		public bool SetIsScreenOn(bool isOn)
		{
			bool retValue = _isScreenOn;
			_isScreenOn = isOn;
			// ScreenOnHandler is raised only on a change, synchronously. This only tracks local
			// state; SetScreenState is what writes to the device.
			if (retValue != _isScreenOn)
			{
				if (_isScreenOn)
				{
					SollazaLogger.WriteLine("==== Screen came on");
					ScreenOnHandler?.Invoke(this, true);
				}
				else
				{
					SollazaLogger.WriteLine("==== Screen went off");
					ScreenOnHandler?.Invoke(this, false);
				}
			}
			return retValue;
		}

		/// <summary>
		/// Screen state field (group 209, sub-group 15), written without waiting for a response.
		/// </summary>
		private IFieldData _screenStatefieldData = new FieldDataX
		{
			GroupId = 209,
			GroupIndex = 0,
			SubGroupId = 15,
			SubGroupIndex = 0,
		};

		/// <summary>
		/// Writes the byte as given and does nothing when the service is not initialized.
		/// </summary>
		public void SetScreenState(byte isOn)
		{
			this.SetFieldNoResponse<byte>(_screenStatefieldData, isOn);
		}
		#endregion

		#region UI Heartbeat
		/// <summary>
		/// Heartbeat field (group 209, sub-group 14); each SendUIHeartbeat writes 1 to it without
		/// waiting for a response.
		/// </summary>
		private IFieldData _uiHBfieldData = new FieldDataX
		{
			GroupId = 209,
			GroupIndex = 0,
			SubGroupId = 14,
			SubGroupIndex = 0,
		};

		public void SendUIHeartbeat()
		{
			this.SetFieldNoResponse<byte>(_uiHBfieldData, 1);
		}
		#endregion

		#region Private Extension Functions
		/// <summary>
		/// Does nothing when the service is not initialized. ICPStruct types are serialized with
		/// ToBytes and written through SetFieldBytes, which is called without a timeout and so uses
		/// 0. All other types go to WriteField with the given timeout.
		/// </summary>
		public void SetField<T>(IFieldData fieldData, T value, uint timeout = 0)
		{
			if(!IsInitialized)
			{
				return;
			}

			bool isICPStruct = typeof(T).GetInterfaces().Contains(typeof(ICPStruct));

			if(isICPStruct)
			{
				var bytes = ((ICPStruct)value).ToBytes();

				this.SetFieldBytes(fieldData, bytes);

				return;
			}

			CPApi.WriteField(fieldData.FieldId, value, timeout);
		}

		/// <summary>
		/// Works like SetField, but non-ICPStruct values use the no-response write. ICPStruct
		/// values still go through SetFieldBytes.
		/// </summary>
		public void SetFieldNoResponse<T>(IFieldData fieldData, T value)
		{
			if (!IsInitialized)
			{
				return;
			}

			bool isICPStruct = typeof(T).GetInterfaces().Contains(typeof(ICPStruct));

			if (isICPStruct)
			{
				var bytes = ((ICPStruct)value).ToBytes();

				this.SetFieldBytes(fieldData, bytes);

				return;
			}

			CPApi.WriteFieldNoResponse<T>(fieldData.FieldId, value);
		}

		/// <summary>
		/// Unlike SetField, the raw byte, word and string writes below do not check IsInitialized.
		/// </summary>
		public void SetFieldBytes(IFieldData fieldData, byte[] value, uint timeout = 0)
		{
			CPApi.WriteFieldBytes(fieldData.FieldId, value, timeout);
		}

		public void SetFieldBytesNoResponse(IFieldData fieldData, byte[] value, uint timeout = 0)
		{
			CPApi.WriteFieldBytesNoResponse(fieldData.FieldId, value);
		}

		public void SetFieldWords(IFieldData fieldData, short[] value)
		{
			CPApi.WriteFieldWords(fieldData.FieldId, value, 0);
		}

		/// <summary>
		/// Pads with NUL characters up to maxLength and cuts longer strings to maxLength, so
		/// exactly maxLength characters are sent. For example, "ABC" with maxLength 8 becomes ABC
		/// followed by five NULs. The string is copied to unmanaged memory as ANSI for the native
		/// call.
		/// </summary>
		public void SetFieldString(IFieldData fieldData, string newName, int maxLength)
		{
			var name = newName.PadRight(maxLength, '\0');

			if (name.Length > maxLength)
			{
				name = name.Substring(0, maxLength);
			}

			CPApi.writeFieldMulti(fieldData.FieldId, Marshal.StringToHGlobalAnsi(name), (uint)maxLength, DEFAULT_TIMEOUT);
		}

		public void SetByteNoResponse(uint fieldId, byte value)
		{
			CPApi.writeFieldByteNoResponse(fieldId, value, DEFAULT_TIMEOUT);
		}

		public int SetByteWithResponse(uint fieldId, byte value)
		{
			// Returns the library's result as an int.
			return (int)CPApi.writeFieldByte(fieldId, value, DEFAULT_TIMEOUT);
		}

		// Gets a field from the CP transmitter
		public T GetCPField<T>(IFieldData fieldData)
		{
			// Reads with a timeout of 0.
			return (T)this.GetCPField(fieldData, typeof(T), 0);
		}

		/// <summary>
		/// Gets a CP field with a timeout.
		/// </summary>
		public T GetCPFieldWithTimeout<T>(IFieldData fieldData, uint timeoutMs)
		{
			return (T)this.GetCPField(fieldData, typeof(T), timeoutMs);
		}



		/// <summary>
		/// Returns Activator.CreateInstance(type) when the service is not initialized, which is
		/// zero for value types. For ICPStruct types it creates a new instance and reads a buffer
		/// of NumBytes() with one retry. The instance is filled only when exactly that many bytes
		/// come back; otherwise the empty instance is returned. Other types go through
		/// GetMarshaledField, which reads with DEFAULT_TIMEOUT.
		/// </summary>
		public object GetCPField(IFieldData fieldData, Type type, uint timeoutMs)
		{
			if (!IsInitialized)
			{
				return Activator.CreateInstance(type);
			}

			bool isICPStruct = type.GetInterfaces().Contains(typeof(ICPStruct));

			if (isICPStruct)
			{
				// WARNING: What we are doing here is a hack. We have specifically created an
				// object that doesn't require a default constructor, but ideally, we are passing this
				// object in already created so we don't need to use activator and reflection. For the most
				// part, objects will be created by default constructors in our models. In order to
				// fix this, we need to rework how these objects are pulled from the CP.
				var isICPStructObj = (ICPStruct)Activator.CreateInstance(type);

				var results = new byte[isICPStructObj.NumBytes()];

				if (this.ReadBytesWithRetry(fieldData, results, timeoutMs) == isICPStructObj.NumBytes())
				{
					isICPStructObj.FromBytes(results, 0);
				}

				return isICPStructObj;
			}

			return this.GetMarshaledField(fieldData, type);
		}

		public T GetMarshaledField<T>(IFieldData fieldData)
		{
			return (T)this.GetMarshaledField(fieldData, typeof(T));
		}

		/// <summary>
		/// Returns a default instance when the service is not initialized; otherwise it reads with
		/// DEFAULT_TIMEOUT (250).
		/// </summary>
		public object GetMarshaledField(IFieldData fieldData, Type type)
		{
			if (!IsInitialized)
			{
				return Activator.CreateInstance(type);
			}

			return CPApi.ReadField(fieldData.FieldId, type, DEFAULT_TIMEOUT);
		}

		public int ReadBytes(IFieldData fieldData, byte[] bytes, uint timeoutMs)
		{
			return CPApi.readField(fieldData.FieldId, bytes, (uint)bytes.Length, timeoutMs);
		}

		public int ReadBytes(uint fieldId, byte[] bytes, uint timeoutMs)
		{
			return CPApi.readField(fieldId, bytes, (uint)bytes.Length, timeoutMs);
		}

		public int ReadWords(IFieldData fieldData, short[] bytes, uint timeoutMs)
		{
			// The length is given in bytes, two per short, so four shorts give 8.
			return CPApi.readField(fieldData.FieldId, bytes, (uint)(bytes.Length * 2), timeoutMs);
		}

		/// <summary>
		/// Retries once on NO_RESPONSE and returns the raw result, which GetCPField compares with
		/// the expected byte count.
		/// </summary>
		public int ReadBytesWithRetry(IFieldData fieldData, byte[] bytes, uint timeoutMs)
		{
			var result = (int)CPServiceError.NO_RESPONSE;

			result = CPApi.readField(fieldData.FieldId, bytes, (uint)bytes.Length, timeoutMs);

			if (result == (int)CPServiceError.NO_RESPONSE)
			{
				result = CPApi.readField(fieldData.FieldId, bytes, (uint)bytes.Length, timeoutMs);
			}

			return result;
		}

		public int ReadBytesWithRetry(uint fieldId, byte[] bytes, uint timeoutMs)
		{
			var result = (int)CPServiceError.NO_RESPONSE;

			result = CPApi.readField(fieldId, bytes, (uint)bytes.Length, timeoutMs);

			if (result == (int)CPServiceError.NO_RESPONSE)
			{
				result = CPApi.readField(fieldId, bytes, (uint)bytes.Length, timeoutMs);
			}

			return result;
		}

		/// <summary>
		/// Makes the same single retry, with the length given in bytes (two per short).
		/// </summary>
		public int ReadWordsWithRetry(IFieldData fieldData, short[] bytes, uint timeoutMs)
		{
			var result = (int)CPServiceError.NO_RESPONSE;

			result = CPApi.readField(fieldData.FieldId, bytes, (uint)(bytes.Length * 2), timeoutMs);

			if (result == (int)CPServiceError.NO_RESPONSE)
			{
				result = CPApi.readField(fieldData.FieldId, bytes, (uint)(bytes.Length * 2), timeoutMs);
			}

			return result;
		}
		#endregion

		/// <summary>
		/// Each compliance value is sent or read as a single byte under lockObj, with the usual
		/// single retry on NO_RESPONSE.
		/// </summary>
		public void SetComplianceMode(byte value)
		{
			lock (lockObj)
			{
				if (CPApi.setComplianceMode(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setComplianceMode(value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public void SetComplianceRegion(byte value)
		{
			lock (lockObj)
			{
				if (CPApi.setComplianceRegion(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setComplianceRegion(value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public byte GetComplianceRegion()
		{
			byte value = 0;
			lock (lockObj)
			{
				if (CPApi.getComplianceRegion(out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getComplianceRegion(out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetComplianceCommand(byte value)
		{
			lock (lockObj)
			{
				if (CPApi.setComplianceCommand(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setComplianceCommand(value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public byte GetComplianceCommand()
		{
			byte value = 0;
			lock (lockObj)
			{
				if (CPApi.getComplianceCommand(out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getComplianceCommand(out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetComplianceAntenna(byte value)
		{
			lock (lockObj)
			{
				if (CPApi.setComplianceAntenna(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setComplianceAntenna(value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public byte GetComplianceAntenna()
		{
			byte value = 0;
			lock (lockObj)
			{
				if (CPApi.getComplianceAntenna(out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getComplianceAntenna(out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void SetComplianceProtocol(byte value)
		{
			lock (lockObj)
			{
				if (CPApi.setComplianceProtocol(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.setComplianceProtocol(value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		public byte GetComplianceProtocol()
		{
			byte value = 0;
			lock (lockObj)
			{
				if (CPApi.getComplianceProtocol(out value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getComplianceProtocol(out value), _MAX_TIMEOUT_ALLOWED);
			}
			return value;
		}

		public void ComplianceResetRF(byte value)
		{
			lock (lockObj)
			{
				if (CPApi.complianceResetRF(value) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.complianceResetRF(value), _MAX_TIMEOUT_ALLOWED);
			}
		}

		/// <summary>
		/// Bind state and type follow the same locked read-and-retry pattern; only a failing second
		/// attempt can reach ExWrap and throw.
		/// </summary>
		public EBindState GetBindStatus()
		{
			EBindState status;
			lock (lockObj)
			{
				if (CPApi.getBindStatus(out status) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getBindStatus(out status), _MAX_TIMEOUT_ALLOWED);
			}
			return status;
		}

		public EBindType GetBindType()
		{
			EBindType bindType;
			lock (lockObj)
			{
				if (CPApi.getBindType(out bindType) == CPServiceError.NO_RESPONSE)
					ExWrap(CPApi.getBindType(out bindType), _MAX_TIMEOUT_ALLOWED);
			}
			return bindType;
		}

	}
}
