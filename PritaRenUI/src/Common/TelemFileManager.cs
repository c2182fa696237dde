using System;
using System.ComponentModel;
using Android.OS;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Services;
using PritaRen.Core.Utilities;

namespace PritaRen.UI.Common
{

    // This is responsible for orchestrating the creation of telemetry log files and threads
    public class TelemFileManager : PropertyChangedRepeater
    {
        private readonly TelemetryLogger oLogger = TelemetryLogger.GetInstance();

		public event EventHandler<bool>? IsLoggingChanged;

        public TelemFileManager() : base()
        {
            // Services must be registered before this is built or Resolve fails.
            _settings = IoC.Resolve<SystemSettings>();
            _monitor = IoC.Resolve<MonitorStatus>();
			_modelManager = IoC.Resolve<ModelManager>();

            _monitor.TrimmerClicked += HandleTrimmerClicked;
            // These handlers are never removed, so the manager stays in use for as long as the
            // services keep it.
            _modelManager.ModelActivated += HandleModelChanged;

            // Make sure logging starts out stopped
            ResetLogging();
        }
     
		private void HandleTrimmerClicked(object? sender, ClickEventArgs? e)
        {
            // check to see if this was a click event or a click and hold event
            if (e.ClickType == ClickType.Regular)
            {
                var model = _settings.CurrentModel;
                // file logging is enabled for the active model
                if (model.TelemFileSettings.Enabled)
                {
                    //if the click comes from the direction selected by the model then respond to it
                    if (e.Trimmer == model.TelemFileSettings.TriggerOtfButton)
                    {
                        //check if logging has started - if it has then if one-time-logging is selected then it has finished already
                        if (IsLogging)
                        {
                            // In one-time mode a second click does nothing, so the session runs
                            // until the model changes.
                            if (!model.TelemFileSettings.OneTime)
                            {
                                //we havent finished logging so turn it off
                                Stop_Logging_Telemetry();
                            }
                        }
                        else
                        {
                            //start logging if it hasnt already started
                            Start_Logging_Telemetry();
                        }
                    }
                }
            }
        }
        
		public bool IsLogging { get; set; }

		private void HandleModelChanged(object? sender, EventArgs? e)
		{
		    ResetLogging();
		}

		private void ResetLogging()
		{
			Stop_Logging_Telemetry();
		}

        private string GetLoggingFileName()
        {
            var model = _settings.CurrentModel;
            // ".tlm" is always appended to the configured name, even if it already has an
            // extension.
            return model.TelemFileSettings.FileName + ".tlm";
        }

        private void Start_Logging_Telemetry()
        {
            //check for a telemetry connection
            if (!_monitor.TelemetryIsActive)
            {
                SollazaLogger.WriteLine("*** NOT Starting Logging: no telemetry");
                return;
            }

			// If we're already logging, do nothing...
			if (_logFile == null)
			{
                if (_settings.CurrentModel.TelemFileSettings.LogInputs)
                {
                    // Only made when input logging is on; LogInputsIfNeeded skips writing while it
                    // is null.
                    _txInput = new TxInputLogger();
                }
                //define filename to use
                var newFileName = GetLoggingFileName();

                SollazaLogger.WriteLine($"*** Starting Logging: File = {newFileName}");
                bool success = false;

				//create new telemetry logfile object
				_logFile = TelemetryLogFile.GenerateLogFile(newFileName, false);

                //attempt file creation / activation
                if (_logFile != null && _logFile.StartSession())
                {
					success = true;
				}

				//check if logging started successfully
				if (success)
                {
                    SollazaLogger.WriteLine("*** Log File Created Successfully");
                    //as telemetry comes in write that out as well
                    oLogger.PropertyChanged -= TelemetryLogger_PropertyChanged;
					oLogger.PropertyChanged += TelemetryLogger_PropertyChanged;

                    IsLogging = true;
                    IsLoggingChanged?.Invoke(this, IsLogging);
                }
                else
                {
                    SollazaLogger.WriteLine("*** Error occured creating Log File");
					IsLogging = false;
					// Closes a file that was made but whose session failed to open.
					_logFile?.StopSession();
                    _logFile = null;
                    _txInput = null;
                }
            }
        }

        private void Stop_Logging_Telemetry()
        {
            SollazaLogger.WriteLine($"*** Stopping Logging: File");
            // Unsubscribe comes before the stream closes so no late packet reaches a closed file.
            oLogger.PropertyChanged -= TelemetryLogger_PropertyChanged;
            _logFile?.StopSession();
			_logFile = null;
            _txInput = null;

            IsLogging = false;
			// Raised on every stop, including ResetLogging when nothing was being logged.
			IsLoggingChanged?.Invoke(this, IsLogging);
        }

        private void TelemetryLogger_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (sender != null && _logFile != null)
            {
                // The packet bytes come in as sender; a sender of another type makes this cast
                // throw.
                pktBytes = (byte[])sender;

                try
                {
                    _logFile.WritePacket(pktBytes);
                }
                catch(Exception ex)
                {
                    var msg = ex.Message;
                }
            }
        }
        #region Local Storage
        private MonitorStatus _monitor;
        private ModelManager _modelManager;
        private SystemSettings _settings;
		private TelemetryLogFile? _logFile = null;

        private TxInputLogger? _txInput = null;

        private byte[]? pktBytes;
        #endregion

		public void LogInputsIfNeeded()
		{
			try
			{
				// Both checks are needed: input packets are written only while a file is open and
				// input logging is on.
				if (_logFile != null && _txInput != null)
				{

					_txInput.ApplyRuntimeData(_monitor);
                    _logFile.WritePacket(_txInput.GetNextPacket());
				}
			}
			catch (Exception ex)
			{
				var debug = ex.Message;
			}

		}

    }

    
}
