using System;
using System.Linq;
using System.Text;
using Java.IO;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry.RawPackets;
using PritaRen.Core.Utilities;
using Android.OS;
using File = Java.IO.File;
using Path = System.IO.Path;


namespace PritaRen.UI.Common
{
    // An instance of the TelemetryLogFile class will represent a single log session
    // This class should only be accessed by the FileManager
    internal class TelemetryLogFile
    {
        private SystemSettings _settings;

        private File? _logFile;
        private uint _startTimestamp;
        private bool _isAuto = false;
        private FileOutputStream? _outStream;
        /// <summary>
        /// Static, so writes from every log file instance are serialised on one lock.
        /// </summary>
        private static object syncLock = new object();

		// Called from FileManager
		public static TelemetryLogFile? GenerateLogFile(string configuredFileName, bool isAuto)
		{
			var objTLF = new TelemetryLogFile();
			bool res = false;

			int i = 0;
			var baseFileName = Path.GetFileNameWithoutExtension(configuredFileName);
			var ext = Path.GetExtension(configuredFileName);

			// try to start the file, up to 5 times
			while (!res && i < 5)
			{
				// if i == 0, use the given name
				// else use the name + _i
				var newFileName = i == 0 ? baseFileName : $"{baseFileName}_{i}";
				res = objTLF.StartFile(newFileName + ext, isAuto);
				i++;
			}

			return res ? objTLF : null;
		}
		

		///////////////////////////////////////////////////////////////////////
		// PUBLIC INTERFACE
		///////////////////////////////////////////////////////////////////////
		private string? _fileName = "TelemetryLog.tlm";
        // No-one can call the actual constructor
        protected TelemetryLogFile()
        {
        }

        // Some things need to be pulled from the device settings, so we'll use a function
        // instead of a constructor here
        protected bool StartFile(string? configuredFileName, bool isAuto = false)
		{
			bool res = true;
            // Settings are resolved here rather than in the constructor, which GenerateLogFile
            // calls first.
            _settings = IoC.Resolve<SystemSettings>();
            if (configuredFileName != null)
                _fileName = configuredFileName;
            _isAuto = isAuto;
            _logFile = GetLogFile();
            // An existing file is reused, and StartSession appends to it instead of starting a new
            // one.
            if (!_logFile.Exists()) 
                res = CreateLogFile();

			return res;
        }

		// Begin session is stuff that is done at a transition, not just because the record was created
		public bool StartSession()
		{
			bool res = true;
			try
			{
				if (_outStream != null)
				{
					// Closes an earlier stream first, so the same file is never opened twice.
					StopSession();
				}
                // Append mode keeps any earlier sessions in the same file.
                _outStream = new FileOutputStream(_logFile, true);
			}
			catch (Exception ex)
			{
				SollazaLogger.WriteLine("ERROR(" + ex.GetType().FullName + ") " + ex.Message);
				_outStream = null;
                res = false;
			}

			if (res)
			{

				// Header records go out before _startTimestamp is set; they are marked with
				// uint.MaxValue, not a relative time.
				WriteModelInfoRecord();
				WriteTelemetryHeaders();
				// At this point, we start writing to the stream
				_startTimestamp = Convert.ToUInt32(SystemClock.UptimeMillis() / 10); 
				// The clock packet is timestamped 1 so it sorts just after the headers and before
				// data packets.
				WritePacketWithTimestamp(new RealTimeClockPacket().ToBytes(), 1);
			}
			return res;
		}

		// Stop session is stuff that is done at a transition, not just because the record was created
		public void StopSession()
		{
			if(_outStream != null)
			{
				_outStream.Flush();
				_outStream.Close();
			}
			_outStream = null;
		}

        public void WritePacket(byte[] packet)
        {
            // writing packets only flushes the stream, so no need to worry about them in StopSession
            // Timestamp format is a 32bit unsigned integer, counting 10mS intervals
			var timestamp = Convert.ToUInt32(SystemClock.UptimeMillis() / 10);
            // Unsigned subtraction; a packet at 123450 ticks with a start of 123400 gets timestamp
            // 50.
            WritePacketWithTimestamp(packet, timestamp - _startTimestamp);
		}

		private void WritePacketWithTimestamp(byte[] packet, uint timestamp)
		{
			try
			{
				lock (syncLock)
				{
                    if (_outStream != null)
                    {
                        // Each record is a 4-byte little-endian timestamp plus the raw packet,
                        // with no length prefix.
                        _outStream.Write(BitConverter.GetBytes(timestamp));
                        _outStream.Write(packet);
                        _outStream.Flush();
                    }
				}
			}
			catch
			{ }
		}

		private bool CreateLogFile()
        {
            // CreateNewFile throws if the downloads folder is missing; that is reported as false.
            try
            {
                return _logFile.CreateNewFile();
            }
            catch (Exception ex)
            {
                SollazaLogger.WriteLine("ERROR(" + ex.GetType().FullName + ") " + ex.Message);
                return false;
            }
        }

        private void WriteModelInfoRecord()
        {
            var model = _settings.CurrentModel;
           
            // UpdateRate is fixed at 10000 and BindType at 0 whatever the model holds.
            var packet = new TelemetryModelInfo
            {
                Number = model.ModelMatch,
                Type = (byte)model.BindingType,
                BindType = (byte)0,
                UpdateRate = 10000,
                Name = model.Name
            }.GetBytes();

            // uint.MaxValue marks a header record, not a data packet.
            WritePacketWithTimestamp(packet, uint.MaxValue);
		}

        private void WriteTelemetryHeaders()
        {
            try
            {
                var pktCollection = TelemetryPacketCollection.GetInstance();
                var latestPackets = pktCollection.LatestPackets;

                RawTelemetryPacket? pkt;
                // Headers are written only if an RPM packet has already been received this
                // session.
                if (latestPackets.TryGetValue(typeof(RawRpmPacket), out pkt)) {
                    var rpmHeader = MakeRPMLogHeader();
                    if (rpmHeader != null)
                    {
                        WritePacketWithTimestamp(rpmHeader, uint.MaxValue);
                    }
                    var escHeader = MakeESCLogHeader();
                    if (escHeader != null)
                    {
                        WritePacketWithTimestamp(escHeader, uint.MaxValue);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private byte[] MakeRPMLogHeader()
        {
            var builder = new SensorHeader();
            var pos = _settings.CurrentModel.RpmTelemetrySettings;
            // The value written as max RPM is twice the pole count.
            int maxEERPM = (int)_settings.CurrentModel.PoleCount * 2;
            int decimals = 1;
            
            builder.AddWord(126, 1);
            builder.AddWord(126, 1);
            builder.AddWord(maxEERPM, 1);
            builder.AddBool(pos.ShowOnDashboard);
            builder.AddWord(0, 1); //alarm limit is always 0
            builder.AddWord(0, 1);
            builder.AddDWord(decimals, 100);
            builder.AddDWord(pos.MinValue, 1f);
            builder.AddDWord(pos.MaxValue, 1f);
            builder.AddEmptyBytes(2);
            return builder.ToArray();
        }

        public byte[] MakeESCLogHeader()
        {
            var builder = new SensorHeader();
            int maxEERPM = (int)_settings.CurrentModel.PoleCount * 2;
            builder.AddWord(0X20, 1); // ESCMotorTemp
            builder.AddWord(0X20, 1); // ESCMotorTemp
            builder.AddWord(maxEERPM, 1); //motor max rpm is same as rpm max
            builder.AddBool(true); // disp on dash
            builder.AddWord(0, 1); //always 0 alarm limit
            builder.AddEmptyBytes(1);
            builder.AddWord(0, 1); //high temp is fixed at 0 
            builder.AddWord(0, 1); //low temp is fixed at 0 
            builder.AddEmptyBytes(1);
            builder.AddEmptyBytes(1);
            builder.AddDWord(9, 100); // decimals is always 9
            builder.AddDWord(100f, 100f); // maxTemp is always 100
            builder.AddDWord(4, 100); //Fahrenheit
            builder.AddDWord(60f, 10f);
            builder.AddDWord(60f, 10f);
            builder.AddDWord(1, 100);   // nomogram
            builder.AddEmptyBytes(2);
            return builder.ToArray();
        

        }

        private File GetLogFile()
        {
            if (_isAuto)
            {
                // auto logs go into an AutoLog subdirectory of the downloads directory
                var autoLogDir = System.IO.Path.Combine(PritaRen.Core.Globals.DownloadsPath, "AutoLog");
                try
                {
                    if (!System.IO.Directory.Exists(autoLogDir))
                    {
                        System.IO.Directory.CreateDirectory(autoLogDir);
                    }
                }
                catch (Exception)
                {
                    // If the subfolder cannot be made, auto logs fall back to the downloads root.
                    autoLogDir = PritaRen.Core.Globals.DownloadsPath;
                }
                return new File(autoLogDir, _fileName);
            }
            else
            {
                return new File(PritaRen.Core.Globals.DownloadsPath, _fileName);
            }
			
		}

        /** 
         * TelemetryModelInfo: inner class for building up the TLM byte struct.
         */
        // Helper class for building up TLM structs
        private class TelemetryModelInfo
        {
            /// <summary>
            /// Fixed 32-byte record; unset fields stay zero.
            /// </summary>
            private readonly byte[] _bytes = Enumerable.Repeat((byte)0, 32).ToArray();

            public byte Number { set { _bytes[Indexes.Number] = value; } }

            public byte Type { set { _bytes[Indexes.Type] = value; } }

            public byte BindType { set { _bytes[Indexes.BindType] = value; } }

            public byte Spare8 { set { _bytes[Indexes.Spare8] = value; } }

            public ushort UpdateRate
            {
                set
                {
                    var valBytes = BitConverter.GetBytes(value);
                    // Little-endian on Android, filling bytes 4 and 5.
                    Buffer.BlockCopy(valBytes, 0, _bytes, Indexes.UpdateRate, valBytes.Length);
                }
            }

            public string Name
            {
                set
                {
                    string truncatedValue;
                    // The name field is 26 bytes: short names are padded with NULs, longer ones
                    // cut to 25 characters plus a NUL.
                    if (value.Length < NameLength)
                        truncatedValue = value + new string('\0', NameLength - value.Length);
                    else
                        truncatedValue = new string(value.Take(NameLength - 1).ToArray()) + '\0';

                    // Non-ASCII characters become '?', one byte each, so the field is always 26
                    // bytes.
                    var valBytes = Encoding.ASCII.GetBytes(truncatedValue);
                    Buffer.BlockCopy(valBytes, 0, _bytes, Indexes.Name, valBytes.Length);
                }
            }

            public byte[] GetBytes()
            {
                return _bytes;
            }

            private static class Indexes
            {
                public const int Number = 0;
                public const int Type = 1;
                public const int BindType = 2;
                public const int Spare8 = 3;
                public const int UpdateRate = 4;
                public const int Name = 6;
            }

            private int NameLength { get { return _bytes.Length - Indexes.Name; } }
        }
    }
}
