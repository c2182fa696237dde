/*
 * Runs the phone side of a forward-programming session with a receiver. HandleFwdPgmEvent parses
 * packets from the background monitor's observable, updates the cached device info, the current
 * page and its field lines, answers each with an acknowledgement through FwdSimple, and posts
 * events to the Android main synchronization context. All outgoing session traffic goes through
 * FwdSimple onto one CP field. FwdSimple also drives the timers: every send other than reply 0x1F
 * rearms a one-second heartbeat, and reply 0x16 arms the out timer plus a 500 ms resend of that
 * message. Expiry of the out timer, or of the in timer while not Idle, ends the session through
 * Terminate, which resets UIState, the page and the session parent page. Timer callbacks run on
 * thread-pool threads, so the page, _navMsg and UIState are touched both from those threads and
 * from whatever thread the observable delivers on.
 */
using System;
using System.Linq;
using System.Threading;
using Android.App;
using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.Models;
using PritaRen.Core.FwdPgm;
using PritaRen.Core.Services;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace PritaRen.UI.FwdPgm
{
	// ===========================================================================================

	public class FwdPgmManager
	{
		/// <summary>
		/// Terminate sets Idle, and an INITACK or SESSIONACK reporting rxFwdProgVersion 16 or
		/// higher sets Connected; this class never assigns Aborted itself.
		/// </summary>
		public enum EUIState
		{
			Idle, Connected, Aborted
		}

		/// <summary>
		/// Page model for the current session: replaced wholesale on each NEWPAGE and by Terminate,
		/// then filled line by line by FIELDINFO and FIELDVALUE packets.
		/// </summary>
		private STRU_FWD_PAGE _fwdPage = new STRU_FWD_PAGE(); //page underneath CPSetupDevice2ChannelEdit  
		/// <summary>
		/// Every FwdSimple and FwdSimpleNoSession message is written to this group 0xB4, subgroup
		/// 0x02 field; SetRxCapabilities uses the 0x03 subgroup below.
		/// </summary>
		PritaRen.Core.CPComms.FieldDataX _fwdSimplefieldInfo = new() { GroupId = 0xB4, SubGroupId = 0x02 };
		PritaRen.Core.CPComms.FieldDataX _fwdRxCapsfieldInfo = new() { GroupId = 0xB4, SubGroupId = 0x03 };

		/// <summary>
		/// HandleInTimerExpire and the TERM case read this to decide whether there is a session to
		/// tear down; the public setter lets callers change it too.
		/// </summary>
		public EUIState UIState { get; set; }

		// --- Timers ------------------------------------------------------------------------------
		public const int CONNECT_TIMEOUT = 5000;
		/// <summary>
		/// PAGE_NAVIGATION_TIMEOUT is the out-timer period armed by every 0x16 send;
		/// INITIAL_NAV_TIMEOUT is the delay before that message is resent once.
		/// </summary>
		public const int PAGE_NAVIGATION_TIMEOUT = 3000;
		public const int INITIAL_NAV_TIMEOUT = 500;
		/// <summary>
		/// Receiver packets restart the in timer with IN_TIMEOUT, and HEART_TIMEOUT is the
		/// heartbeat period. OPEN_EDIT_TIMEOUT (100) also serves as a percentage scale in the
		/// CHANASSIGN_ACK endpoint math, so changing it changes those positions.
		/// </summary>
		public const int IN_TIMEOUT = 5000;
		public const int HEART_TIMEOUT = 1000;
		public const int OPEN_EDIT_TIMEOUT = 100;

		/// <summary>
		/// Each timer is created lazily as one-shot (period Infinite) and then reused; Change
		/// rearms or stops it.
		/// </summary>
		private System.Threading.Timer _outTimer;
		// Event handlers for CpSpSetup2ChannelEdit to do the timer-related stuff
		public event EventHandler InTimerExpired;
		public event EventHandler OutTimerExpired;

		private System.Threading.Timer _heartTimer;
		public event EventHandler HeartTimerExpired;

		private System.Threading.Timer _inTimer;

		private System.Threading.Timer _navTimer;
		/// <summary>
		/// Copy of the last 0x16 message still waiting for a page. The nav timer resends it once,
		/// and CancelOutTimer clears it.
		/// </summary>
		STRU_QUEMSG _navMsg;

		// --- CP BackgroundMonitor ----------------------------------------------------------------
		private IDisposable _fwdPgmSubscription;
		/// <summary>
		/// The page ID the session started under. The first NEWPAGE after start or after Terminate
		/// sets it; Terminate resets it to 0.
		/// </summary>
		private ushort _sessionParentPageID;

		public ushort SessionParentPageID => _sessionParentPageID;

		private STRU_FWD_INITACK _deviceInfo;

		public STRU_FWD_INITACK DeviceInfo => _deviceInfo;

		public int ReceiverType
		{
			get
			{
				if (_deviceInfo == null)
					return 0;

				// The receiver type is bits 8–15 of typeID, e.g. typeID 0x1234 gives 0x12. The
				// property returns 0 until an INITACK or SESSIONACK has arrived.
				int type = (_deviceInfo.typeID >> 8) & 0x0FF;
				return type;
			}
		}

		/// <summary>
		/// Set by SetRxCapabilities, or by a CAPABILITIES packet, in which case bit 31 is also set.
		/// </summary>
		public uint RxCapabilities { get; protected set; }

		/// <summary>
		/// RxCapabilitiesChanged is raised directly on the receiving thread; the other events here
		/// are posted to the Android main synchronization context.
		/// </summary>
		public event EventHandler<FwdPgmReturn> NewPageReceived;
		public event EventHandler<FwdPgmReturn> FieldInfoReceived;
		public event EventHandler<FwdPgmReturn> FieldValueUpdated;
		public event EventHandler<uint> RxCapabilitiesChanged;

		public event EventHandler ConnectionEstablished;
		public event EventHandler ConnectionTerminated;

		private ICPService _cp;
		SystemSettings _Settings;

		public FwdPgmManager()
		{
			// Services come from the global IoC container. The subscription is made here, so
			// packets can arrive as soon as it is in place.
			_cp = Globals.IoC.Resolve<ICPService>();
			_Settings = Globals.IoC.Resolve<SystemSettings>();
			RegisterFwdPgmHandler();
		}

		private void RegisterFwdPgmHandler()
		{
			var bg = Globals.IoC.Resolve<ICPBackgroundMonitor>();
			// Without a background monitor there is no subscription, and none of the packet-driven
			// events ever fire.
			if (bg != null)
			{
				var observable = bg.GetFwdPgmObservable();
				_fwdPgmSubscription = observable.Subscribe(HandleFwdPgmEvent);
			}
		}

		public STRU_FWD_PAGE Page => _fwdPage;

		// --- Timer functions  ------------------------------------------------------------------------
		// ********** OUT Timer *******************************************************

		public void UpdateOutTimer(int dueTime)
		{
			// Arms the out timer for dueTime and, whatever dueTime is, the nav resend timer for
			// INITIAL_NAV_TIMEOUT. FwdSimple calls this for each 0x16 send, and a NEWPAGE packet
			// stops both through CancelOutTimer.
			if (_outTimer == null)
			{
				_outTimer = new System.Threading.Timer(HandleOutTimerExpire, null, Timeout.Infinite, Timeout.Infinite);
			}

			_outTimer.Change(dueTime, Timeout.Infinite);

			// setup a re-send nav timer too
			if (_navTimer == null)
			{
				_navTimer = new System.Threading.Timer(HandleNavTimerExpire, null, Timeout.Infinite, Timeout.Infinite);
			}
			_navTimer.Change(INITIAL_NAV_TIMEOUT, Timeout.Infinite);
		}

		public void CancelOutTimer()
		{
			// _navMsg is cleared first so that a nav callback already running finds nothing to
			// resend.
			_navMsg = null;
			_outTimer?.Change(Timeout.Infinite, Timeout.Infinite);

			_navTimer?.Change(Timeout.Infinite, Timeout.Infinite);
		}

		private void HandleOutTimerExpire(object state)
		{
			// Runs on a timer thread when no page arrived in time. Terminate sends 0x1F twice and
			// resets state, then the timers stop and the UI is told on the main context.
			Terminate();

			CancelOutTimer();
			CancelHeartTimer();

			Android.App.Application.SynchronizationContext.Post(_ =>
			{
				OutTimerExpired?.Invoke(this, EventArgs.Empty);
			}, null);
		}

		private void HandleNavTimerExpire(object state)
		{
			SollazaLogger.WriteLine("Nav request timed out.  Resending");
			// Read once into a local because CancelOutTimer may null the field from another
			// thread. Trace: the send at 0 ms stores the copy. At 500 ms this resends it; since
			// _navMsg is set, FwdSimple clears it and rearms both timers. At 1000 ms this only
			// logs, and the out timer fires at 3500 ms unless a page has arrived.
			var navMsg = _navMsg;
			if (navMsg != null)
			{
				FwdSimple(navMsg.reply, navMsg.bytesUsed, navMsg.field1, navMsg.field2);
			}
		}


		// ********** IN Timer **********************************************************
		public void UpdateInTimer(int dueTime)
		{
			// One-shot inactivity timer that most receiver packets restart; on expiry it tears
			// down a session that is not Idle.
			if (_inTimer == null)
			{
				_inTimer = new System.Threading.Timer(HandleInTimerExpire, null, Timeout.Infinite, Timeout.Infinite);
			}

			_inTimer.Change(dueTime, Timeout.Infinite);
		}

		public void CancelInTimer()
		{
			_inTimer?.Change(Timeout.Infinite, Timeout.Infinite);
		}

		private void HandleInTimerExpire(object state)
		{
			// An expiry while Idle, such as the in timer rearmed after a TERM, just stops the
			// timer. Otherwise the receiver has gone quiet, so the session is torn down and
			// InTimerExpired is posted.
			if (UIState != EUIState.Idle)
			{
				Terminate();

				CancelOutTimer();
				CancelHeartTimer();

				Android.App.Application.SynchronizationContext.Post(_ =>
				{
					InTimerExpired?.Invoke(this, EventArgs.Empty);
				}, null);
			}
			else
			{
				CancelInTimer();
			}
		}

		// ********** Heart Timer ********************************************************


		public void UpdateHeartTimer(int dueTime)
		{
			// One-shot. FwdSimple calls this on every send except 0x1F, so the heartbeat fires
			// only after HEART_TIMEOUT passes without other traffic.
			if (_heartTimer == null)
			{
				_heartTimer = new System.Threading.Timer(HandleHeartTimerExpire, null, Timeout.Infinite, Timeout.Infinite);
			}

			_heartTimer.Change(dueTime, Timeout.Infinite);
		}

		public void CancelHeartTimer()
		{
			_heartTimer?.Change(Timeout.Infinite, Timeout.Infinite);
		}

		private void HandleHeartTimerExpire(object state)
		{
			// The heartbeat send goes through FwdSimple, which rearms this timer. Heartbeats
			// therefore repeat every HEART_TIMEOUT until a 0x1F send or CancelHeartTimer stops
			// them.
			FwdSimple(0, 4, 0, 0);

			Android.App.Application.SynchronizationContext.Post(_ =>
			{
				HeartTimerExpired?.Invoke(this, EventArgs.Empty);
			}, null);
		}

	    // --- End timer functions -------------------------------------------------------------

		public void Terminate()
		{
			// Both 0x1F sends cancel the heartbeat inside FwdSimple; stopping the out and in
			// timers is left to the caller. Resetting _sessionParentPageID lets the next NEWPAGE
			// choose a new session parent.
			FwdSimple(0x1F, 2, 0, 0);
			FwdSimple(0x1F, 2, 0, 0);

			_fwdPage = new STRU_FWD_PAGE();

			_sessionParentPageID = 0;

			UIState = EUIState.Idle;
		}

		// Convert cmd to string for debugging
		public string FwdtxCmdStr(byte cmdByte)
		{
			// Debug name for a transmit command byte; any byte not matched in the switch returns
			// UNKNOWN.
			string value = "UNKNOWN";
			FwdPgmTx.Cmd cmd = (FwdPgmTx.Cmd)cmdByte;
			switch (cmd)
			{
				case FwdPgmTx.Cmd.NOCMD:
					value = "NOCMD";
					break;
				case FwdPgmTx.Cmd.REQSES:
					value = "REQSES";
					break;
				case FwdPgmTx.Cmd.ACKSES:
					value = "ACKSES";
					break;
				case FwdPgmTx.Cmd.PRCVD:
					value = "PRCVD";
					break;
				case FwdPgmTx.Cmd.LRCVD:
					value = "LRCVD";
					break;
				case FwdPgmTx.Cmd.VRCVD:
					value = "VRCVD";
					break;
				case FwdPgmTx.Cmd.NAV:
					value = "NAV";
					break;
				case FwdPgmTx.Cmd.FV:
					value = "FV";
					break;
				case FwdPgmTx.Cmd.FV_REQ:
					value = "FV_REQ";
					break;
				case FwdPgmTx.Cmd.OE:
					value = "OE";
					break;
				case FwdPgmTx.Cmd.CE:
					value = "CE";
					break;
				case FwdPgmTx.Cmd.SET_TEXT:
					value = "SET_TEXT";
					break;
				case FwdPgmTx.Cmd.GET_HASH:
					value = "GET_HASH";
					break;
				case FwdPgmTx.Cmd.TERM:
					value = "TERM";
					break;
				case FwdPgmTx.Cmd.CASGN:
					value = "CASGN";
					break;
				case FwdPgmTx.Cmd.CABST:
					value = "CABST";
					break;
				case FwdPgmTx.Cmd.CSUBT:
					value = "CSUBT";
					break;
				case FwdPgmTx.Cmd.CTGAN:
					value = "CTGAN";
					break;
				case FwdPgmTx.Cmd.BULK_READY:
					value = "BULK_READY";
					break;
				case FwdPgmTx.Cmd.BULK_ACK:
					value = "BULK_ACK";
					break;
				case FwdPgmTx.Cmd.BULK_END:
					value = "BULK_END";
					break;
				case FwdPgmTx.Cmd.BULK_COMMENCE:
					value = "BULK_COMMENCE";
					break;
				case FwdPgmTx.Cmd.BULK_DATA:
					value = "BULK_DATA";
					break;
				case FwdPgmTx.Cmd.BULK_DONE:
					value = "BULK_END";
					break;
				case FwdPgmTx.Cmd.INTERNAL_TIMEOUT:
					value = "INTERNAL_TIMEOUT";
					break;
			}
			return value;
		}

		// --- Function to send FWD Pgm stuff if no session established yet
		public void FwdSimpleNoSession(byte reply, byte bytesUsed, ushort field1, ushort field2)
		{
			STRU_QUEMSG msg = new STRU_QUEMSG
			{
				reply = reply,
				bytesUsed = bytesUsed,
				field1 = field1,
				field2 = field2
			};

			// Unlike FwdSimple, this neither rearms the heartbeat nor arms the navigation timers,
			// so it suits traffic sent before a session exists.
			_cp.SetFieldNoResponse(_fwdSimplefieldInfo, msg);
		}

		// --- Function to send FWD Pgm stuff within an established session
		public void FwdSimple(byte reply, byte bytesUsed, ushort field1, ushort field2)
		{
			// Reset heartbeat unless we are trying to politely kill the session
			if (reply == 0x1F)
			{
				// Terminate relies on this: its 0x1F sends stop the heartbeat, so no heartbeat
				// follows a teardown.
				CancelHeartTimer();
			}
			else
			{
				UpdateHeartTimer(HEART_TIMEOUT);
			}

			STRU_QUEMSG msg = new STRU_QUEMSG
			{
				reply = reply,
				bytesUsed = bytesUsed,
				field1 = field1,
				field2 = field2
			};

			_cp.SetFieldNoResponse(_fwdSimplefieldInfo, msg);

			// A 0x16 send starts a navigation wait. The first one stores a copy for the nav timer
			// to resend; a second one before a page arrives, such as the resend from
			// HandleNavTimerExpire, clears it, so the stored copy is resent at most once. Either
			// way the out timer restarts at PAGE_NAVIGATION_TIMEOUT.
			if (reply == 0x16)
			{
				if (_navMsg == null)
				{
					_navMsg = new STRU_QUEMSG
					{
						reply = msg.reply,
						bytesUsed = msg.bytesUsed,
						field1 = msg.field1,
						field2 = msg.field2
					};
				}
				else
				{
					_navMsg = null;
				}
				UpdateOutTimer(PAGE_NAVIGATION_TIMEOUT);
			}
		}

		public void SetRxCapabilities(uint caps)
		{
			// The value is stored before it is sent on the 0xB4/0x03 field, so RxCapabilities
			// reflects what was last sent or received.
			RxCapabilities = caps;
			_cp.SetFieldNoResponse(_fwdRxCapsfieldInfo, RxCapabilities);
		}

		public void FwdSessionInfo(byte cmd)
		{
			ushort field1;
			field1 = (6 - 3) << 8; // Generic payload size (all but last 3 bytes for session confirmation code)
			// field1 = (3 << 8) | 20 = 0x0314. The caller's command byte, 0x12 from the ACK cases,
			// goes in reply with 6 bytes used.
			field1 |= 20;

			ushort field2 = 0;

			FwdSimple(cmd, 6, field1, field2);
		}

		// --- Function to find in field definition array of STRU_FWD_PAGE

		int IndexOf(ushort variableID)
		{
			// Linear search over the seven line slots. It returns the first slot whose variableID
			// matches, or -1, which the FIELDVALUE case treats as an unknown variable.
			int index = -1;

			for (int j = 0; j < 7; j++)
			{
				if (_fwdPage.line[j].variableID == variableID)
				{
					index = j;
					break;
				}
			}

			return index;
		}

		// --- Function to reverse endedness of 16-bit unsigned integers
		//     1. The x86 architecture is Little Endian, but ARM architecture can be either
		//     2. Unless we do this the VALUES will be interpreted incorrectly
		//     3. MobileCP is reading a structure containing 16bit values which assumes Big Endian   
		public ushort endian16(ushort value)
		{
			// Swaps the two bytes, e.g. 0x1234 becomes 0x3412. The shift promotes to int and the
			// cast drops the high bits, so the result is the same on any host byte order.
			ushort val = (ushort)(value << 8);
			value >>= 8;
			val |= value;

			return val;
		}

		protected short cps_linearInterpolation(int input, int x1, int y1, int x2, int y2)
		{
			// Computes y1 + (input - x1) * (y2 - y1) / (x2 - x1) with the product expanded out.
			// Integer division truncates toward zero, equal x1 and x2 give y1, and the result is
			// narrowed to short.
			int value = input * y2;
			value -= input * y1;

			value -= x1 * y2;
			value += x1 * y1;

			if (x1 != x2)
			{
				value /= x2 - x1;
			}
			else
			{
				value = 0;
			}

			value += y1;

			return (short)value;
		}

		// --- Function to scale Curve writes from MFG 0 - 4095 to -150 to +150 ----
		protected short mkFwdCurvePct(ushort curveData)
		{
			// Maps 0–4095 onto -150 to 150. For example, 0 gives -150; 2048 gives 614400 / 4095 =
			// 150, minus 150 = 0; and 4095 gives 150. The clamp below pulls inputs above 4095 back
			// to 150.
			short value = cps_linearInterpolation(curveData, 0, -150, 4095, 150);

			// Limit, curves must be -150 to +150
			if (value > 150)
			{
				value = 150;
			}
			else if (value < -150)
			{
				value = -150;
			}

			return value;
		}

		// --- Function to get next point on endpoint curve, discarding any points that are the same
		//     as the last in order to reduce the number of points sent to the receiver (factory tx)
		//     Presently no controller function equivalent as two points on same line result simply
		//     in a longer time to reach value.
		//     Symptom on controller is 120% will move the servo to 100% and wait until other
		//     function (AUX or Expo) kicks in to finish the move to 120% (adds ~10ms to move)

		private static byte fwdNextPoint(byte thisPoint, byte curvePoints, ushort[] curveX, ushort[] curveY)
		{
			// Returns the index after thisPoint, wrapping to 0 from the last point or from any
			// out-of-range index. Going forward it skips indices whose curveX and curveY entries
			// are equal, but never past the last point: with 7 points and equal pairs at 2 and 3,
			// thisPoint 1 yields 4.
			byte nxtPoint;

			// Handle wrap
			if (thisPoint == (curvePoints - 1))
			{
				nxtPoint = 0;
			}
			else if (thisPoint > (curvePoints - 1))
			{
				nxtPoint = 0;
			}
			else
			{
				nxtPoint = (byte)(thisPoint + 1);

				while (curveX[nxtPoint] == curveY[nxtPoint])
				{
					nxtPoint++;

					if (nxtPoint >= (curvePoints - 1))
					{
						nxtPoint = (byte)(curvePoints - 1);
						break;
					}
				}
			}

			return nxtPoint;
		}

		protected void getSurfaceMinMax(ref short minAxis, ref short maxAxis)
		{
			// Bypass mode forces both limits to 100. Otherwise each limit starts at -150 and is
			// raised to the largest Steering.Rate across all drive modes.
			if (_Settings.CurrentModel.CurrentDriveMode.Steering.RateOtfButton == Trimmer.BYPASS_MODE)
			{
				minAxis = maxAxis = 100;
				return;
			}

			minAxis = maxAxis = -150;

			foreach (var drive in _Settings.CurrentModel.DriveModes)
			{
				minAxis = (short)Math.Max(minAxis, drive.Steering.Rate);
				maxAxis = (short)Math.Max(maxAxis, drive.Steering.Rate);
			}
		}

		void HandleFwdPgmEvent(RawFwdPgmReturn evt)
		{
			// Packets that fail to parse are dropped without touching any timer. UI-facing events
			// below are posted to the main context.
			var value = FwdPgmParser.ParsePacket(evt);
			if (value == null)
				return;
			switch(value.fwdRx)
			{
				case FwdPgmRx.Cmd.FWDRX_NOCMD:
					// Keep-alive from the receiver: it only restarts the in timer.
					UpdateInTimer(IN_TIMEOUT);
					break;

				case FwdPgmRx.Cmd.FWDRX_INITACK:
					_deviceInfo = ((STRU_FWD_INITACK)value).Copy();
					// A receiver below version 16 still raises ConnectionEstablished, but UIState
					// is left unchanged, no session reply is sent and the in timer is not
					// restarted.
					if (_deviceInfo.rxFwdProgVersion >= 16)
					{
						UIState = EUIState.Connected; // Move on to Session Setup

						FwdSessionInfo(0x12);

						UpdateInTimer((IN_TIMEOUT));
					}
					Android.App.Application.SynchronizationContext.Post(_ =>
					{
						ConnectionEstablished?.Invoke(this, EventArgs.Empty);
					}, null);
					break;

				case FwdPgmRx.Cmd.FWDRX_SESSIONACK:
					// Handled like INITACK, including the cast to STRU_FWD_INITACK, but without
					// raising ConnectionEstablished.
					_deviceInfo = ((STRU_FWD_INITACK)value).Copy();
					if (_deviceInfo.rxFwdProgVersion >= 16)
					{
						UIState = EUIState.Connected;

						FwdSessionInfo(0x12);

						UpdateInTimer(IN_TIMEOUT);
					}
					break;

				case FwdPgmRx.Cmd.FWDRX_TERM:
					// A TERM while already Idle only stops timers; it sends no reply and raises no
					// event.
					if (UIState == EUIState.Idle)
					{
						CancelOutTimer();
						CancelHeartTimer();
						break;
					}

					// Terminate answers with two 0x1F sends and sets Idle. When the in timer
					// restarted below expires, HandleInTimerExpire therefore only stops it.
					Terminate();

					CancelOutTimer();
					CancelHeartTimer();

					UpdateInTimer(IN_TIMEOUT);

					Android.App.Application.SynchronizationContext.Post(_ =>
					{
						ConnectionTerminated?.Invoke(this, EventArgs.Empty);
					}, null);
					break;

				case FwdPgmRx.Cmd.FWDRX_NEWPAGE:
					var newPage = (STRU_FWD_NEWPAGE)value;
					// NAV RETURNS THE SAME THING TIME AND TIME AGAIN

					_fwdPage = new STRU_FWD_PAGE();
					// The previous page's lines are discarded; they are rebuilt from the FIELDINFO
					// packets that follow.
					_fwdPage.page = newPage.page;
					_fwdPage.pageTitleID = newPage.pageTitleID;
					_fwdPage.prevPageID = newPage.prevPageID;
					_fwdPage.nextPageID = newPage.nextPageID;
					_fwdPage.parentPageID = newPage.parentPageID;

					// Only the first page of a session sets the session parent: its parentPageID
					// if nonzero, else the page itself. For example, a first page 5 with parent 0
					// makes 5 the session parent.
					if (_sessionParentPageID == 0)
					{
						if (newPage.parentPageID != 0)
						{
							_sessionParentPageID = _fwdPage.parentPageID;
						}
						else
						{
							_sessionParentPageID = _fwdPage.page;
						}
					}
					_fwdPage.pageLines = 0;     // Updated when the field info packet arrives

					// Acknowledges the page, which also rearms the heartbeat. CancelOutTimer then
					// ends the navigation wait and drops the pending resend.
					FwdSimple((int)CP_FWDPGM_TORECVR.CMD_PRCVD, 4, _fwdPage.page, 0);

					UpdateInTimer(IN_TIMEOUT);

					CancelOutTimer();
					Android.App.Application.SynchronizationContext.Post(_ =>
					{
						NewPageReceived?.Invoke(this, newPage);
					}, null);

					break;

				case FwdPgmRx.Cmd.FWDRX_FIELDINFO:

					var fieldInfo = (STRU_FWD_FIELDINFO)value;
					// FIELDINFO for another page is neither stored nor acknowledged, though the in
					// timer still restarts.
					if (_fwdPage.page == fieldInfo.page)
					{
						// Only slots 0–6 exist. A larger pageLine is still acknowledged and
						// reported, but not stored.
						if (fieldInfo.pageLine < 7)
						{
							// Save line on which this variableID is contained
							var pageLine = fieldInfo.pageLine;
							if (pageLine >= _fwdPage.pageLines)
							{
								_fwdPage.pageLines = (byte)(pageLine + 1);
							}

							_fwdPage.line[pageLine].occupied = 1;
							// Mode byte: 0x80 is signed, 0x40 scroll and 0x20 on-exit, each stored
							// as 0 or 1. The units bits 0x1C are kept in place, not shifted down.
							_fwdPage.line[pageLine].modeSigned = (byte)((fieldInfo.mode & 0x80) != 0 ? 1 : 0);
							_fwdPage.line[pageLine].modeScroll = (byte)((fieldInfo.mode & 0x40) != 0 ? 1 : 0);
							_fwdPage.line[pageLine].modeOnExit = (byte)((fieldInfo.mode & 0x20) != 0 ? 1 : 0);

							_fwdPage.line[pageLine].modeUnits = (byte)(fieldInfo.mode & 0x1C);    // keep only units flags

							_fwdPage.line[pageLine].promptID = fieldInfo.promptID;
							_fwdPage.line[pageLine].variableID = fieldInfo.variableID;
							// Unsigned lines narrow the limits through ushort, so they are read as
							// unsigned 16-bit values.
							if (_fwdPage.line[pageLine].modeSigned == 1)
							{
								_fwdPage.line[pageLine].minValue = fieldInfo.minValue;
								_fwdPage.line[pageLine].maxValue = fieldInfo.maxValue;
							}
							else
							{
								_fwdPage.line[pageLine].minValue = (ushort)fieldInfo.minValue;
								_fwdPage.line[pageLine].maxValue = (ushort)fieldInfo.maxValue;
							}
							_fwdPage.line[pageLine].defaultValue = fieldInfo.defaultValue;
						}

						FwdSimple((int)CP_FWDPGM_TORECVR.CMD_LRCVD, 6, fieldInfo.page, fieldInfo.pageLine);
						Android.App.Application.SynchronizationContext.Post(_ =>
						{
							FieldInfoReceived?.Invoke(this, fieldInfo);
						}, null);
					}

					UpdateInTimer(IN_TIMEOUT);

					break;

				case FwdPgmRx.Cmd.FWDRX_FIELDVALUE:
					var fieldValue = (STRU_FWD_FIELDVALUE)value;
					// A value for another page or for an unknown variable is dropped silently,
					// with no acknowledgement and no in-timer restart.
					if (_fwdPage.page != fieldValue.page)
						break;
					int i = IndexOf(fieldValue.variableID);
					if (i < 0) 
						break;
					ushort iVariable = (ushort)i;
					int currentValue = fieldValue.currentValue;
					// Signed lines reinterpret the raw 16 bits as short, so 0xFFFF becomes -1
					// rather than 65535.
					if (_fwdPage.line[iVariable].modeSigned == 1)
					{
						currentValue = (short)fieldValue.currentValue;
					}
					_fwdPage.line[iVariable].currentValue = currentValue;

					FwdSimple((int)CP_FWDPGM_TORECVR.CMD_VRCVD, 6, fieldValue.page, fieldValue.variableID);
					Android.App.Application.SynchronizationContext.Post(_ =>
					{
						FieldValueUpdated?.Invoke(this, fieldValue);
					}, null);

					UpdateInTimer(IN_TIMEOUT);
					break;
				case FwdPgmRx.Cmd.FWDRX_CHANASSIGN_ACK:
					// pretty sure this has to do with polling the correct input based on the
					// servo being configured by the factory dongle

					uint requestMask;
					var csa = (STRU_FWD_CHANASSIGN_ACK)value;
					// From version 18 the request mask is four bytes, least significant first.
					// Older receivers get 11 (0x01 | 0x02 | 0x08): channel assignment, absolute
					// subtrim position and subtrim, per the comments below.
					if(_deviceInfo.rxFwdProgVersion >= 18)
					{
						requestMask = csa.requestMask[3];
						requestMask <<= 8;
						requestMask |= csa.requestMask[2];
						requestMask <<= 8;
						requestMask |= csa.requestMask[1];
						requestMask <<= 8;
						requestMask |= csa.requestMask[0];
					}
					else
					{
						requestMask = 11;
					}

					// With no matching channel the defaults below apply: -100 to 100 percent, no
					// subtrim and axis mask 0x10.
					var channel = _Settings.CurrentModel.GetChannel(csa.outputServo);
					// get servo endpoints
					ushort minDeg = 0;
					ushort maxDeg = 4095;
					short  minPct = -100;
					short maxPct = 100;
					short subTrim = 0;		

					ushort channelMask = 0x10;
					if(channel != null)
					{
						minPct = (short)-channel.LowPercent; //convert percentage to neg#
						maxPct = (short)channel.HighPercent;
						subTrim = (short)channel.SubtrimValue;
						channelMask = GetAxis(channel);
					}				

					ushort vh = 0;
					ushort vl = 0;
					// vx repeats the output servo number in both bytes, e.g. servo 3 gives 0x0303.
					// vy ends up as just channelMask, because shifting 0 changes nothing.
					ushort vx = (ushort)csa.outputServo;
					vx <<= 8;
					vx |= (ushort)csa.outputServo;
					ushort vy = 0;
					vy <<= 8;
					vy |= channelMask;

					if((requestMask & 0x01) != 0)
					{
						// Send channel assignment
						FwdSimple((int)CP_FWDPGM_TORECVR.CMD_CASGN, 6, vx, vy);
					}

					// Send endpoint curve
					if((requestMask & 0x04) != 0)
					{
						// Negative percents go out in two's complement, e.g. -100 is sent as
						// 0xFF9C.
						vh = (ushort)minPct;
						vl = (ushort)maxPct;
						FwdSimple((int)CP_FWDPGM_TORECVR.CMD_CTGAN, 6, vh, vl);
					}

					// Send subtrim absoluteposition
					if((requestMask & 0x02) != 0)
					{
						if (!(minDeg == 0 && maxDeg == 4095))
						{
							vh = PritaRen.Core.CPComms.ServoRangeMap.PulseTo2048(minDeg);
							vl = PritaRen.Core.CPComms.ServoRangeMap.PulseTo2048(maxDeg);
							FwdSimple((int)CP_FWDPGM_TORECVR.CMD_CABST, 6, vh, vl);
						}
						else
						{
							short minRate =0, maxRate =0;
							short minExpo = 0, maxExpo = 0;
							short minBrake=0, maxBrake=0;
							int minPos = 0, maxPos = 0;

							// Channels with none of the low three axis bits get the full 0–4095
							// range converted by PulseTo2048.
							if ((channelMask & 0x07)==0)
							{
								vh = PritaRen.Core.CPComms.ServoRangeMap.PulseTo2048(minDeg);
								vl = PritaRen.Core.CPComms.ServoRangeMap.PulseTo2048(maxDeg);
								FwdSimple((int)CP_FWDPGM_TORECVR.CMD_CABST, 6, vh, vl);
							}
							else
							{

								//CALCULATE ABSORED W/ CORRECT MIN/MAX
								if((channelMask & 0x01) != 0)
								{
									// getSurfaceMinMax fills each pair whose axis bit is set: 0x01
									// for rate, 0x02 for expo and 0x04 for brake.
									getSurfaceMinMax(ref minRate, ref maxRate);
								}
								if((channelMask & 0x02) != 0)
								{
									getSurfaceMinMax(ref minExpo, ref maxExpo);
								}
								if((channelMask & 0x04) != 0)
								{
									getSurfaceMinMax(ref minBrake, ref maxBrake);
								}

								// Produce same effect as deflection advantage,
								// (and what the recvr does when calculating display)

								if((channelMask & 0x01) != 0 && (channelMask & 0x02) != 0) //both steering and throttle curve tuning
								{
									// Both dual cases scale each value to 75 or 50 percent of its
									// percent-weighted size, convert to counts with 1364 / 100,
									// add a fixed offset from the endpoint percent and centre the
									// result on 2048.
									minRate = (short)(75 * minRate * minPct / 10000);
									maxRate = (short)(75 * maxRate * maxPct / 10000);
									minExpo = (short)(75 * minExpo * minPct / 10000);
									maxExpo = (short)(75 * maxExpo * maxPct / 10000);
									minPos = (minRate + minExpo);
									minPos *= 1364;
									minPos /= OPEN_EDIT_TIMEOUT;
									minPos += (30000 * minPct / 10000 * 2);
									minPos += 2048;
									maxPos = (maxRate + maxExpo);
									maxPos *= 1364;
									maxPos /= OPEN_EDIT_TIMEOUT;
									maxPos += (30000 * maxPct / 10000 * 2);
									maxPos += 2048;
								}
								else if((channelMask & 0x04) != 0 && (channelMask & 0x02) != 0) //both steering and brake curve tuning
								{
									minBrake = (short)(50 * minBrake * minPct / 10000);
									maxBrake = (short)(50 * maxBrake * maxPct / 10000);
									minExpo = (short)(50 * minExpo * minPct / 10000);
									maxExpo = (short)(50 * maxExpo * maxPct / 10000);
									minPos = (minExpo + minBrake);
									minPos *= 1364;
									minPos /= OPEN_EDIT_TIMEOUT;
									minPos += (20000 * minPct / 10000 * 2);
									minPos += 2048;
									maxPos = (maxExpo + maxBrake);
									maxPos *= 1364;
									maxPos /= OPEN_EDIT_TIMEOUT;
									maxPos += (20000 * maxPct / 10000 * 2);
									maxPos += 2048;
								}
								else //just a single curve
								{
									// Single-curve trace with brake only, bypass mode (both limits
									// 100) and endpoints -100 and 100: minBrake = 100 * 100 * -100
									// / 10000 = -100, so minPos = -100 * 1364 / 100 - 400 + 2048 =
									// 284; likewise maxPos = 1364 + 400 + 2048 = 3812.
									if((channelMask & 0x01) !=0)
									{
										minRate = (short)(OPEN_EDIT_TIMEOUT * minRate * minPct / 10000);
										maxRate = (short)(OPEN_EDIT_TIMEOUT * maxRate * maxPct / 10000);
										minPos += minRate;
										maxPos += maxRate;
									}
									if((channelMask & 0x02) != 0)
									{
										minExpo = (short)(OPEN_EDIT_TIMEOUT * minExpo * minPct / 10000);
										maxExpo = (short)(OPEN_EDIT_TIMEOUT * maxExpo * maxPct / 10000);
										minPos += minExpo;
										maxPos += maxExpo;
									}
									if((channelMask & 0x04) != 0)
									{
										minBrake = (short)(OPEN_EDIT_TIMEOUT * minBrake * minPct / 10000);
										maxBrake = (short)(OPEN_EDIT_TIMEOUT * maxBrake * maxPct / 10000);
										minPos += minBrake;
										maxPos += maxBrake;
									}
									minPos *= 1364;
									minPos /= OPEN_EDIT_TIMEOUT;
									minPos += (40000 * minPct / 10000);
									minPos += 2048;
									maxPos *= 1364;
									maxPos /= OPEN_EDIT_TIMEOUT;
									maxPos += (40000 * maxPct / 10000);
									maxPos += 2048;
								}
								// Subtrim shifts both ends, but only the low end is floored at 0
								// and only the high end is capped at 4095 before conversion.
								minPos += subTrim;
								if(minPos < 0)
								{
									minPos = 0;
								}
								maxPos += subTrim;
								if(maxPos > 4095)
								{
									maxPos = 4095;
								}

								vh = PritaRen.Core.CPComms.ServoRangeMap.PulseTo2048((ushort)minPos);
								vl = PritaRen.Core.CPComms.ServoRangeMap.PulseTo2048((ushort)maxPos);
								FwdSimple((int)CP_FWDPGM_TORECVR.CMD_CABST, 6, vh, vl);
							}
						}
					}

					// Send curve
					if((requestMask & 0x10) != 0)
					{
						uint nextIndex;

						// Seven evenly spaced x values over 0–4094; each is sent as one packed
						// 32-bit word.
						uint[] curveX = { 0, 682, 1365, 2047, 2729, 3412, 4094 };

						uint thisPoint = curveX[0];
						for(uint iterate=0; iterate < curveX.Length; iterate++)
						{
							thisPoint = iterate;
							nextIndex = iterate+1;
							if(nextIndex >= curveX.Length)
							{
								nextIndex = 0;
							}

							// Packing: bits 0–6 hold the point index and bits 7–13 the next index,
							// wrapping to 0 after the last. Bits 14–22 and 23–31 each take the low
							// 9 bits of the x value. For point 0 the word is 0x80, sent as halves
							// 0x8000 and 0x0000 after endian16.
							uint packedData = 0;
							packedData |= thisPoint & 0x7F;
							packedData |= (nextIndex << 7) & 16256;
							packedData |= (curveX[(int)thisPoint] << 14) & 8372224;
							packedData |= (curveX[(int)thisPoint] << 23) & 0xFF800000;

							FwdSimple((int)CP_FWDPGM_TORECVR.CMD_CCURV, 6, endian16((ushort)(packedData & 0x0000FFFF)), endian16((ushort)((packedData >> 16) & 0x0000FFFF)));
						}
					}

					// Send subtrim
					if((requestMask & 0x08) != 0)
					{
						// Subtrim goes out in two's complement with 4 bytes used, e.g. -5 is sent
						// as 0xFFFB.
						vh = (ushort)subTrim;
						vl = 0x00;
						FwdSimple((int)CP_FWDPGM_TORECVR.CMD_CSUBT, 4, vh, vl);
					}

					// Restarted after all the replies, whichever bits were requested.
					UpdateInTimer(IN_TIMEOUT);
					break;

				case FwdPgmRx.Cmd.FWDRX_CAPABILITIES:
					var csc = (STRU_FWD_RXCAPS)value;
					// Bit 31 is forced on, so a value stored from the receiver is never zero. The
					// bits tested below are only logged.
					RxCapabilities = csc.capabilities | 0x80000000;
					SollazaLogger.WriteLine($"fwdevt: FWDRX_CAPABILITIES: caps={RxCapabilities:X8}");
					if((RxCapabilities & 0x40) == 0x40)
					{
						SollazaLogger.WriteLine("  14 Chan OK ");
					}
					if((RxCapabilities & 0x80) == 0x80)
					{
						SollazaLogger.WriteLine("  Motorcycle ");
					}
					if((RxCapabilities & 0x100) == 0x100)
					{
						SollazaLogger.WriteLine("  Remote Shutdown ");
					}
					if((RxCapabilities & 0x200) == 0x200)
					{
						SollazaLogger.WriteLine("  Sleep ");
					}
					if((RxCapabilities & 0x400) == 0x400)
					{
						SollazaLogger.WriteLine("  TX Download ");
					}
					if((RxCapabilities & 0x800) == 0x800)
					{
						SollazaLogger.WriteLine("  Stunt ");
					}
					// The low six bits are logged as PWM Out, e.g. 0x3F gives 63.
					uint pwm7a = RxCapabilities & 0x3F;
					SollazaLogger.WriteLine($"  PWM Out = {pwm7a}");
					// Raised synchronously on this thread rather than posted, so handlers that
					// touch UI must marshal to the main thread themselves.
					RxCapabilitiesChanged?.Invoke(this, RxCapabilities);

					break;
			}
		}
	
		// Caller should ensure that this is the exact byte that the radio will read to determine its
		// channel. E.g. if you're setting a subtrim, make sure the channel number is masked off of the
		// GMS input.
		public ushort GetAxis(PritaRen.Core.Models.Channel servo)
		{
			// Builds the axis mask the receiver polls for this servo. Servo 0 gives 0x04 and servo
			// 1 gives 0x40; aux servos depend on their OTF button binding and the model's
			// dual-servo or dual-motor settings. Reverse bits are added afterwards.
			ushort channelMask = 0;

			// boat or special-purpose non-aux channel
			switch(servo.ServoNumber)
			{
					// process throttle
					case 0:
						channelMask |= 0x00000004;
						break;
					// process steering
					case 1:
						channelMask |= 0x00000040;
						break;
					// process all aux channels
					default:
						// When there are no aux settings, the mask stays 0 until the reverse step.
						var aux = _Settings.CurrentModel.GetAuxChannelSettings(servo.AuxChannelNumber);
						if(aux != null)
						{
							var an = aux.InputOtfButton;

							if(an == Trimmer.CURVETUNE)
							{
								channelMask |= 0x00000010;
							}
							// 3-position left switch binding
							else if((((int)an >= 2) && ((int)an <= 9)) || (((int)an >= 12) && ((int)an <= 15)))
							{
								// Buttons 2–9 and 12–15 count as a curve-tuned axis only when the
								// trimmer works in position mode.
								if(aux.TrimmerType == TrimmerBehavior.TRIMMER_POSITION)
								{
									channelMask |= 0x00000010;
								}
							}
							else
							{
								//dual gas and/or aws servos only use the poll from the main steering aux channel
								//dual electric motors only use the poll from the front motor aux channel
								if((_Settings.CurrentModel.GasDualServoSteering && (aux.AuxChannelNumber == _Settings.CurrentModel.GasDualSteeringServoAuxChannel)) ||
								(_Settings.CurrentModel.ElecAws && (aux.AuxChannelNumber == _Settings.CurrentModel.ElecAwsRearServoAuxChannel)))
								{
									channelMask |= 0x00000004;
								}
								if(_Settings.CurrentModel.DualElecMotors && (aux.AuxChannelNumber == _Settings.CurrentModel.DualFrontMotorAuxChannel))
								{
									channelMask |= 0x00000040;
								}
							}
						}
				break;
			}

			// Add reverse axis to any CPS
			if((servo.ServoNumber != 0 && servo.ReverseChannel) ||
			(servo.ServoNumber == 0 && !servo.ReverseChannel))
			{
				// Servo 0 counts as reversed when ReverseChannel is false, other servos when it is
				// true. For example, servo 0 not reversed yields 0x04 | 0x20 | 0x4000 = 0x4024,
				// while servo 1 reversed yields 0x40 | 0x20 = 0x60, because 0x40 lies outside the
				// low three bits.
				channelMask |= 0x00000020; //boats have boat reverse
				if((channelMask & 0x07) != 0) //basic channel masks, audio channels and boat reverse excluded
				{
					if((channelMask & 0x00000004) != 0) //if using throttle slope invert throttle curve tuning curve and trainer sub trim
					{
						channelMask |= 0x00004000;
					}
					if((channelMask & 0x00000002) != 0) //if using steering slope invert steering curve tuning curve
					{
						channelMask |= 0x00002000;
					}
					if((channelMask & 0x00000001) != 0) //if using rate slope invert rate curve tuning curve
					{
						channelMask |= 0x00001000;
					}
				}
			}                                   
			return channelMask;
		}
		
	};

	
}
