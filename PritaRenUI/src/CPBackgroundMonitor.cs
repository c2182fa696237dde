/*
 * Bridges the native control-panel service to the UI monitor: Initialize waits for an ICPService
 * in the IoC container, registers three callbacks with it and stores the serial number, and
 * StartMonitoring then launches two long-running loops. One loop polls channel, switch, trim and
 * sequencer data about every 50 ms and pushes it into MonitorStatus; the other drains trim events
 * that the event callback queues. Other native events are copied out of their unmanaged payload
 * and handled on pool tasks. Telemetry packets are unmarshalled per type and forwarded with the
 * time since the previous packet, and forward-program replies are published through a static
 * observable. Initialize must run before StartMonitoring, since the loops use the service and
 * monitor that Initialize resolves.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using PritaRen.Core;
using PritaRen.Core.FwdPgm;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;
using PritaRen.Core.Models.Smart;
using PritaRen.Core.Services;
using PritaRen.Core.Telemetry;
using PritaRen.Core.Telemetry.RawPackets;
using PritaRen.Core.Utils;
using PritaRen.UI.Common;

namespace PritaRen.UI
{
  public class CPBackgroundMonitor : ICPBackgroundMonitor
  {
    private static int _instanceCount;  // Shared by all instances

    /// <summary>
    /// Static, so every instance publishes to and hands out the same stream; OnFwdPgmEvent feeds it
    /// from the native callback thread.
    /// </summary>
    private static readonly System.Reactive.Subjects.Subject<RawFwdPgmReturn> FwdPgmReturnPacketSubject =
      new System.Reactive.Subjects.Subject<RawFwdPgmReturn> ();
    
    /// <summary>
    /// Holds the most recent GPS location packet so a later status packet can be paired with it;
    /// static, so shared by all instances.
    /// </summary>
    private static RawGPSLOCPacket? _Last_GPS_Loc_Packet = null;
    private static RawGPSSTATPacket? _Last_GPS_Stat_Packet = null;
    
    ICPService? _cpService;

    MonitorStatus? _monitor;
    DriveModeManager? _dmManager;
    TelemFileManager? _telemFileMgr;
    
    private Task? _monitorThread;
    private Task? _eventThread;
    /// <summary>
    /// Time the last telemetry packet was handled; it starts far in the past and is the base for
    /// both the timeout check in HandleEventCallback and the elapsed milliseconds passed to
    /// telemetry handlers.
    /// </summary>
    private DateTime _lastTelemetryTimeStamp = Convert.ToDateTime ("01-Jan-2001");

    /// <summary>
    /// Seconds without telemetry after which HandleEventCallback marks telemetry inactive.
    /// </summary>
    private const int TELEM_TIMEOUT = 4;

    #region ICPBackgroundMonitorInterfaceMethods

    public ICPService Initialize ()
    {
      bool isRegistered = false;
      do
      {
        // Blocks the caller, checking every 50 ms, until other code registers ICPService; if that
        // never happens this call never returns.
        Task.Delay (50).Wait();
        isRegistered = IoC.IsRegistered (typeof(ICPService));
      } while (!isRegistered);

      _cpService = IoC.Resolve<ICPService> ();
      
      // Once the loops are running, a repeat call only refreshes _cpService and does not register
      // the callbacks again.
      if (IsRunning)
      {
        return _cpService;
      }
      
      _monitor = IoC.Resolve<MonitorStatus> ();
      _dmManager = IoC.Resolve<DriveModeManager> ();
      
      // Initialize the Syvania CP and register for event callbacks
      _cpService.Initialize (HandleEventCallback, HandleTelemetryCallback, OnFwdPgmEvent);

      // The serial number is read only when native initialization succeeded; otherwise
      // SystemSettings is left unchanged.
      if (_cpService.IsInitialized)
      {
        InitSerialNumber ();
      }
      
      return _cpService;
    }
   public bool IsRunning { get; private set; }

    /// <summary>
    /// The first call starts both tasks and later calls only increment the counter; the loops rely
    /// on Initialize having already set _cpService and _monitor.
    /// </summary>
    public void StartMonitoring ()
    {
      _instanceCount++;
      if (!IsRunning)
      {
        if (_telemFileMgr == null)
        {
          _telemFileMgr = IoC.Resolve<TelemFileManager> ();
        }

        // LongRunning hints the scheduler to give each endless loop its own thread instead of
        // holding a pool thread.
        _monitorThread = Task.Factory.StartNew (
          () => MonitorCPInputs (), TaskCreationOptions.LongRunning);
        
        _eventThread = Task.Factory.StartNew (
          () => MonitorTrimEvents (), TaskCreationOptions.LongRunning);

        IsRunning = true;
      }
    }
    #endregion

    private void InitSerialNumber ()
    {
      string serialNumber = _cpService.GetSerialNumber ();
      SystemSettings sysSettings = IoC.Resolve<SystemSettings> ();
      sysSettings.SerialNumber = serialNumber;
    }

    
    private void MonitorCPInputs ()
    {
      while (true)
      {
        try
        {
          bool isTxLocked = _cpService.isTransmitLocked ();
          bool isHibernateActive = _cpService.IsHibernateActive ();
          
          // Nothing is read while the panel is hibernating or transmit-locked; the loop still
          // sleeps and tries again.
          if (!isHibernateActive && !isTxLocked)
          {
            _cpService.UpdateChannelData ();
            _cpService.UpdateSwitchTrimData ();
            _monitor.SetServoValues (_cpService.GetAllChannelData ());
            _monitor.SetSwitchValues (_cpService.GetAllSwitchData ());
            _monitor.SetTrimValues (_cpService.GetAllTrimData ());
            _monitor.SetSequencerValues (_cpService.GetAllSequencerData ());
  
            // Each check does work only when MonitorStatus has raised the matching flag.
            CheckAndUpdateInputs ();
            CheckAndUpdateTrims ();
            CheckAndUpdateDM ();
            _telemFileMgr?.LogInputsIfNeeded ();
          }
            
          // Because the sleep is inside the try, a caught exception restarts the loop at once
          // without the 50 ms pause.
          Thread.Sleep (50);
        }
        catch (SG3CPApiException e)
        {
          SollazaLogger.WriteLine ("Exception caught while monitoring CP inputs: " + e.Message);
          
          // Only the invalid-controls error is tolerated; any other rethrow ends the loop and
          // faults _monitorThread, so polling stops while IsRunning stays true.
          if (e.Error != CPServiceError.SG3_ERR_CP_CONTROLS_INVALID)
          {
            // Rethrow
            throw;
          }
        }
      }
    }

    private void CheckAndUpdateDM ()
    {
      if (_monitor.DMUpdateNeeded)
      {
        // The flag is cleared before the mode is read, so a request raised in the meantime is kept
        // for the next cycle.
        _monitor.DMUpdateNeeded = false;
        var dmPos = (int)_dmManager.CurrentDriveMode;
        _monitor.SetDMPos (dmPos);
      }
    }

    private void CheckAndUpdateInputs ()
    {
      // The three auxiliary inputs are read on every cycle while InputValuesNeeded stays set; the
      // flag is not cleared here.
      if (_monitor.InputValuesNeeded)
      {
        var aux1 = _cpService.GetInputValue (ECPSIDS.SID_AUX1);
        var aux2 = _cpService.GetInputValue (ECPSIDS.SID_AUX2);
        var aux3 = _cpService.GetInputValue (ECPSIDS.SID_AUX3);

        _monitor.SetInputValues (aux1, aux2, aux3);
      }
    }

    private void CheckAndUpdateTrims ()
    {
      if (_monitor.TrimValuesUpdateNeeded)
      {
        // The service itself is passed so MonitorStatus can read the trim outputs it needs.
        _monitor.GetTrimOutputValues (_cpService);
      }
    }


    /// <summary>
    /// Runs on the native callback thread; each payload is read here, and anything handled later is
    /// first copied into a managed struct.
    /// </summary>
    private void HandleEventCallback (EEventId eventId, IntPtr payload)
    {
      if (_monitor != null && _monitor.TelemetryIsActive)
      {
        var currTs = DateTime.Now;

        var duration = currTs.Subtract (_lastTelemetryTimeStamp);
        // This is checked on every native event, not on a timer: for example, an event 5 s after
        // the last telemetry packet gives Seconds 5, which is at least 4, so telemetry is marked
        // inactive.
        if (duration.Seconds >= TELEM_TIMEOUT)
        {
          _monitor.SetTelemetryActivity (false);
        }
      }
      
      switch (eventId)
      {
        case EEventId.SG3_EVENT_DEBUG_MSG:
        {
          // A null payload is skipped; PtrToStringAuto reads up to the first null character.
          if (payload != IntPtr.Zero)
          {
            SollazaLogger.WriteLine (Marshal.PtrToStringAuto (payload));
          }
          break;
        }

        case EEventId.SG3_EVENT_PRIMARY_TRIM:
        {
          // Make a copy and deal with it on a separate task
          var tevt = Marshal.PtrToStructure<TrimEvent>(payload);
          
          // Queued rather than run on a task so that MonitorTrimEvents sees trims in arrival order
          // and can merge bursts; Set wakes that loop.
          _trimEventQ.Enqueue (tevt);

          _trimResetEvent.Set ();

          break;
        }

        
        case EEventId.SG3_EVENT_BUTTON:
        {
          var click = Marshal.PtrToStructure<ButtonEvent> (payload);
 
          // Fire-and-forget: exceptions in the handler are not observed here, and button events
          // may be handled out of order.
          _ = Task.Run (() => HandleButtonEvent (click));
          break;
        }
        
        case EEventId.SG3_EVENT_DRIVE_MODE_CHG:
        {
          var driveModeChg = Marshal.PtrToStructure<DriveModeEvent> (payload);
          _ = Task.Run (() => HandleDriveModeEvent (driveModeChg));
          break;
        }
        
        case EEventId.SG3_EVENT_CENTER_TRIM:
        {
          _ = Task.Run (() => _monitor.HandleCenterEvent ());
          break;
        }

        case EEventId.SG3_EVENT_POWER_BUTTON:
        {
          // This event's payload is not read; it is always reported as a press.
          var dblClkEvt = new PowerButtonEvent {ClickType = PwrClickType.Press};
          _ = Task.Run (() => HandlePowerButtonEvent (dblClkEvt));
        }
        break;

        case EEventId.SG3_EVENT_SHUTDOWN_CONFIG:
        {
          var pktType = Marshal.PtrToStructure<PowerButtonPkt> (payload);
          // A ClickType of 0 maps to Press and any other value maps to Release.
          var t = (pktType.ClickType == 0) ? PwrClickType.Press : PwrClickType.Release;
          PowerButtonEvent pwrEvt = new PowerButtonEvent {ClickType = t};
          _ = Task.Run (() => HandlePowerButtonEvent (pwrEvt));
        }
        break;

        // These ids are recognised and ignored here.
        case EEventId.SG3_EVENT_MSP:
        case EEventId.SG3_EVENT_POWER_STATE_CHG:
        case EEventId.SG3_EVENT_CP_HID:
        case EEventId.SG3_EVENT_TELEMETRY:
          break;

      }
    }
    
    /// <summary>
    /// Copies a fixed 16 bytes, so payload must point to at least that many readable bytes; the
    /// result is never null.
    /// </summary>
    private static byte[] TelemetryPayloadToByteArray (IntPtr payload)
    {
      int arrSize = 16;
      byte[] buffer = new byte[arrSize];
      Marshal.Copy (payload, buffer, 0, arrSize);
      return buffer;
    }


    /// <summary>
    /// Unswap the bytes for Windows
    /// </summary>
    /// <remarks>The Syvania software skips the 1st two bytes!</remarks>
    private static void UnSwapPacket (byte[] inBuf)
    {
      // For 16 bytes this swaps the pairs (2,3), (4,5) up to (14,15); bytes 0 and 1 stay put, and
      // for an odd length the last byte is left alone too.
      for (int i = 2; i < (inBuf.Length - 1); i += 2)
      {
        byte temp = inBuf[i];
        inBuf[i] = inBuf[i + 1];
        inBuf[i + 1] = temp;
      }
    }

    /// <summary>
    /// Parse failures are logged and swallowed, so subscribers never receive OnError and the
    /// subject stays usable.
    /// </summary>
    private static void OnFwdPgmEvent(IntPtr payload)
    {
      try
      {
        RawFwdPgmReturn r = RawFwdPgmReturn.ParsePacket(payload);
        FwdPgmReturnPacketSubject.OnNext(r);
      }
      catch (Exception e)
      {
        SollazaLogger.WriteLine($"ERROR parsing FwdPgm packet: {e}");
      }
    }

    public IObservable<RawFwdPgmReturn> GetFwdPgmObservable()
    {
      // AsObservable hides the Subject, so callers can subscribe but cannot push values.
      return FwdPgmReturnPacketSubject.AsObservable();
    }
    
    /// <summary>
    /// Runs on the native callback thread for every telemetry packet; the packet is logged, parsed
    /// into the current packet collection, then unmarshalled per type and passed to MonitorStatus.
    /// </summary>
    private void HandleTelemetryCallback (EEventId eventID, IntPtr payload)
    {
      try
      {
        // The swapped copy goes only to TelemetryLogger; the parser and the per-type structs below
        // read the original unmanaged payload.
        var buffer = TelemetryPayloadToByteArray (payload);
        if (buffer != null)
        {
          UnSwapPacket (buffer);
          TelemetryLogger.GetInstance().CurrentPacket = buffer;
          
         // Need to parse to raw but then pass to the specific update method.

          RawTelemetryPacket? pkt = TelemetryParser.ParsePacket (eventID, payload);
          // Location packets are only stored; a status packet is combined with the latest location
          // into one RawGPSPacket.
          if (pkt != null)
          {
            if (eventID == EEventId.SG3_EVENT_TELEM_GPS_STAT)
            {
              RawGPSSTATPacket gpsStatPacket = (RawGPSSTATPacket)pkt;

              // A status packet that arrives before any location packet exits the whole method, so
              // the switch, timestamp and activity updates are skipped for it.
              if (_Last_GPS_Loc_Packet == null)
              {
                return;
              }

              _Last_GPS_Stat_Packet = gpsStatPacket;
              
              // Need to create a GPS Packet from the 
              // previous location pkt and the current stat pkt to combine them together.
              TelemetryPacketCollection.GetInstance().CurrentPacket =
                new RawGPSPacket (_Last_GPS_Loc_Packet, _Last_GPS_Stat_Packet);
            }
            else if (eventID == EEventId.SG3_EVENT_TELEM_GPS_LOC)
            {
              _Last_GPS_Loc_Packet = (RawGPSLOCPacket)pkt;
            }
            else
            {
              TelemetryPacketCollection.GetInstance().CurrentPacket = pkt;
            }
          }


          // Computed before the timestamp is refreshed, so this is the gap since the previous
          // telemetry packet; for example, packets at 10.000 s and 10.250 s give 250.
          TimeSpan diff = DateTime.Now - _lastTelemetryTimeStamp;
          var elapsedMs = (long)diff.TotalMilliseconds;
          
          // The same numeric id is read as an ETelemetryId.
          switch ((ETelemetryId)eventID)
          {
            case ETelemetryId.TELEM_RPM:
            {
              TelemetryRpmEvent e = Marshal.PtrToStructure<TelemetryRpmEvent> (payload);
              TelemetryRpmData d = new TelemetryRpmData (e.FlightPackVolts, e.Microseconds, e.Temperature);
              _monitor.HandleTelemetryRpmEvent (d, elapsedMs);
              break;
            }

            case ETelemetryId.TELEM_TEXTGEN:
            {
              var e = Marshal.PtrToStructure<TelemetryTextGenEvent> (payload);
              _monitor.HandleTelemetryTextGenEvent(new TelemetryTextGenData { DeviceType = (int) e!.ID, DeviceAddress = (int) e.SecondaryID, packet = e.pkt });
              break;
            }

            case ETelemetryId.TELEM_AMPS:
            {
              TelemetryAmpsEvent e = Marshal.PtrToStructure<TelemetryAmpsEvent> (payload);
              TelemetryAmpsData d = new TelemetryAmpsData (e.current);
              _monitor.HandleTelemetryAmpsEvent (d);
              break;
            }
            
            case ETelemetryId.TELEM_ESC:
            {
              TelemetryEscEvent e = Marshal.PtrToStructure<TelemetryEscEvent>(payload);
              TelemetryEscData d = new TelemetryEscData (e.rpm, e.voltsInput, e.tempFET, e.currentMotor, e.tempBEC,
                e.voltsBEC, e.currentBEC, e.powerOut, e.throttle);
              _monitor.HandleTelemetryEscEvent (d, elapsedMs);
              break;
            }

            case ETelemetryId.TELEM_SMARTBATT:
            {
              var smartPacket = Marshal.PtrToStructure<RawSmartBatteryPacket> (payload);
              _monitor.HandleTelemetrySmartBattEvent((SmartBatteryPacket)smartPacket.ToTelemetryPacket (), elapsedMs);
              break;
            }

            case ETelemetryId.TELEM_GPS_LOC:
              // Only stored; it is reported once a status packet arrives.
              _Last_GPS_Loc_Packet = Marshal.PtrToStructure<RawGPSLOCPacket> (payload);
              break;

            case ETelemetryId.TELEM_GPS_STAT:
            {
              var gpsStatPacket = Marshal.PtrToStructure<RawGPSSTATPacket> (payload);

              // Without a stored location, the status packet is dropped.
              if (_Last_GPS_Loc_Packet != null)
              {
                _Last_GPS_Stat_Packet = gpsStatPacket;

                // Need to create a GPS Packet from the 
                // previous location pkt and the current stat pkt to combine them together.
                var rawGPSPkt =
                  new RawGPSPacket (_Last_GPS_Loc_Packet, _Last_GPS_Stat_Packet);
                _monitor.HandleTelemetryGpsEvent((GPSPacket)rawGPSPkt.ToTelemetryPacket(), elapsedMs);
              }
              break;
            }

            case ETelemetryId.TELEM_QOS:
            {
              TelemetryQosEvent e = Marshal.PtrToStructure<TelemetryQosEvent>(payload);
              TelemetryQosData d = new TelemetryQosData (e.ReceiverVoltage, e.F, e.H, e.A);
              _monitor.HandleTelemetryQosEvent (d);
              break;
            }

            // These types are known but not forwarded.
            case ETelemetryId.TELEM_NONE:
            case ETelemetryId.TELEM_POWERBOX:
            case ETelemetryId.TELEM_GFORCE:
            case ETelemetryId.TELEM_GYRO:
            case ETelemetryId.TELEM_ATTITUDE:
            case ETelemetryId.TELEM_USER_1:
            case ETelemetryId.TELEM_USER_2:
            case ETelemetryId.TELEM_USER_3:
            case ETelemetryId.TELEM_USER_4:
              break;

            default:
            {
              var evt = Marshal.PtrToStructure<TelemetryRawEvent> (payload);
              // Unknown ids are logged as one hex line: the id, the secondary id and the fourteen
              // bytes after them.
              SollazaLogger.Write ($"Unknown Telemetry({(int)(eventID):X2}): {evt!.ID:X2} {evt.SecondaryID:X2}");
              SollazaLogger.Write ($" {evt.Byte2:X2}");
              SollazaLogger.Write ($" {evt.Byte3:X2}");
              SollazaLogger.Write ($" {evt.Byte4:X2}");
              SollazaLogger.Write ($" {evt.Byte5:X2}");
              SollazaLogger.Write ($" {evt.Byte6:X2}");
              SollazaLogger.Write ($" {evt.Byte7:X2}");
              SollazaLogger.Write ($" {evt.Byte8:X2}");
              SollazaLogger.Write ($" {evt.Byte9:X2}");
              SollazaLogger.Write ($" {evt.Byte10:X2}");
              SollazaLogger.Write ($" {evt.Byte11:X2}");
              SollazaLogger.Write ($" {evt.Byte12:X2}");
              SollazaLogger.Write ($" {evt.Byte13:X2}");
              SollazaLogger.Write ($" {evt.Byte14:X2}");
              SollazaLogger.Write ($" {evt.Byte15:X2}\r\n");
              break;
            }
          }

          // Reached only when no exception occurred, so a failed packet neither refreshes the
          // timestamp nor marks telemetry active.
          _lastTelemetryTimeStamp = DateTime.Now;
          _monitor.SetTelemetryActivity (true);
        }
      }
      catch (Exception ex)
      {
        // Errors are logged with the event id in hex and are not rethrown into native code.
        SollazaLogger.WriteLine ($"Telem Exception({(int)eventID:X2}): " + ex.Message);
      }
    }

    /// <summary>
    /// Signalled by HandleEventCallback for each queued trim; it auto-resets, so several Sets
    /// before a wait wake the loop only once, which is why the loop drains the whole queue.
    /// </summary>
    AutoResetEvent _trimResetEvent = new AutoResetEvent (false);
    ConcurrentQueue<TrimEvent> _trimEventQ = new ConcurrentQueue<TrimEvent> ();
    
    /// <summary>
    /// Merges runs of events from the same switch and handles only the last value: for example, a
    /// queue of A=10, A=12, B=5 becomes HandleTrimEvent(A,12) then HandleTrimEvent(B,5). Events for
    /// one switch that are separated by another switch's event are each handled.
    /// </summary>
    private void MonitorTrimEvents ()
    {
      while (true)
      {
        _trimResetEvent.WaitOne ();
        
        while (_trimEventQ.TryDequeue (out var evt))
        {
          while (_trimEventQ.TryPeek (out var next))
          {
            if (next.SwitchID != evt.SwitchID)
            {
              break;
            }

            // Replaces evt with the newer event from the same switch.
            _trimEventQ.TryDequeue (out evt);
          }
          
          Trimmer trimmer = TrimmerMap.TrimmerFromDevID ((ECPSIDS)evt.SwitchID);
          
          _monitor.HandleTrimEvent (trimmer, evt.UpdatedValue);
        }
      }
    }
    
    
    private void HandleButtonEvent (ButtonEvent click)
    {
      Trimmer trimmer = TrimmerMap.TrimmerFromDevID ((ECPSIDS)click.SwitchID);
      _monitor.HandleCPButtonEvent (trimmer, click.Position);
    }

    private void HandleDriveModeEvent (DriveModeEvent driveModeChg)
    {
      // DriveModeManager reacts first, then the monitor gets the new mode as a drive-mode button
      // position.
      _dmManager.HandleDriveModeEvent ();
      Trimmer trimmer = Trimmer.DMode;
      
      _monitor.HandleCPButtonEvent (trimmer, (byte)driveModeChg.DriveMode);
    }


    private void HandlePowerButtonEvent (PowerButtonEvent evt)
    {
      _monitor.HandlePowerButtonEvent (evt.ClickType);
    }

  }
}
