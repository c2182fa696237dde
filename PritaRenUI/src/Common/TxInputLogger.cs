/*
 * Packs transmitter input state from a MonitorStatus into fixed 16-byte telemetry records and
 * hands them out alternately. ApplyRuntimeData rebuilds the digital switch word from trim and
 * switch positions and copies three analog inputs. GetNextPacket then serialises the digital
 * record and the analog-base record in turn, so both travel over repeated calls. DumpCurrent logs
 * the values last applied.
 */
using System;
using System.Collections.Generic;
using static PritaRen.Core.Globals;
using PritaRen.Core.Models;

namespace PritaRen.UI.Common
{
	internal class TeleDefs
    {
		//============================================================================================
		// the transmitter input digital device information
		//============================================================================================
		public const byte TELE_DEVICE_TXINPUTS = 122;
		/// <summary>
		/// Capture source codes. Each record's second byte carries one of them after the device
		/// byte.
		/// </summary>
		public const byte TELE_CAPTURE_DIGITAL = 0;
        public const byte TELE_CAPTURE_ANALOG_BASE = 1;
        public const byte TELE_CAPTURE_ANALOG_EXT = 2;
        public const byte TELE_CAPTURE_TOUCH = 3;

		/// <summary>
		/// Each switch owns a 2-bit field in the 64-bit swDigital word. The shifts step by 2, so 32
		/// fields fill bits 0 to 63.
		/// </summary>
		public const int TELE_MASK_SW_A_SHIFT = 0;
		public const int TELE_MASK_SW_B_SHIFT = 2;
		public const int TELE_MASK_SW_C_SHIFT = 4;
		public const int TELE_MASK_SW_D_SHIFT = 6;
		public const int TELE_MASK_SW_E_SHIFT = 8;
		public const int TELE_MASK_SW_F_SHIFT = 10;
		public const int TELE_MASK_SW_G_SHIFT = 12;
		public const int TELE_MASK_SW_H_SHIFT = 14;
		public const int TELE_MASK_SW_I_SHIFT = 16;
		public const int TELE_MASK_SW_J_SHIFT = 18;
		public const int TELE_MASK_SW_K_SHIFT = 20;
		public const int TELE_MASK_SW_L_SHIFT = 22;
		public const int TELE_MASK_SW_M_SHIFT = 24;
		public const int TELE_MASK_SW_N_SHIFT = 26;
		public const int TELE_MASK_SW_O_SHIFT = 28;
		public const int TELE_MASK_SW_P_SHIFT = 30;
		public const int TELE_MASK_SW_S_SHIFT = 32;
		public const int TELE_MASK_SW_T_SHIFT = 34;
		public const int TELE_MASK_SW_LTP_SHIFT = 36;
		public const int TELE_MASK_SW_RTP_SHIFT = 38;
		public const int TELE_MASK_SW_LST_SHIFT = 40;
		public const int TELE_MASK_SW_RST_SHIFT = 42;
		public const int TELE_MASK_SW_TRN_SHIFT = 44;
		public const int TELE_MASK_SW_CLR_SHIFT = 46;
		public const int TELE_MASK_SW_BCK_SHIFT = 48;
		public const int TELE_MASK_SW_ROL_SHIFT = 50;
		public const int TELE_MASK_SW_FNC_SHIFT = 52;
		public const int TELE_MASK_SW_LL_SHIFT = 54;
		public const int TELE_MASK_SW_RL_SHIFT = 56;
		public const int TELE_MASK_SW_RFU1_SHIFT = 58;
		public const int TELE_MASK_SW_RFU2_SHIFT = 60;
		public const int TELE_MASK_SW_RFU3_SHIFT = 62;

		/// <summary>
		/// Array indices with their own numbering, separate from the bit shifts above. SWITCH_I_IDX
		/// is 10, for example, while its bit field starts at 16.
		/// </summary>
		public const int SWITCH_A_IDX = 0;
		public const int SWITCH_B_IDX = 1;
		public const int SWITCH_C_IDX = 2;
		public const int SWITCH_D_IDX = 3;
		public const int SWITCH_E_IDX = 4;
		public const int SWITCH_F_IDX = 5;
		public const int SWITCH_G_IDX = 6;
		public const int SWITCH_H_IDX = 7;
		public const int LEFT_LEVER_BUTTON_IDX = 8;
		public const int RIGHT_LEVER_BUTTON_IDX = 9;
		public const int SWITCH_I_IDX = 10;
		public const int SWITCH_J_IDX = 11;
		public const int SWITCH_K_IDX = 12;
		public const int SWITCH_L_IDX = 13;
		public const int SWITCH_M_IDX = 14;
		public const int SWITCH_N_IDX = 15;
		public const int SWITCH_O_IDX = 16;
		public const int SWITCH_S_IDX = 16;
		public const int SWITCH_P_IDX = 17;
		public const int SWITCH_T_IDX = 17;
		public const int SWITCH_L_TIP_IDX = 18;
		public const int SWITCH_R_TIP_IDX = 19;
		public const int SWITCH_L_STICK_IDX = 20;
		public const int SWITCH_R_STICK_IDX = 21;

		/// <summary>
		/// Analog input indices, numbered from 0 independently of the switch indices.
		/// </summary>
		public const int THROTTLE_STICK_IDX = 0;
		public const int AILERON_STICK_IDX = 1;
		public const int ELEVATOR_STICK_IDX = 2;
		public const int RUDDER_STICK_IDX = 3;
		public const int LEFT_KNOB_IDX = 4;
		public const int RIGHT_KNOB_IDX = 5;
		public const int SLIDER_A_IDX = 6;
		public const int SLIDER_B_IDX = 7;
		public const int SLIDER_C_IDX = 8;
		public const int SLIDER_D_IDX = 9;
		public const int SLIDER_E_IDX = 10;
		public const int SLIDER_F_IDX = 11;
	}

	public class TxInputLogger
    {
		/// <summary>
		/// Selects the next record: 0 is digital and 1 is analog base. It starts at 0.
		/// </summary>
		private int _curPkt;

		/// <summary>
		/// Serialises to 16 bytes: device byte, source byte, 8 bytes of swDigital and 6 spare bytes
		/// that stay zero.
		/// </summary>
		public class STRU_TX_DIGITAL
		{
			protected byte identifier = TeleDefs.TELE_DEVICE_TXINPUTS;
			protected byte source = TeleDefs.TELE_CAPTURE_DIGITAL;
			public ulong swDigital;
			protected byte[] spare = new byte[6];

            /// <summary>
            /// BitConverter writes in the platform's byte order, which is little-endian when
            /// BitConverter.IsLittleEndian is true.
            /// </summary>
            public byte[] ToBytes()
            {
				List<byte> theList = new List<byte>() { identifier, source };
				theList.AddRange(BitConverter.GetBytes(swDigital));
				theList.AddRange(spare);
				return theList.ToArray();
            }
		}

		/// <summary>
		/// Serialises to 16 bytes: the two header bytes, then the seven 2-byte fields in
		/// declaration order.
		/// </summary>
		public class STRU_TX_ANALOG_B   // "b" for "base" (depricated, was all one and then broken into 2)
		{
			protected byte identifier = TeleDefs.TELE_DEVICE_TXINPUTS;
			protected byte source = TeleDefs.TELE_CAPTURE_ANALOG_BASE;
			public short knob_R;   	//1 Delivered as 1024 based (x5*1024/1000)
			public short stick_Thr;    //2
			public short stick_Ele;    //3
			public short stick_Ail;    //4
			public short stick_Rud;    //5
			public short slider_L;     //6
			public short slider_R;     //7

			public byte[] ToBytes()
            {
				List<byte> theList = new List<byte>() { identifier, source };
				theList.AddRange(BitConverter.GetBytes(knob_R));
				theList.AddRange(BitConverter.GetBytes(stick_Thr));
				theList.AddRange(BitConverter.GetBytes(stick_Ele));
				theList.AddRange(BitConverter.GetBytes(stick_Ail));
				theList.AddRange(BitConverter.GetBytes(stick_Rud));
				theList.AddRange(BitConverter.GetBytes(slider_L));
				theList.AddRange(BitConverter.GetBytes(slider_R));
				return theList.ToArray();
			}
		}

		/// <summary>
		/// Same 16-byte layout as the base record with source 2. Nothing in this class assigns the
		/// two trailing fields, so they serialise as zeros.
		/// </summary>
		public class STRU_TX_ANALOG_X   // "x" for "extra".
		{
			protected byte identifier = TeleDefs.TELE_DEVICE_TXINPUTS;
			protected byte source = TeleDefs.TELE_CAPTURE_ANALOG_EXT;
			public short pot_3;  		//1 Delivered as 1024 based (x5*1024/1000)
			public short pot_4;        //2
			public short pot_5;        //3
			public short pot_6;        //4
			public short knob_L;       //5
			protected short tbd_1;        //6
			protected short tbd_2;        //7

			public byte[] ToBytes()
			{
				List<byte> theList = new List<byte>() { identifier, source };
				theList.AddRange(BitConverter.GetBytes(pot_3));
				theList.AddRange(BitConverter.GetBytes(pot_4));
				theList.AddRange(BitConverter.GetBytes(pot_5));
				theList.AddRange(BitConverter.GetBytes(pot_6));
				theList.AddRange(BitConverter.GetBytes(knob_L));
				theList.AddRange(BitConverter.GetBytes(tbd_1));
				theList.AddRange(BitConverter.GetBytes(tbd_2));
				return theList.ToArray();
			}
		}


		/// <summary>
		/// Single records reused across calls. Each ApplyRuntimeData overwrites them in place.
		/// </summary>
		STRU_TX_DIGITAL _digital = new STRU_TX_DIGITAL();
		STRU_TX_ANALOG_B _analogBase = new STRU_TX_ANALOG_B();

		/// <summary>
		/// A null monitor leaves the previous values untouched. Every field must fit in 2 bits,
		/// since a value above 3 would OR into the neighbouring field.
		/// </summary>
		public void ApplyRuntimeData(MonitorStatus monitor)
        {
			if (monitor == null)
            {
				return;
            }
			// The word is rebuilt from zero on each call, so bits from earlier calls do not
			// linger.
			ulong sw = 0;

			// Trims 0 to 3 go to the A to D fields (shifts 0 to 6), and trims 4 and 5 go to F and
			// G (shifts 10 and 12). For example, TrimPos(0)=2 with SwitchPos(0)=1 gives 0x2 |
			// 0x100 = 0x102.
			sw |= (ulong)monitor.TrimPos(0);
			sw |= ((ulong)monitor.TrimPos(1)) << 2;
			sw |= ((ulong)monitor.TrimPos(2)) << 4;
			sw |= ((ulong)monitor.TrimPos(3)) << 6;
			sw |= ((ulong)monitor.TrimPos(4)) << 10;
			sw |= ((ulong)monitor.TrimPos(5)) << 12;

			// The five switch positions fill fields E, H, I, J and K, between the trim fields.
			sw |= ((ulong)monitor.SwitchPos(0)) << 8;		//E
			sw |= ((ulong)monitor.SwitchPos(1)) << 14;		//H
			sw |= ((ulong)monitor.SwitchPos(2)) << 16;		//I
			sw |= ((ulong)monitor.SwitchPos(3)) << 18;		//J
			sw |= ((ulong)monitor.SwitchPos(4)) << 20;		//K

			_digital.swDigital = sw;

			//Analog
			_analogBase.knob_R = monitor.KnobInput;
			_analogBase.stick_Thr = monitor.ThrottleInput;
			// Elevator, aileron and both sliders are reset to zero on every call.
			_analogBase.stick_Ele = 0;
			_analogBase.stick_Ail = 0;
			_analogBase.stick_Rud = monitor.SteeringInput;
			_analogBase.slider_L = 0;
			_analogBase.slider_R = 0;
		}

		/// <summary>
		/// Successive calls give digital, analog base, digital, and so on. The default label sends
		/// any unexpected _curPkt value to the digital branch, which also resets the sequence.
		/// </summary>
		public byte[] GetNextPacket()
        {
			switch (_curPkt)
            {
				default:
				case 0:
					byte[] tbl = _digital.ToBytes();
					_curPkt = 1;
					return tbl;

                case 1:
					byte[] tba = _analogBase.ToBytes();
					_curPkt = 0;
					return tba;
			}
        }

		public void DumpCurrent()
        {
			SollazaLogger.Write($"TxInputLogger:");
			// X8 pads to at least eight hex digits and prints wider values in full.
			SollazaLogger.Write($" Digital: 0x{_digital.swDigital:X8}");
			SollazaLogger.Write($" Analog:  ");
			SollazaLogger.Write($"{_analogBase.knob_R} ");
			SollazaLogger.Write($"{_analogBase.stick_Thr} ");
			SollazaLogger.Write($"{_analogBase.stick_Ele} ");
			SollazaLogger.Write($"{_analogBase.stick_Ail} ");
			SollazaLogger.Write($"{_analogBase.stick_Rud} ");
			SollazaLogger.Write($"{_analogBase.slider_L} ");
			SollazaLogger.WriteLine($"{_analogBase.slider_R}");
		}

		}
}
