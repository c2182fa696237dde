/*
 * Turns numeric message ids into display strings. A caller passes an id, normally one of the int
 * constants below, and an Android Resources object to Message. Message first checks a process-wide
 * override dictionary that AddOverride fills. It then checks a fixed table from message id to
 * generated string-resource id, and resolves a hit there through Resources.GetString. An id found
 * in neither place, or a lookup that throws, yields the text "Field ID <id>", so no exception
 * leaves Message. An override beats the table entry for the same id and stays until the process
 * ends, because nothing in this class removes one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace PritaRen.UI.FwdPgm
{
    /// <summary>
    /// The class has no instance state. The constants are compile-time values. Both dictionaries
    /// are static fields, initialised once in declaration order the first time the type is touched.
    /// Because the ids are const, their numbers are copied into every assembly that uses them at
    /// build time. Changing a value here therefore reaches only code that is rebuilt afterwards.
    /// </summary>
    public static class FwdMsg
    {
        /// <summary>
        /// Id 0 maps to the FWDPGM_MSG_FWD_NONE resource. The same resource also backs ids 481, 532
        /// to 537 and 607, so Message gives all of those ids the same text as 0 unless one of them
        /// has an override.
        /// </summary>
        public const int MSG_FWD_NONE = 0;
        /// <summary>
        /// 32768 lies far above 639, the highest key in _MsgMap, so the table never matches it.
        /// Message returns whatever AddOverride stored for 32768, or "Field ID &lt;32768&gt;" if
        /// nothing was stored. It is a different id from MSG_FWD_FLIGHTMODE (71), which does have a
        /// table entry.
        /// </summary>
        public const int MSG_FWD_FLIGHT_MODE = 32768;
        /// <summary>
        /// 32769 is one above MSG_FWD_FLIGHT_MODE and is also absent from _MsgMap. Its text comes
        /// only from an override; otherwise Message returns "Field ID &lt;32769&gt;".
        /// </summary>
        public const int MSG_FWD_NUMBER_FM = 32769;
        /// <summary>
        /// 24576 is 0x6000 and is not a key of _MsgMap. Passing it to Message gives the override
        /// text, if one was stored, or the "Field ID" fallback.
        /// </summary>
        public const int FP_ID_AS6X_SW_ASSIGN = 24576;
        /// <summary>
        /// 65520 is 0xFFF0. ANDing a 16-bit id with it clears the low four bits and keeps the rest.
        /// As a result, every id from 31904 to 31919 reduces to the same value; for example, 31911
        /// &amp; 65520 = 31904.
        /// </summary>
        public const int FP_ID_PAGEID_AUXASSIGN_MASK = 65520;
        /// <summary>
        /// 31904 is 0x7CA0. Its low four bits are already zero, so masking it with
        /// FP_ID_PAGEID_AUXASSIGN_MASK leaves it unchanged. A masked id can therefore be compared
        /// directly with this value.
        /// </summary>
        public const int FP_ID_PAGEID_AUXASSIGN = 31904;
        /// <summary>
        /// 32767 is 0x7FFF, the largest positive 16-bit signed value, and one below
        /// MSG_FWD_FLIGHT_MODE. Like the other FP_ID values it has no _MsgMap entry. It is distinct
        /// from MSG_FWD_AUTOCONFIG (143), which is in the table.
        /// </summary>
        public const int FP_ID_AUTOCONFIG_START = 32767;
        /// <summary>
        /// Ids 1 to 44 are the MSG_FWD_TYPE_* names, numbered one apart with no gap. Each has its
        /// own _MsgMap entry, whose resource name is FWDPGM_ followed by the constant's name; for
        /// example, 1 maps to FWDPGM_MSG_FWD_TYPE_AR636. To add a type, use the next free number
        /// and add both the constant and the table entry, or Message falls back to "Field ID".
        /// </summary>
        public const int MSG_FWD_TYPE_AR636 = 1;
        public const int MSG_FWD_TYPE_AR6335 = 2;
        public const int MSG_FWD_TYPE_AS7410 = 3;
        public const int MSG_FWD_TYPE_AR7350 = 4;
        public const int MSG_FWD_TYPE_AR9350 = 5;
        public const int MSG_FWD_TYPE_AS1000 = 6;
        public const int MSG_FWD_TYPE_AS1100 = 7;
        public const int MSG_FWD_TYPE_SPM4649T = 8;
        public const int MSG_FWD_TYPE_AR6600T = 9;
        public const int MSG_FWD_TYPE_AR6270T = 10;
        public const int MSG_FWD_TYPE_AR8010T = 11;
        public const int MSG_FWD_TYPE_AR9030T = 12;
        public const int MSG_FWD_TYPE_AR9320T = 13;
        public const int MSG_FWD_TYPE_AR9130T = 14;
        public const int MSG_FWD_TYPE_AR12310T = 15;
        public const int MSG_FWD_TYPE_AR20310T = 16;
        public const int MSG_FWD_TYPE_AR410 = 17;
        public const int MSG_FWD_TYPE_AR620 = 18;
        public const int MSG_FWD_TYPE_SPM4650 = 19;
        public const int MSG_FWD_TYPE_SPM4651T = 20;
        public const int MSG_FWD_TYPE_AR637T = 21;
        public const int MSG_FWD_TYPE_AR637TA = 22;
        public const int MSG_FWD_TYPE_AR6610T = 23;
        public const int MSG_FWD_TYPE_FC6250HX = 24;
        public const int MSG_FWD_TYPE_AR630 = 25;
        public const int MSG_FWD_TYPE_AR8360T = 26;
        public const int MSG_FWD_TYPE_AR8020T = 27;
        public const int MSG_FWD_TYPE_AR10360T = 28;
        public const int MSG_FWD_TYPE_AR10100T = 29;
        public const int MSG_FWD_TYPE_AR631 = 30;
        public const int MSG_FWD_TYPE_SR6100AT = 31;
        public const int MSG_FWD_TYPE_SR6110AT = 32;
        public const int MSG_FWD_TYPE_SR6200A = 33;
        public const int MSG_FWD_TYPE_SR6300PM = 34;
        public const int MSG_FWD_TYPE_AR10400T = 35;
        public const int MSG_FWD_TYPE_AR10460T = 36;
        public const int MSG_FWD_TYPE_AR14400T = 37;
        public const int MSG_FWD_TYPE_AR14460T = 38;
        public const int MSG_FWD_TYPE_AR20400T = 39;
        public const int MSG_FWD_TYPE_AR20460T = 40;
        public const int MSG_FWD_TYPE_AS6420 = 41;
        public const int MSG_FWD_TYPE_AR10410T = 42;
        public const int MSG_FWD_TYPE_AR14410T = 43;
        public const int MSG_FWD_TYPE_AR20410T = 44;
        /// <summary>
        /// This constant has the value 40, the same as MSG_FWD_TYPE_AR20460T, and has no _MsgMap
        /// entry of its own. Message(resources, MSG_FWD_TYPE_LAST_DEFINED) therefore returns
        /// exactly the text for id 40.
        /// </summary>
        public const int MSG_FWD_TYPE_LAST_DEFINED = 40;
        /// <summary>
        /// Ids 45 to 63 are placeholders, yet each has its own resource in _MsgMap
        /// (FWDPGM_MSG_FWD_TYPE_TBD_45 and onward). Message resolves them through Resources like
        /// any other id instead of producing the "Field ID" fallback. The run ends at 63, so the
        /// label ids starting at 64 follow without a gap.
        /// </summary>
        public const int MSG_FWD_TYPE_TBD_45 = 45;
        public const int MSG_FWD_TYPE_TBD_46 = 46;
        public const int MSG_FWD_TYPE_TBD_47 = 47;
        public const int MSG_FWD_TYPE_TBD_48 = 48;
        public const int MSG_FWD_TYPE_TBD_49 = 49;
        public const int MSG_FWD_TYPE_TBD_50 = 50;
        public const int MSG_FWD_TYPE_TBD_51 = 51;
        public const int MSG_FWD_TYPE_TBD_52 = 52;
        public const int MSG_FWD_TYPE_TBD_53 = 53;
        public const int MSG_FWD_TYPE_TBD_54 = 54;
        public const int MSG_FWD_TYPE_TBD_55 = 55;
        public const int MSG_FWD_TYPE_TBD_56 = 56;
        public const int MSG_FWD_TYPE_TBD_57 = 57;
        public const int MSG_FWD_TYPE_TBD_58 = 58;
        public const int MSG_FWD_TYPE_TBD_59 = 59;
        public const int MSG_FWD_TYPE_TBD_60 = 60;
        public const int MSG_FWD_TYPE_TBD_61 = 61;
        public const int MSG_FWD_TYPE_TBD_62 = 62;
        public const int MSG_FWD_TYPE_TBD_63 = 63;
        /// <summary>
        /// From 64 on, the ids name field labels and prompts. They run one apart up to 639, and 215
        /// is the only number skipped. Each id in this run appears exactly once as a _MsgMap key. A
        /// new label must take an unused number: a second constant with a taken value would share
        /// that id's text. A second table entry with the same key would make the dictionary
        /// initialiser throw.
        /// </summary>
        public const int MSG_FWD_ROLL = 64;
        public const int MSG_FWD_PITCH = 65;
        public const int MSG_FWD_YAW = 66;
        /// <summary>
        /// 67 is a different id from MSG_FWD_S_GAIN (639) and from the gain-channel ids. Each
        /// resolves to its own resource, so choosing the wrong constant shows different text
        /// without any error.
        /// </summary>
        public const int MSG_FWD_GAIN = 67;
        public const int MSG_FWD_EXPONENTIAL = 68;
        public const int MSG_FWD_DIFFERENTIAL = 69;
        public const int MSG_FWD_PRIORITY = 70;
        /// <summary>
        /// 71 is a table entry resolved through Resources. MSG_FWD_FLIGHT_MODE is 32768 and has no
        /// table entry. Because the names differ only by an underscore, swapping them changes
        /// Message's result from resource text to override-or-fallback text.
        /// </summary>
        public const int MSG_FWD_FLIGHTMODE = 71;
        public const int MSG_FWD_SURFACESETUP = 72;
        public const int MSG_FWD_OUTPUTSETUP = 73;
        public const int MSG_FWD_FAILSAFE = 74;
        public const int MSG_FWD_MENU = 75;
        public const int MSG_FWD_PRESETFAILSAFE = 76;
        public const int MSG_FWD_VALUE = 77;
        public const int MSG_FWD_POSITION = 78;
        /// <summary>
        /// Unlike the RFU ids further on, 79 has a resource of its own, FWDPGM_MSG_FWD_TBD_79,
        /// rather than reusing FWDPGM_MSG_FWD_NONE. Its text can therefore differ from id 0's.
        /// </summary>
        public const int MSG_FWD_TBD_79 = 79;
        /// <summary>
        /// 80 heads a block in which MSG_FWD_OUTPUT_nn equals 80 + nn. For example, OUTPUT_01 is
        /// 81, OUTPUT_12 is 92 and OUTPUT_32 is 112. That gives 32 numbered outputs, each with its
        /// own resource, and the arithmetic holds only while the block stays contiguous.
        /// </summary>
        public const int MSG_FWD_OUTPUTS = 80;
        public const int MSG_FWD_OUTPUT_01 = 81;
        public const int MSG_FWD_OUTPUT_02 = 82;
        public const int MSG_FWD_OUTPUT_03 = 83;
        public const int MSG_FWD_OUTPUT_04 = 84;
        public const int MSG_FWD_OUTPUT_05 = 85;
        public const int MSG_FWD_OUTPUT_06 = 86;
        public const int MSG_FWD_OUTPUT_07 = 87;
        public const int MSG_FWD_OUTPUT_08 = 88;
        public const int MSG_FWD_OUTPUT_09 = 89;
        public const int MSG_FWD_OUTPUT_10 = 90;
        public const int MSG_FWD_OUTPUT_11 = 91;
        public const int MSG_FWD_OUTPUT_12 = 92;
        public const int MSG_FWD_OUTPUT_13 = 93;
        public const int MSG_FWD_OUTPUT_14 = 94;
        public const int MSG_FWD_OUTPUT_15 = 95;
        public const int MSG_FWD_OUTPUT_16 = 96;
        public const int MSG_FWD_OUTPUT_17 = 97;
        public const int MSG_FWD_OUTPUT_18 = 98;
        public const int MSG_FWD_OUTPUT_19 = 99;
        public const int MSG_FWD_OUTPUT_20 = 100;
        public const int MSG_FWD_OUTPUT_21 = 101;
        public const int MSG_FWD_OUTPUT_22 = 102;
        public const int MSG_FWD_OUTPUT_23 = 103;
        public const int MSG_FWD_OUTPUT_24 = 104;
        public const int MSG_FWD_OUTPUT_25 = 105;
        public const int MSG_FWD_OUTPUT_26 = 106;
        public const int MSG_FWD_OUTPUT_27 = 107;
        public const int MSG_FWD_OUTPUT_28 = 108;
        public const int MSG_FWD_OUTPUT_29 = 109;
        public const int MSG_FWD_OUTPUT_30 = 110;
        public const int MSG_FWD_OUTPUT_31 = 111;
        public const int MSG_FWD_OUTPUT_32 = 112;
        /// <summary>
        /// Numbering resumes at 113, directly after MSG_FWD_OUTPUT_32 (112). Inserting anything
        /// into the output block would push every later id up by one.
        /// </summary>
        public const int MSG_FWD_PROPORTIONAL = 113;
        public const int MSG_FWD_INTEGRAL = 114;
        public const int MSG_FWD_DERIVATIVE = 115;
        public const int MSG_FWD_AXIS = 116;
        public const int MSG_FWD_RATE_PID = 117;
        public const int MSG_FWD_ATTITUDE_PID = 118;
        public const int MSG_FWD_ABSOLUTE = 119;
        public const int MSG_FWD_FM_CHANNEL = 120;
        public const int MSG_FWD_EXPO_PLUS = 121;
        public const int MSG_FWD_EXPO_NEG = 122;
        public const int MSG_FWD_DR_PLUS = 123;
        public const int MSG_FWD_DR_NEG = 124;
        public const int MSG_FWD_REVERSE = 125;
        public const int MSG_FWD_RATE_GAIN = 126;
        public const int MSG_FWD_ATTITUDE_GAIN = 127;
        /// <summary>
        /// 128 is a single label, separate from the numbered ORIENTATION_LEVEL_1..5 (538 to 542)
        /// and ORIENTATION_NOSE_1..5 (543 to 547) ids. Each of those maps to its own resource.
        /// </summary>
        public const int MSG_FWD_ORIENTATION = 128;
        public const int MSG_FWD_RELATIVE = 129;
        public const int MSG_FWD_HEADING = 130;
        public const int MSG_FWD_SOURCE_CHANNEL = 131;
        public const int MSG_FWD_LINKED_OUTPUT = 132;
        public const int MSG_FWD_FRAME_RATE = 133;
        public const int MSG_FWD_SYSTEM_SETUP = 134;
        public const int MSG_FWD_FMODE_SETUP = 135;
        public const int MSG_FWD_ENABLED_FMODES = 136;
        /// <summary>
        /// 137 is one label, distinct from MSG_FWD_GAIN_CHANNEL_SELECT (173) and from the numbered
        /// MSG_FWD_GAIN_CHANNEL_1..10 (578 to 587). Only the numbered ones follow the 577 + n
        /// pattern.
        /// </summary>
        public const int MSG_FWD_GAIN_CHANNEL = 137;
        public const int MSG_FWD_GAIN_SENSITIVITY = 138;
        public const int MSG_FWD_PANIC = 139;
        public const int MSG_FWD_MIN_TRAVEL = 140;
        public const int MSG_FWD_MAX_TRAVEL = 141;
        public const int MSG_FWD_DELAY = 142;
        /// <summary>
        /// 143 is a table id resolved through Resources. It is unrelated in value to
        /// FP_ID_AUTOCONFIG_START (32767), which has no table entry.
        /// </summary>
        public const int MSG_FWD_AUTOCONFIG = 143;
        public const int MSG_FWD_APPLY = 144;
        public const int MSG_FWD_BEGIN = 145;
        public const int MSG_FWD_START = 146;
        public const int MSG_FWD_COMPLETE = 147;
        public const int MSG_FWD_DONE = 148;
        public const int MSG_FWD_SUCCESS = 149;
        public const int MSG_FWD_FAILED = 150;
        public const int MSG_FWD_FACTORY_RESET = 151;
        public const int MSG_FWD_LOAD_DEFAULTS = 152;
        public const int MSG_FWD_ADVANCED_SETUP = 153;
        public const int MSG_FWD_CAPTURE_FAILSAFES = 154;
        public const int MSG_FWD_CUSTOM = 155;
        public const int MSG_FWD_CUSTOM_FAILSAFE = 156;
        public const int MSG_FWD_SAVE_TO_SD = 157;
        public const int MSG_FWD_UPLOAD_FROM_SD = 158;
        public const int MSG_FWD_SAVE_SETTINGS = 159;
        public const int MSG_FWD_AND_RESTART_RX = 160;
        public const int MSG_FWD_XFER_ABORTED = 161;
        public const int MSG_FWD_INCOMPATIBLE_DATA = 162;
        public const int MSG_FWD_BASIC_GYRO = 163;
        public const int MSG_FWD_ADVANCED_GYRO = 164;
        public const int MSG_FWD_FIRST_TIME_SETUP = 165;
        /// <summary>
        /// 184 is a single label. It differs from MSG_FWD_OUTPUTS (80) and from the numbered
        /// MSG_FWD_OUTPUT_nn block (81 to 112), and each of them has its own resource.
        /// </summary>
        public const int MSG_FWD_REBOOTING_RX = 166;
        public const int MSG_FWD_FM_NOT_CFGD = 167;
        public const int MSG_FWD_AIRFRAME_TYPE = 168;
        public const int MSG_FWD_REFRESH_VALUES = 169;
        public const int MSG_FWD_CAPTURE_GAINS = 170;
        public const int MSG_FWD_EFFECTIVE_CAPTURED = 171;
        public const int MSG_FWD_GAINS_DISABLED = 172;
        public const int MSG_FWD_GAIN_CHANNEL_SELECT = 173;
        public const int MSG_FWD_DYNAMIC_GAIN = 174;
        public const int MSG_FWD_DYNAMIC = 175;
        public const int MSG_FWD_ON_THE_FLY = 176;
        public const int MSG_FWD_RESET_TO_FACTORY_DEFAULT = 177;
        public const int MSG_FWD_HOLD_STICKS_SW = 178;
        public const int MSG_FWD_IN_POSITION_FOR = 179;
        public const int MSG_FWD_DESIRED_FAILSAFE = 180;
        public const int MSG_FWD_RECEIVER_IS_REBOOTING = 181;
        public const int MSG_FWD_CONNECTION_MAY_BE_LOST = 182;
        public const int MSG_FWD_INPUT = 183;
        public const int MSG_FWD_OUTPUT = 184;
        public const int MSG_FWD_VTX_PROTOCOL = 185;
        public const int MSG_FWD_VOLTS_A = 186;
        public const int MSG_FWD_VOLTS_B = 187;
        public const int MSG_FWD_CHARGED_VOLTS_A = 188;
        public const int MSG_FWD_CHARGED_VOLTS_B = 189;
        public const int MSG_FWD_RESET_CAPACITY = 190;
        public const int MSG_FWD_CAPACITY_A_MAH = 191;
        public const int MSG_FWD_CAPACITY_B_MAH = 192;
        public const int MSG_FWD_AUTOMATIC_RESET = 193;
        public const int MSG_FWD_VOLT_CAP_RESET = 194;
        public const int MSG_FWD_CAPTURE_CHARGED_V = 195;
        public const int MSG_FWD_CAPTURE_V = 196;
        public const int MSG_FWD_POWERSAFE_TELEMETRY = 197;
        public const int MSG_FWD_STATUS = 198;
        public const int MSG_FWD_CALIBRATE_SENSOR = 199;
        public const int MSG_FWD_SENSOR_CALIBRATING = 200;
        public const int MSG_FWD_CALIBRATION_COMPLETE = 201;
        public const int MSG_FWD_SAFE_SETUP = 202;
        public const int MSG_FWD_OFFSETS = 203;
        public const int MSG_FWD_PILOT_AUTHORITY = 204;
        public const int MSG_FWD_CAPTURE_LEVEL = 205;
        public const int MSG_FWD_ATTENTION = 206;
        public const int MSG_FWD_TX_UPDT_REQD_1 = 207;
        public const int MSG_FWD_TX_UPDT_REQD_2 = 208;
        public const int MSG_FWD_RX_WILL_REBOOT = 209;
        public const int MSG_FWD_PANIC_SAFE_CHANNEL = 210;
        public const int MSG_FWD_SWASH_PLATE = 211;
        public const int MSG_FWD_DIRECT = 212;
        public const int MSG_FWD_AGILITY = 213;
        public const int MSG_FWD_STYLE = 214;
        /// <summary>
        /// The numbering jumps from 214 to 216. No constant and no _MsgMap key uses 215, so
        /// Message(resources, 215) returns "Field ID &lt;215&gt;" unless an override was added for
        /// it.
        /// </summary>
        public const int MSG_FWD_STOP = 216;
        public const int MSG_FWD_TRIM_FLIGHT = 217;
        public const int MSG_FWD_SAFE = 218;
        public const int MSG_FWD_STABILITY = 219;
        public const int MSG_FWD_DEG_PER_SEC = 220;
        public const int MSG_FWD_TAILROTOR = 221;
        public const int MSG_FWD_SETUP = 222;
        public const int MSG_FWD_AFR = 223;
        public const int MSG_FWD_COLLECTIVE = 224;
        public const int MSG_FWD_SUB_TRIM = 225;
        public const int MSG_FWD_PHASING = 226;
        public const int MSG_FWD_PRE_COMP = 227;
        public const int MSG_FWD_ERING = 228;
        public const int MSG_FWD_TYPE = 229;
        public const int MSG_FWD_TRAVEL = 230;
        public const int MSG_FWD_LEFT = 231;
        public const int MSG_FWD_RIGHT = 232;
        public const int MSG_FWD_FREQUENCY = 233;
        public const int MSG_FWD_FILTER = 234;
        public const int MSG_FWD_LPF = 235;
        public const int MSG_FWD_AVERAGE = 236;
        public const int MSG_FWD_COUNT = 237;
        public const int MSG_FWD_HZ = 238;
        public const int MSG_FWD_MODEL = 239;
        public const int MSG_FWD_SIZE = 240;
        public const int MSG_FWD_DEADBAND = 241;
        public const int MSG_FWD_GOVERNOR = 242;
        public const int MSG_FWD_RATIO = 243;
        public const int MSG_FWD_SOFT_START = 244;
        public const int MSG_FWD_AUTO_BAILOUT = 245;
        public const int MSG_FWD_DIRECTION = 246;
        public const int MSG_FWD_AS3000 = 247;
        public const int MSG_FWD_RX_SETTINGS = 248;
        public const int MSG_FWD_GYRO_SETTINGS = 249;
        public const int MSG_FWD_NOSEWHEEL = 250;
        public const int MSG_FWD_NOSEWHEEL_CHAN = 251;
        public const int MSG_FWD_GEAR_CHAN = 252;
        public const int MSG_FWD_RETRACT_CHAN = 253;
        public const int MSG_FWD_STICK_PRIORITY = 254;
        public const int MSG_FWD_INTEGRATED_STAB = 255;
        /// <summary>
        /// 256 to 261 are six consecutive parts, _1 to _6, each with its own resource; 262 to 267
        /// repeat the pattern for the SETUPAGAIN parts. Message returns one part per call, and no
        /// single id yields them joined. A caller needs each id from _1 to _6 in order to get the
        /// full set.
        /// </summary>
        public const int MSG_FWD_WARN_FLOWN_1 = 256;
        public const int MSG_FWD_WARN_FLOWN_2 = 257;
        public const int MSG_FWD_WARN_FLOWN_3 = 258;
        public const int MSG_FWD_WARN_FLOWN_4 = 259;
        public const int MSG_FWD_WARN_FLOWN_5 = 260;
        public const int MSG_FWD_WARN_FLOWN_6 = 261;
        public const int MSG_FWD_WARN_SETUPAGAIN_1 = 262;
        public const int MSG_FWD_WARN_SETUPAGAIN_2 = 263;
        public const int MSG_FWD_WARN_SETUPAGAIN_3 = 264;
        public const int MSG_FWD_WARN_SETUPAGAIN_4 = 265;
        public const int MSG_FWD_WARN_SETUPAGAIN_5 = 266;
        public const int MSG_FWD_WARN_SETUPAGAIN_6 = 267;
        /// <summary>
        /// 268 is the last label before the block of sensor names that starts at 269.
        /// </summary>
        public const int MSG_FWD_TELEMETRY = 268;
        /// <summary>
        /// 269 opens a 128-id block of TELESENSOR_* names. Wherever a name ends in two hex digits,
        /// those digits equal the id minus 269. NODATA is offset 0. The block ends with QOS at 396,
        /// which is 269 + 127.
        /// </summary>
        public const int MSG_FWD_TELESENSOR_NODATA = 269;
        public const int MSG_FWD_TELESENSOR_VOLTAGE = 270;
        public const int MSG_FWD_TELESENSOR_TEMP = 271;
        public const int MSG_FWD_TELESENSOR_AMPS = 272;
        /// <summary>
        /// Example of the hex rule: RSV_04 has suffix 0x04 = 4, and 269 + 4 = 273, its value.
        /// </summary>
        public const int MSG_FWD_TELESENSOR_RSV_04 = 273;
        public const int MSG_FWD_TELESENSOR_FC = 274;
        public const int MSG_FWD_TELESENSOR_RSV_06 = 275;
        public const int MSG_FWD_TELESENSOR_RSV_07 = 276;
        public const int MSG_FWD_TELESENSOR_RSV_08 = 277;
        public const int MSG_FWD_TELESENSOR_FWDPROG = 278;
        public const int MSG_FWD_TELESENSOR_POWERBOX = 279;
        public const int MSG_FWD_TELESENSOR_LAPTIMER = 280;
        public const int MSG_FWD_TELESENSOR_TEXTGEN = 281;
        public const int MSG_FWD_TELESENSOR_VTX = 282;
        /// <summary>
        /// UNAS_0E has suffix 0x0E = 14, and 269 + 14 = 283, its value. UNAS_0F and UNAS_10 follow
        /// at 284 and 285.
        /// </summary>
        public const int MSG_FWD_TELESENSOR_UNAS_0E = 283;
        public const int MSG_FWD_TELESENSOR_UNAS_0F = 284;
        public const int MSG_FWD_TELESENSOR_UNAS_10 = 285;
        public const int MSG_FWD_TELESENSOR_AIRSPEED = 286;
        public const int MSG_FWD_TELESENSOR_ALTITUDE = 287;
        public const int MSG_FWD_TELESENSOR_UNAS_13 = 288;
        public const int MSG_FWD_TELESENSOR_GMETER = 289;
        public const int MSG_FWD_TELESENSOR_TURBINE = 290;
        public const int MSG_FWD_TELESENSOR_GPSLOC = 291;
        public const int MSG_FWD_TELESENSOR_GPSSTAT = 292;
        public const int MSG_FWD_TELESENSOR_RX_MAH = 293;
        public const int MSG_FWD_TELESENSOR_TURBINE2 = 294;
        public const int MSG_FWD_TELESENSOR_GYRO = 295;
        public const int MSG_FWD_TELESENSOR_ATTMAG = 296;
        public const int MSG_FWD_TELESENSOR_TILT = 297;
        public const int MSG_FWD_TELESENSOR_UNAS_1D = 298;
        public const int MSG_FWD_TELESENSOR_AS6X = 299;
        public const int MSG_FWD_TELESENSOR_AS3X = 300;
        public const int MSG_FWD_TELESENSOR_ESC = 301;
        public const int MSG_FWD_TELESENSOR_UNAS_21 = 302;
        public const int MSG_FWD_TELESENSOR_FUEL = 303;
        public const int MSG_FWD_TELESENSOR_UNAS_23 = 304;
        public const int MSG_FWD_TELESENSOR_ALPHA6 = 305;
        public const int MSG_FWD_TELESENSOR_UNAS_25 = 306;
        public const int MSG_FWD_TELESENSOR_GPSBIN = 307;
        public const int MSG_FWD_TELESENSOR_UNAS_27 = 308;
        public const int MSG_FWD_TELESENSOR_UNAS_28 = 309;
        public const int MSG_FWD_TELESENSOR_UNAS_29 = 310;
        public const int MSG_FWD_TELESENSOR_UNAS_2A = 311;
        public const int MSG_FWD_TELESENSOR_UNAS_2B = 312;
        public const int MSG_FWD_TELESENSOR_UNAS_2C = 313;
        public const int MSG_FWD_TELESENSOR_UNAS_2D = 314;
        public const int MSG_FWD_TELESENSOR_UNAS_2E = 315;
        public const int MSG_FWD_TELESENSOR_UNAS_2F = 316;
        public const int MSG_FWD_TELESENSOR_UNAS_30 = 317;
        public const int MSG_FWD_TELESENSOR_UNAS_31 = 318;
        public const int MSG_FWD_TELESENSOR_UNAS_32 = 319;
        public const int MSG_FWD_TELESENSOR_UNAS_33 = 320;
        /// <summary>
        /// Descriptive names carry no hex digits, but the offset rule still holds. FP_MAH sits
        /// between UNAS_33 (320) and UNAS_35 (322), so its offset is 0x34 = 52, and 269 + 52 = 321.
        /// </summary>
        public const int MSG_FWD_TELESENSOR_FP_MAH = 321;
        public const int MSG_FWD_TELESENSOR_UNAS_35 = 322;
        public const int MSG_FWD_TELESENSOR_DIGAIR = 323;
        public const int MSG_FWD_TELESENSOR_UNAS_37 = 324;
        public const int MSG_FWD_TELESENSOR_STRAIN = 325;
        public const int MSG_FWD_TELESENSOR_UNAS_39 = 326;
        public const int MSG_FWD_TELESENSOR_LIPO_6 = 327;
        public const int MSG_FWD_TELESENSOR_UNAS_3B = 328;
        public const int MSG_FWD_TELESENSOR_UNAS_3C = 329;
        public const int MSG_FWD_TELESENSOR_UNAS_3D = 330;
        public const int MSG_FWD_TELESENSOR_UNAS_3E = 331;
        public const int MSG_FWD_TELESENSOR_LIPO_14 = 332;
        public const int MSG_FWD_TELESENSOR_VARIO = 333;
        public const int MSG_FWD_TELESENSOR_UNAS_41 = 334;
        public const int MSG_FWD_TELESENSOR_SMARTBATT = 335;
        public const int MSG_FWD_TELESENSOR_UNAS_43 = 336;
        public const int MSG_FWD_TELESENSOR_UNAS_44 = 337;
        public const int MSG_FWD_TELESENSOR_UNAS_45 = 338;
        public const int MSG_FWD_TELESENSOR_UNAS_46 = 339;
        public const int MSG_FWD_TELESENSOR_UNAS_47 = 340;
        public const int MSG_FWD_TELESENSOR_UNAS_48 = 341;
        public const int MSG_FWD_TELESENSOR_UNAS_49 = 342;
        public const int MSG_FWD_TELESENSOR_UNAS_4A = 343;
        public const int MSG_FWD_TELESENSOR_UNAS_4B = 344;
        public const int MSG_FWD_TELESENSOR_UNAS_4C = 345;
        public const int MSG_FWD_TELESENSOR_UNAS_4D = 346;
        public const int MSG_FWD_TELESENSOR_UNAS_4E = 347;
        public const int MSG_FWD_TELESENSOR_UNAS_4F = 348;
        public const int MSG_FWD_TELESENSOR_16SU = 349;
        public const int MSG_FWD_TELESENSOR_UNAS_51 = 350;
        public const int MSG_FWD_TELESENSOR_16SU32U = 351;
        public const int MSG_FWD_TELESENSOR_UNAS_53 = 352;
        public const int MSG_FWD_TELESENSOR_16SU32S = 353;
        public const int MSG_FWD_TELESENSOR_UNAS_55 = 354;
        public const int MSG_FWD_TELESENSOR_16U32SU = 355;
        public const int MSG_FWD_TELESENSOR_UNAS_57 = 356;
        public const int MSG_FWD_TELESENSOR_UNAS_58 = 357;
        public const int MSG_FWD_TELESENSOR_UNAS_59 = 358;
        public const int MSG_FWD_TELESENSOR_UNAS_5A = 359;
        public const int MSG_FWD_TELESENSOR_UNAS_5B = 360;
        public const int MSG_FWD_TELESENSOR_UNAS_5C = 361;
        public const int MSG_FWD_TELESENSOR_UNAS_5D = 362;
        public const int MSG_FWD_TELESENSOR_UNAS_5E = 363;
        public const int MSG_FWD_TELESENSOR_UNAS_5F = 364;
        public const int MSG_FWD_TELESENSOR_VSPEAK = 365;
        public const int MSG_FWD_TELESENSOR_SMOKEEL = 366;
        public const int MSG_FWD_TELESENSOR_UNAS_62 = 367;
        public const int MSG_FWD_TELESENSOR_UNAS_63 = 368;
        public const int MSG_FWD_TELESENSOR_UNAS_64 = 369;
        public const int MSG_FWD_TELESENSOR_UNAS_65 = 370;
        public const int MSG_FWD_TELESENSOR_UNAS_66 = 371;
        public const int MSG_FWD_TELESENSOR_UNAS_67 = 372;
        public const int MSG_FWD_TELESENSOR_RSV_68 = 373;
        public const int MSG_FWD_TELESENSOR_RSV_69 = 374;
        public const int MSG_FWD_TELESENSOR_RSV_6A = 375;
        public const int MSG_FWD_TELESENSOR_AHRS = 376;
        public const int MSG_FWD_TELESENSOR_RSV_6C = 377;
        public const int MSG_FWD_TELESENSOR_RSV_6D = 378;
        public const int MSG_FWD_TELESENSOR_RSV_6E = 379;
        public const int MSG_FWD_TELESENSOR_RSV_6F = 380;
        public const int MSG_FWD_TELESENSOR_RSV_70 = 381;
        public const int MSG_FWD_TELESENSOR_UNAS_71 = 382;
        public const int MSG_FWD_TELESENSOR_UNAS_72 = 383;
        public const int MSG_FWD_TELESENSOR_UNAS_73 = 384;
        public const int MSG_FWD_TELESENSOR_UNAS_74 = 385;
        public const int MSG_FWD_TELESENSOR_UNAS_75 = 386;
        public const int MSG_FWD_TELESENSOR_UNAS_76 = 387;
        public const int MSG_FWD_TELESENSOR_UNAS_77 = 388;
        public const int MSG_FWD_TELESENSOR_UNAS_78 = 389;
        public const int MSG_FWD_TELESENSOR_UNAS_79 = 390;
        public const int MSG_FWD_TELESENSOR_UNAS_7A = 391;
        public const int MSG_FWD_TELESENSOR_ALT_ZERO = 392;
        public const int MSG_FWD_TELESENSOR_RTC = 393;
        public const int MSG_FWD_TELESENSOR_FRAME = 394;
        public const int MSG_FWD_TELESENSOR_RPM = 395;
        /// <summary>
        /// 396 is 269 + 127 (0x7F), the last id of the sensor block. Any new sensor name would need
        /// a number outside 269 to 396, because every id in that range is taken.
        /// </summary>
        public const int MSG_FWD_TELESENSOR_QOS = 396;
        /// <summary>
        /// Label numbering continues at 397, right after the sensor block.
        /// </summary>
        public const int MSG_FWD_RETRACT_POSITION = 397;
        public const int MSG_FWD_LANDING_GEAR = 398;
        public const int MSG_FWD_LEARN_TRAVEL = 399;
        public const int MSG_FWD_RELEARN_TRAVEL_REV = 400;
        public const int MSG_FWD_LEARN_TRAVEL_WARN1 = 401;
        public const int MSG_FWD_LEARN_TRAVEL_WARN2 = 402;
        public const int MSG_FWD_LEARN_TRAVEL_WARN3 = 403;
        public const int MSG_FWD_LEARN_TRAVEL_WARN4 = 404;
        public const int MSG_FWD_LEARN_TRAVEL_WARN5 = 405;
        public const int MSG_FWD_HEADING_WINDOW = 406;
        public const int MSG_FWD_EXTEND_DELAY = 407;
        public const int MSG_FWD_BAUDRATE = 408;
        public const int MSG_FWD_SRXL_SETTINGS = 409;
        public const int MSG_FWD_SIGNAL_QUALITY = 410;
        public const int MSG_FWD_RSSI_UNITS = 411;
        public const int MSG_FWD_ENTER_BIND = 412;
        public const int MSG_FWD_DREXPO = 413;
        public const int MSG_FWD_SURFACE_SETTINGS = 414;
        public const int MSG_FWD_MIN_ABSTRAVEL = 415;
        public const int MSG_FWD_MAX_ABSTRAVEL = 416;
        public const int MSG_FWD_AXIS_WEIGHT = 417;
        public const int MSG_FWD_MIXES = 418;
        public const int MSG_FWD_MIX_NORMAL = 419;
        public const int MSG_FWD_MIX_POINT = 420;
        public const int MSG_FWD_MASTER_CH = 421;
        public const int MSG_FWD_SLAVE_CH = 422;
        public const int MSG_FWD_TARGET_CH = 423;
        public const int MSG_FWD_RATE_NEG = 424;
        public const int MSG_FWD_RATE_POS = 425;
        public const int MSG_FWD_OFFSET = 426;
        public const int MSG_FWD_INCLUDE_MASTER_TRIM = 427;
        public const int MSG_FWD_SWITCH = 428;
        public const int MSG_FWD_CONDITION = 429;
        public const int MSG_FWD_ONLY_WHEN_SAFE = 430;
        /// <summary>
        /// MSG_FWD_Xn equals 430 + n and MSG_FWD_Yn equals 440 + n, so X1 is 431, X10 is 440 and Y1
        /// is 441. The two runs meet without overlapping, and Y10 ends at 450, just below
        /// MSG_FWD_MIX_01.
        /// </summary>
        public const int MSG_FWD_X1 = 431;
        public const int MSG_FWD_X2 = 432;
        public const int MSG_FWD_X3 = 433;
        public const int MSG_FWD_X4 = 434;
        public const int MSG_FWD_X5 = 435;
        public const int MSG_FWD_X6 = 436;
        public const int MSG_FWD_X7 = 437;
        public const int MSG_FWD_X8 = 438;
        public const int MSG_FWD_X9 = 439;
        public const int MSG_FWD_X10 = 440;
        public const int MSG_FWD_Y1 = 441;
        public const int MSG_FWD_Y2 = 442;
        public const int MSG_FWD_Y3 = 443;
        public const int MSG_FWD_Y4 = 444;
        public const int MSG_FWD_Y5 = 445;
        public const int MSG_FWD_Y6 = 446;
        public const int MSG_FWD_Y7 = 447;
        public const int MSG_FWD_Y8 = 448;
        public const int MSG_FWD_Y9 = 449;
        public const int MSG_FWD_Y10 = 450;
        /// <summary>
        /// MSG_FWD_MIX_nn equals 450 + nn. For example, MIX_01 is 451 and MIX_20 is 470, giving
        /// twenty ids, each with its own resource.
        /// </summary>
        public const int MSG_FWD_MIX_01 = 451;
        public const int MSG_FWD_MIX_02 = 452;
        public const int MSG_FWD_MIX_03 = 453;
        public const int MSG_FWD_MIX_04 = 454;
        public const int MSG_FWD_MIX_05 = 455;
        public const int MSG_FWD_MIX_06 = 456;
        public const int MSG_FWD_MIX_07 = 457;
        public const int MSG_FWD_MIX_08 = 458;
        public const int MSG_FWD_MIX_09 = 459;
        public const int MSG_FWD_MIX_10 = 460;
        public const int MSG_FWD_MIX_11 = 461;
        public const int MSG_FWD_MIX_12 = 462;
        public const int MSG_FWD_MIX_13 = 463;
        public const int MSG_FWD_MIX_14 = 464;
        public const int MSG_FWD_MIX_15 = 465;
        public const int MSG_FWD_MIX_16 = 466;
        public const int MSG_FWD_MIX_17 = 467;
        public const int MSG_FWD_MIX_18 = 468;
        public const int MSG_FWD_MIX_19 = 469;
        public const int MSG_FWD_MIX_20 = 470;
        public const int MSG_FWD_SAFE_SEL_CHAN = 471;
        public const int MSG_FWD_ADV_AS3X = 472;
        public const int MSG_FWD_ADV_RATE = 473;
        public const int MSG_FWD_ADV_SAFE = 474;
        public const int MSG_FWD_ADV_ATTITUDE = 475;
        /// <summary>
        /// 476 is one of several AS3X-named ids, alongside MSG_FWD_ADV_AS3X (472),
        /// MSG_FWD_AS3X_SETTINGS (477), MSG_FWD_AS3X_GAINS (478) and MSG_FWD_TELESENSOR_AS3X (300).
        /// Each has its own resource, so they are not interchangeable.
        /// </summary>
        public const int MSG_FWD_AS3X = 476;
        public const int MSG_FWD_AS3X_SETTINGS = 477;
        public const int MSG_FWD_AS3X_GAINS = 478;
        public const int MSG_FWD_RATE_SETTINGS = 479;
        public const int MSG_FWD_RATE_GAINS = 480;
        /// <summary>
        /// The _MsgMap entry for 481 points at FWDPGM_MSG_FWD_NONE, not at a resource named after
        /// this constant. Message therefore returns the same text for 481 as for id 0.
        /// </summary>
        public const int MSG_FWD_RFU = 481;
        public const int MSG_FWD_SAFE_SETTINGS = 482;
        public const int MSG_FWD_SAFE_GAINS = 483;
        public const int MSG_FWD_ATTITUDE_SETTINGS = 484;
        public const int MSG_FWD_ATTITUDE_GAINS = 485;
        public const int MSG_FWD_ATTITUDE_TRIM = 486;
        public const int MSG_FWD_ENVELOPE = 487;
        public const int MSG_FWD_ENVELOPE_ANGLES = 488;
        public const int MSG_FWD_ROLL_RIGHT = 489;
        public const int MSG_FWD_ROLL_LEFT = 490;
        public const int MSG_FWD_PITCH_DOWN = 491;
        public const int MSG_FWD_PITCH_UP = 492;
        public const int MSG_FWD_PANIC_YAW_COMP = 493;
        public const int MSG_FWD_THR_TO_PITCH = 494;
        public const int MSG_FWD_LOW_THR_TO_PITCH = 495;
        public const int MSG_FWD_HIGH_THR_TO_PITCH = 496;
        public const int MSG_FWD_LOW_THROTTLE = 497;
        public const int MSG_FWD_HIGH_THROTTLE = 498;
        public const int MSG_FWD_THRESHOLD = 499;
        public const int MSG_FWD_ANGLE = 500;
        public const int MSG_FWD_LINEAR = 501;
        public const int MSG_FWD_FAILSAFE_ANGLES = 502;
        public const int MSG_FWD_MOUNT_ANGLES = 503;
        public const int MSG_FWD_SAFE_MODE = 504;
        public const int MSG_FWD_SAFE_SELECT = 505;
        public const int MSG_FWD_CHAN_PROC_MODE = 506;
        public const int MSG_FWD_HEADING_DPS_LIMIT = 507;
        public const int MSG_FWD_PANIC_FLIGHT_MODE = 508;
        public const int MSG_FWD_SAFE_FAILSAFE_FLIGHT_MODE = 509;
        public const int MSG_FWD_SAFE_SELECT_DEFAULT_FM = 510;
        public const int MSG_FWD_DEFAULT_FM = 511;
        public const int MSG_FWD_BIND_PLUG_SAFE_TOGGLE = 512;
        /// <summary>
        /// 513 is separate from MSG_FWD_LOW_THROTTLE (497), MSG_FWD_HIGH_THROTTLE (498) and
        /// MSG_FWD_S_THROTTLE (631). Each has its own resource.
        /// </summary>
        public const int MSG_FWD_THROTTLE = 513;
        public const int MSG_FWD_LOW = 514;
        public const int MSG_FWD_IDLE = 515;
        public const int MSG_FWD_HOVER = 516;
        public const int MSG_FWD_HIGH = 517;
        public const int MSG_FWD_ACCEL = 518;
        public const int MSG_FWD_ESC = 519;
        public const int MSG_FWD_DECAY = 520;
        public const int MSG_FWD_SAVE_TO_BACKUP = 521;
        public const int MSG_FWD_RESTORE_FROM_BACKUP = 522;
        public const int MSG_FWD_RELATIVE_ABSOLUTE_GAIN = 523;
        public const int MSG_FWD_DEVELOPER_SETTINGS = 524;
        public const int MSG_FWD_FIRST_TIME_SAFE_SETUP = 525;
        public const int MSG_FWD_WARN_AS3X_TUNED_1 = 526;
        public const int MSG_FWD_WARN_AS3X_TUNED_2 = 527;
        public const int MSG_FWD_WARN_AS3X_TUNED_3 = 528;
        public const int MSG_FWD_WARN_AS3X_TUNED_4 = 529;
        public const int MSG_FWD_WARN_AS3X_TUNED_5 = 530;
        public const int MSG_FWD_WARN_AS3X_TUNED_6 = 531;
        /// <summary>
        /// Ids 532 to 537 all map to FWDPGM_MSG_FWD_NONE in _MsgMap. Message gives each of them the
        /// same text as id 0 unless one is overridden through AddOverride.
        /// </summary>
        public const int MSG_FWD_RFU_532 = 532;
        public const int MSG_FWD_RFU_533 = 533;
        public const int MSG_FWD_RFU_534 = 534;
        public const int MSG_FWD_RFU_535 = 535;
        public const int MSG_FWD_RFU_536 = 536;
        public const int MSG_FWD_RFU_537 = 537;
        /// <summary>
        /// 538 to 542 are ORIENTATION_LEVEL_1..5 and 543 to 547 are ORIENTATION_NOSE_1..5. Five
        /// parts each, one resource per part, numbered consecutively.
        /// </summary>
        public const int MSG_FWD_ORIENTATION_LEVEL_1 = 538;
        public const int MSG_FWD_ORIENTATION_LEVEL_2 = 539;
        public const int MSG_FWD_ORIENTATION_LEVEL_3 = 540;
        public const int MSG_FWD_ORIENTATION_LEVEL_4 = 541;
        public const int MSG_FWD_ORIENTATION_LEVEL_5 = 542;
        public const int MSG_FWD_ORIENTATION_NOSE_1 = 543;
        public const int MSG_FWD_ORIENTATION_NOSE_2 = 544;
        public const int MSG_FWD_ORIENTATION_NOSE_3 = 545;
        public const int MSG_FWD_ORIENTATION_NOSE_4 = 546;
        public const int MSG_FWD_ORIENTATION_NOSE_5 = 547;
        public const int MSG_FWD_CONTINUE = 548;
        public const int MSG_FWD_AIRCRAFT_SENSITIVITY = 549;
        public const int MSG_FWD_ANGLE_LIMITS = 550;
        public const int MSG_FWD_OTHER_SETTINGS = 551;
        public const int MSG_FWD_SKIP = 552;
        public const int MSG_FWD_SET_ORIENT_MANUALLY = 553;
        public const int MSG_FWD_BLANK = 554;
        public const int MSG_FWD_WARNING = 555;
        /// <summary>
        /// 556 to 570 form three runs of five: WARN_RESET_1..5, WARN_BACKUP_1..5 and
        /// WARN_RESTORE_1..5. Each part is a separate id, and Message returns one part per call.
        /// </summary>
        public const int MSG_FWD_WARN_RESET_1 = 556;
        public const int MSG_FWD_WARN_RESET_2 = 557;
        public const int MSG_FWD_WARN_RESET_3 = 558;
        public const int MSG_FWD_WARN_RESET_4 = 559;
        public const int MSG_FWD_WARN_RESET_5 = 560;
        public const int MSG_FWD_WARN_BACKUP_1 = 561;
        public const int MSG_FWD_WARN_BACKUP_2 = 562;
        public const int MSG_FWD_WARN_BACKUP_3 = 563;
        public const int MSG_FWD_WARN_BACKUP_4 = 564;
        public const int MSG_FWD_WARN_BACKUP_5 = 565;
        public const int MSG_FWD_WARN_RESTORE_1 = 566;
        public const int MSG_FWD_WARN_RESTORE_2 = 567;
        public const int MSG_FWD_WARN_RESTORE_3 = 568;
        public const int MSG_FWD_WARN_RESTORE_4 = 569;
        public const int MSG_FWD_WARN_RESTORE_5 = 570;
        public const int MSG_FWD_PID = 571;
        public const int MSG_FWD_MODE = 572;
        public const int MSG_FWD_COPY_FLIGHT_MODE_SETTINGS = 573;
        public const int MSG_FWD_SOURCE_FLIGHT_MODE = 574;
        public const int MSG_FWD_TARGET_FLIGHT_MODE = 575;
        public const int MSG_FWD_UTILITIES = 576;
        public const int MSG_FWD_ADVANCED_GAIN_CHANNELS = 577;
        /// <summary>
        /// MSG_FWD_GAIN_CHANNEL_n equals 577 + n, so GAIN_CHANNEL_1 is 578 and GAIN_CHANNEL_10 is
        /// 587. This block is distinct from the single MSG_FWD_GAIN_CHANNEL label at 137.
        /// </summary>
        public const int MSG_FWD_GAIN_CHANNEL_1 = 578;
        public const int MSG_FWD_GAIN_CHANNEL_2 = 579;
        public const int MSG_FWD_GAIN_CHANNEL_3 = 580;
        public const int MSG_FWD_GAIN_CHANNEL_4 = 581;
        public const int MSG_FWD_GAIN_CHANNEL_5 = 582;
        public const int MSG_FWD_GAIN_CHANNEL_6 = 583;
        public const int MSG_FWD_GAIN_CHANNEL_7 = 584;
        public const int MSG_FWD_GAIN_CHANNEL_8 = 585;
        public const int MSG_FWD_GAIN_CHANNEL_9 = 586;
        public const int MSG_FWD_GAIN_CHANNEL_10 = 587;
        public const int MSG_FWD_GAIN_WILL_BE_CAPT_1 = 588;
        public const int MSG_FWD_GAIN_WILL_BE_CAPT_2 = 589;
        public const int MSG_FWD_GAINS_CAPT_1 = 590;
        public const int MSG_FWD_GAINS_CAPT_2 = 591;
        public const int MSG_FWD_GAINS_CAPT_3 = 592;
        public const int MSG_FWD_SURE_OVER_TARGET_1 = 593;
        public const int MSG_FWD_SURE_OVER_TARGET_2 = 594;
        public const int MSG_FWD_SURE_OVER_TARGET_3 = 595;
        public const int MSG_FWD_POS_UP_NEG_DN = 596;
        public const int MSG_FWD_BEFORE_SAFE_SETUP_1 = 597;
        public const int MSG_FWD_BEFORE_SAFE_SETUP_2 = 598;
        public const int MSG_FWD_BEFORE_SAFE_SETUP_3 = 599;
        /// <summary>
        /// 600 and 601 are adjacent, each with its own resource. NO is the lower number.
        /// </summary>
        public const int MSG_FWD_NO = 600;
        public const int MSG_FWD_YES = 601;
        public const int MSG_FWD_WHEN_FM_SEEN_1 = 602;
        public const int MSG_FWD_WHEN_FM_SEEN_2 = 603;
        public const int MSG_FWD_WHEN_FM_SEEN_3 = 604;
        public const int MSG_FWD_WHEN_FM_SEEN_4 = 605;
        public const int MSG_FWD_WHEN_FM_SEEN_5 = 606;
        /// <summary>
        /// Like 481 and 532 to 537, id 607 maps to FWDPGM_MSG_FWD_NONE, so Message returns the same
        /// text for it as for id 0.
        /// </summary>
        public const int MSG_FWD_RFU_607 = 607;
        public const int MSG_FWD_WARN_COPY_FM_1 = 608;
        public const int MSG_FWD_WARN_COPY_FM_2 = 609;
        public const int MSG_FWD_WARN_COPY_FM_3 = 610;
        public const int MSG_FWD_FIXED_ADJ_GAIN = 611;
        public const int MSG_FWD_FIXED = 612;
        public const int MSG_FWD_ADJUSTABLE = 613;
        public const int MSG_FWD_HEADING_GAIN = 614;
        public const int MSG_FWD_NOSE_UP_ROLL_RIGHT = 615;
        public const int MSG_FWD_NOSE_DN_ROLL_LEFT = 616;
        public const int MSG_FWD_SAFE_THR_TO_PITCH = 617;
        public const int MSG_FWD_CAUTION_YAW = 618;
        public const int MSG_FWD_HEAD_SPEED = 619;
        public const int MSG_FWD_PINION = 620;
        public const int MSG_FWD_MAIN_GEAR = 621;
        public const int MSG_FWD_MOTOR_POLES = 622;
        public const int MSG_FWD_RPM_SENSOR = 623;
        public const int MSG_FWD_OVERV_THRESH = 624;
        /// <summary>
        /// This name lacks the FWD_ part its neighbours have, but the value still fits the sequence
        /// (625). Its map entry still follows the FWDPGM_ plus constant-name pattern:
        /// FWDPGM_MSG_12V_SERVO_BUS.
        /// </summary>
        public const int MSG_12V_SERVO_BUS = 625;
        public const int MSG_FWD_SHOW_ADVANCED_MENUS = 626;
        /// <summary>
        /// 627 to 639 are the MSG_FWD_S_* labels, consecutive and each backed by its own resource.
        /// MSG_FWD_S_GAIN at 639 is the highest key in _MsgMap.
        /// </summary>
        public const int MSG_FWD_S_PERF_MODE = 627;
        public const int MSG_FWD_S_STAB_MODE = 628;
        public const int MSG_FWD_S_DRIVE_MODE = 629;
        public const int MSG_FWD_S_STEERING = 630;
        public const int MSG_FWD_S_THROTTLE = 631;
        public const int MSG_FWD_S_BRAKE = 632;
        public const int MSG_FWD_S_AUX1 = 633;
        public const int MSG_FWD_S_AUX2 = 634;
        public const int MSG_FWD_S_AUX3 = 635;
        public const int MSG_FWD_S_AUX4 = 636;
        public const int MSG_FWD_S_AUX5 = 637;
        public const int MSG_FWD_S_FLYWHEEL = 638;
        public const int MSG_FWD_S_GAIN = 639;
        /// <summary>
        /// MSG_FWD_MAXENTRY equals MSG_FWD_S_GAIN (639), the highest key in _MsgMap. It is a
        /// literal rather than a value computed from the table. An entry added past 639 leaves it
        /// at 639 unless it is edited by hand, and callers compiled against the old value keep it
        /// until they are rebuilt.
        /// </summary>
        public const int MSG_FWD_MAXENTRY = 639;

        /// <summary>
        /// Resolution runs in a fixed order: override first, then table, then fallback. For
        /// example, with no overrides, 64 returns the resource text for FWDPGM_MSG_FWD_ROLL, and
        /// 215 returns "Field ID &lt;215&gt;". After AddOverride(64, "R"), id 64 returns "R"
        /// without touching resources. The resources argument is used only on the table path, so a
        /// null value matters only there.
        /// </summary>
        public static string Message(Android.Content.Res.Resources resources, int msgId)
        {
            // Every branch below, including the catch, overwrites this start value, so it is never
            // returned as it stands.
            string rval = string.Empty;

            try
            {
                // Overrides are checked before the table, so an override replaces the resource
                // text for an id the table also knows. It also supplies text for ids the table
                // lacks, such as 32768.
                if (_MsgOverrides.ContainsKey(msgId))
                {
                    // The stored value is returned exactly as given to AddOverride. That can be an
                    // empty string, or null if null was stored.
                    rval = _MsgOverrides[msgId];
                }
                else if (_MsgMap.ContainsKey(msgId))
                {
                    // First with a predicate walks the entries until the key matches and returns
                    // the same resource id the indexer would give. ContainsKey has already
                    // confirmed a match, so First cannot throw InvalidOperationException.
                    // GetString throws Resources.NotFoundException for an id the app's resources
                    // lack, and a null resources argument throws NullReferenceException. Both are
                    // caught below.
                    rval = resources.GetString(_MsgMap.First(item => item.Key == msgId).Value);
                }
                else
                {
                    // The fallback reports the raw number. For example, 32769 with no override
                    // becomes "Field ID <32769>", so missing text stays visible instead of leaving
                    // a blank.
                    rval = $"Field ID <{msgId}>";
                }
            }
            catch (Exception)
            {
                // Any exception from either lookup collapses into the same fallback text as an
                // unknown id. The caller cannot tell a missing table entry from a failed resource
                // lookup.
                rval = $"Field ID <{msgId}>";
            }

            // All three outcomes and the catch meet at this single exit. The result is empty only
            // when the stored override or the resource text is itself empty.
            return rval;
        }

        /// <summary>
        /// Stores text for any int id, in or out of the table, and from then on Message returns
        /// that text for the id. A later call for the same id replaces the earlier value. Overrides
        /// are shared by every caller in the process and are never removed here, so one call
        /// affects all later lookups of that id.
        /// </summary>
        public static void AddOverride(int msgId, string value)
        {
            try
            {
                if (_MsgOverrides.ContainsKey(msgId))
                {
                    // Assigning through the indexer replaces existing text, so the last call wins.
                    // After AddOverride(71, "A") and then AddOverride(71, "B"), Message returns
                    // "B" for 71.
                    _MsgOverrides[msgId] = value;
                }
                else
                {
                    // This is the first override for the id. From here on, Message stops
                    // consulting _MsgMap for it, even if the table has an entry.
                    _MsgOverrides.Add(msgId, value);
                }
            }
            catch (Exception)
            {
                // The empty statement discards any exception and leaves the dictionary as it was.
                // The caller gets no sign that the override was not stored.
                ;
            }
        }

        /// <summary>
        /// readonly fixes only the reference; the dictionary's contents stay mutable, which is what
        /// lets AddOverride change them. It starts empty, AddOverride is its only writer and
        /// Message its only reader. Nothing in this class clears it, so its entries last as long as
        /// the process.
        /// </summary>
        private static readonly Dictionary<int, string> _MsgOverrides = new();

        /// <summary>
        /// Keys are message ids and values are resource ids from the generated Resource.String
        /// class, which GetString turns into text. The collection initialiser calls Add once per
        /// entry during type initialisation. A duplicate key would throw there and leave the whole
        /// type unusable. Keys cover 0 to 639 except 215. Most values are FWDPGM_ plus the
        /// constant's name; 481, 532 to 537 and 607 reuse FWDPGM_MSG_FWD_NONE.
        /// </summary>
        private static readonly Dictionary<int, int> _MsgMap = new Dictionary<int, int>()
        {
            { 0, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 1, Resource.String.FWDPGM_MSG_FWD_TYPE_AR636 },
            { 2, Resource.String.FWDPGM_MSG_FWD_TYPE_AR6335 },
            { 3, Resource.String.FWDPGM_MSG_FWD_TYPE_AS7410 },
            { 4, Resource.String.FWDPGM_MSG_FWD_TYPE_AR7350 },
            { 5, Resource.String.FWDPGM_MSG_FWD_TYPE_AR9350 },
            { 6, Resource.String.FWDPGM_MSG_FWD_TYPE_AS1000 },
            { 7, Resource.String.FWDPGM_MSG_FWD_TYPE_AS1100 },
            { 8, Resource.String.FWDPGM_MSG_FWD_TYPE_SPM4649T },
            { 9, Resource.String.FWDPGM_MSG_FWD_TYPE_AR6600T },
            { 10, Resource.String.FWDPGM_MSG_FWD_TYPE_AR6270T },
            { 11, Resource.String.FWDPGM_MSG_FWD_TYPE_AR8010T },
            { 12, Resource.String.FWDPGM_MSG_FWD_TYPE_AR9030T },
            { 13, Resource.String.FWDPGM_MSG_FWD_TYPE_AR9320T },
            { 14, Resource.String.FWDPGM_MSG_FWD_TYPE_AR9130T },
            { 15, Resource.String.FWDPGM_MSG_FWD_TYPE_AR12310T },
            { 16, Resource.String.FWDPGM_MSG_FWD_TYPE_AR20310T },
            { 17, Resource.String.FWDPGM_MSG_FWD_TYPE_AR410 },
            { 18, Resource.String.FWDPGM_MSG_FWD_TYPE_AR620 },
            { 19, Resource.String.FWDPGM_MSG_FWD_TYPE_SPM4650 },
            { 20, Resource.String.FWDPGM_MSG_FWD_TYPE_SPM4651T },
            { 21, Resource.String.FWDPGM_MSG_FWD_TYPE_AR637T },
            { 22, Resource.String.FWDPGM_MSG_FWD_TYPE_AR637TA },
            { 23, Resource.String.FWDPGM_MSG_FWD_TYPE_AR6610T },
            { 24, Resource.String.FWDPGM_MSG_FWD_TYPE_FC6250HX },
            { 25, Resource.String.FWDPGM_MSG_FWD_TYPE_AR630 },
            { 26, Resource.String.FWDPGM_MSG_FWD_TYPE_AR8360T },
            { 27, Resource.String.FWDPGM_MSG_FWD_TYPE_AR8020T },
            { 28, Resource.String.FWDPGM_MSG_FWD_TYPE_AR10360T },
            { 29, Resource.String.FWDPGM_MSG_FWD_TYPE_AR10100T },
            { 30, Resource.String.FWDPGM_MSG_FWD_TYPE_AR631 },
            { 31, Resource.String.FWDPGM_MSG_FWD_TYPE_SR6100AT },
            { 32, Resource.String.FWDPGM_MSG_FWD_TYPE_SR6110AT },
            { 33, Resource.String.FWDPGM_MSG_FWD_TYPE_SR6200A },
            { 34, Resource.String.FWDPGM_MSG_FWD_TYPE_SR6300PM },
            { 35, Resource.String.FWDPGM_MSG_FWD_TYPE_AR10400T },
            { 36, Resource.String.FWDPGM_MSG_FWD_TYPE_AR10460T },
            { 37, Resource.String.FWDPGM_MSG_FWD_TYPE_AR14400T },
            { 38, Resource.String.FWDPGM_MSG_FWD_TYPE_AR14460T },
            { 39, Resource.String.FWDPGM_MSG_FWD_TYPE_AR20400T },
            { 40, Resource.String.FWDPGM_MSG_FWD_TYPE_AR20460T },
            { 41, Resource.String.FWDPGM_MSG_FWD_TYPE_AS6420 },
            { 42, Resource.String.FWDPGM_MSG_FWD_TYPE_AR10410T },
            { 43, Resource.String.FWDPGM_MSG_FWD_TYPE_AR14410T },
            { 44, Resource.String.FWDPGM_MSG_FWD_TYPE_AR20410T },
            { 45, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_45 },
            { 46, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_46 },
            { 47, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_47 },
            { 48, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_48 },
            { 49, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_49 },
            { 50, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_50 },
            { 51, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_51 },
            { 52, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_52 },
            { 53, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_53 },
            { 54, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_54 },
            { 55, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_55 },
            { 56, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_56 },
            { 57, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_57 },
            { 58, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_58 },
            { 59, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_59 },
            { 60, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_60 },
            { 61, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_61 },
            { 62, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_62 },
            { 63, Resource.String.FWDPGM_MSG_FWD_TYPE_TBD_63 },
            { 64, Resource.String.FWDPGM_MSG_FWD_ROLL },
            { 65, Resource.String.FWDPGM_MSG_FWD_PITCH },
            { 66, Resource.String.FWDPGM_MSG_FWD_YAW },
            { 67, Resource.String.FWDPGM_MSG_FWD_GAIN },
            { 68, Resource.String.FWDPGM_MSG_FWD_EXPONENTIAL },
            { 69, Resource.String.FWDPGM_MSG_FWD_DIFFERENTIAL },
            { 70, Resource.String.FWDPGM_MSG_FWD_PRIORITY },
            { 71, Resource.String.FWDPGM_MSG_FWD_FLIGHTMODE },
            { 72, Resource.String.FWDPGM_MSG_FWD_SURFACESETUP },
            { 73, Resource.String.FWDPGM_MSG_FWD_OUTPUTSETUP },
            { 74, Resource.String.FWDPGM_MSG_FWD_FAILSAFE },
            { 75, Resource.String.FWDPGM_MSG_FWD_MENU },
            { 76, Resource.String.FWDPGM_MSG_FWD_PRESETFAILSAFE },
            { 77, Resource.String.FWDPGM_MSG_FWD_VALUE },
            { 78, Resource.String.FWDPGM_MSG_FWD_POSITION },
            { 79, Resource.String.FWDPGM_MSG_FWD_TBD_79 },
            { 80, Resource.String.FWDPGM_MSG_FWD_OUTPUTS },
            { 81, Resource.String.FWDPGM_MSG_FWD_OUTPUT_01 },
            { 82, Resource.String.FWDPGM_MSG_FWD_OUTPUT_02 },
            { 83, Resource.String.FWDPGM_MSG_FWD_OUTPUT_03 },
            { 84, Resource.String.FWDPGM_MSG_FWD_OUTPUT_04 },
            { 85, Resource.String.FWDPGM_MSG_FWD_OUTPUT_05 },
            { 86, Resource.String.FWDPGM_MSG_FWD_OUTPUT_06 },
            { 87, Resource.String.FWDPGM_MSG_FWD_OUTPUT_07 },
            { 88, Resource.String.FWDPGM_MSG_FWD_OUTPUT_08 },
            { 89, Resource.String.FWDPGM_MSG_FWD_OUTPUT_09 },
            { 90, Resource.String.FWDPGM_MSG_FWD_OUTPUT_10 },
            { 91, Resource.String.FWDPGM_MSG_FWD_OUTPUT_11 },
            { 92, Resource.String.FWDPGM_MSG_FWD_OUTPUT_12 },
            { 93, Resource.String.FWDPGM_MSG_FWD_OUTPUT_13 },
            { 94, Resource.String.FWDPGM_MSG_FWD_OUTPUT_14 },
            { 95, Resource.String.FWDPGM_MSG_FWD_OUTPUT_15 },
            { 96, Resource.String.FWDPGM_MSG_FWD_OUTPUT_16 },
            { 97, Resource.String.FWDPGM_MSG_FWD_OUTPUT_17 },
            { 98, Resource.String.FWDPGM_MSG_FWD_OUTPUT_18 },
            { 99, Resource.String.FWDPGM_MSG_FWD_OUTPUT_19 },
            { 100, Resource.String.FWDPGM_MSG_FWD_OUTPUT_20 },
            { 101, Resource.String.FWDPGM_MSG_FWD_OUTPUT_21 },
            { 102, Resource.String.FWDPGM_MSG_FWD_OUTPUT_22 },
            { 103, Resource.String.FWDPGM_MSG_FWD_OUTPUT_23 },
            { 104, Resource.String.FWDPGM_MSG_FWD_OUTPUT_24 },
            { 105, Resource.String.FWDPGM_MSG_FWD_OUTPUT_25 },
            { 106, Resource.String.FWDPGM_MSG_FWD_OUTPUT_26 },
            { 107, Resource.String.FWDPGM_MSG_FWD_OUTPUT_27 },
            { 108, Resource.String.FWDPGM_MSG_FWD_OUTPUT_28 },
            { 109, Resource.String.FWDPGM_MSG_FWD_OUTPUT_29 },
            { 110, Resource.String.FWDPGM_MSG_FWD_OUTPUT_30 },
            { 111, Resource.String.FWDPGM_MSG_FWD_OUTPUT_31 },
            { 112, Resource.String.FWDPGM_MSG_FWD_OUTPUT_32 },
            { 113, Resource.String.FWDPGM_MSG_FWD_PROPORTIONAL },
            { 114, Resource.String.FWDPGM_MSG_FWD_INTEGRAL },
            { 115, Resource.String.FWDPGM_MSG_FWD_DERIVATIVE },
            { 116, Resource.String.FWDPGM_MSG_FWD_AXIS },
            { 117, Resource.String.FWDPGM_MSG_FWD_RATE_PID },
            { 118, Resource.String.FWDPGM_MSG_FWD_ATTITUDE_PID },
            { 119, Resource.String.FWDPGM_MSG_FWD_ABSOLUTE },
            { 120, Resource.String.FWDPGM_MSG_FWD_FM_CHANNEL },
            { 121, Resource.String.FWDPGM_MSG_FWD_EXPO_PLUS },
            { 122, Resource.String.FWDPGM_MSG_FWD_EXPO_NEG },
            { 123, Resource.String.FWDPGM_MSG_FWD_DR_PLUS },
            { 124, Resource.String.FWDPGM_MSG_FWD_DR_NEG },
            { 125, Resource.String.FWDPGM_MSG_FWD_REVERSE },
            { 126, Resource.String.FWDPGM_MSG_FWD_RATE_GAIN },
            { 127, Resource.String.FWDPGM_MSG_FWD_ATTITUDE_GAIN },
            { 128, Resource.String.FWDPGM_MSG_FWD_ORIENTATION },
            { 129, Resource.String.FWDPGM_MSG_FWD_RELATIVE },
            { 130, Resource.String.FWDPGM_MSG_FWD_HEADING },
            { 131, Resource.String.FWDPGM_MSG_FWD_SOURCE_CHANNEL },
            { 132, Resource.String.FWDPGM_MSG_FWD_LINKED_OUTPUT },
            { 133, Resource.String.FWDPGM_MSG_FWD_FRAME_RATE },
            { 134, Resource.String.FWDPGM_MSG_FWD_SYSTEM_SETUP },
            { 135, Resource.String.FWDPGM_MSG_FWD_FMODE_SETUP },
            { 136, Resource.String.FWDPGM_MSG_FWD_ENABLED_FMODES },
            { 137, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL },
            { 138, Resource.String.FWDPGM_MSG_FWD_GAIN_SENSITIVITY },
            { 139, Resource.String.FWDPGM_MSG_FWD_PANIC },
            { 140, Resource.String.FWDPGM_MSG_FWD_MIN_TRAVEL },
            { 141, Resource.String.FWDPGM_MSG_FWD_MAX_TRAVEL },
            { 142, Resource.String.FWDPGM_MSG_FWD_DELAY },
            { 143, Resource.String.FWDPGM_MSG_FWD_AUTOCONFIG },
            { 144, Resource.String.FWDPGM_MSG_FWD_APPLY },
            { 145, Resource.String.FWDPGM_MSG_FWD_BEGIN },
            { 146, Resource.String.FWDPGM_MSG_FWD_START },
            { 147, Resource.String.FWDPGM_MSG_FWD_COMPLETE },
            { 148, Resource.String.FWDPGM_MSG_FWD_DONE },
            { 149, Resource.String.FWDPGM_MSG_FWD_SUCCESS },
            { 150, Resource.String.FWDPGM_MSG_FWD_FAILED },
            { 151, Resource.String.FWDPGM_MSG_FWD_FACTORY_RESET },
            { 152, Resource.String.FWDPGM_MSG_FWD_LOAD_DEFAULTS },
            { 153, Resource.String.FWDPGM_MSG_FWD_ADVANCED_SETUP },
            { 154, Resource.String.FWDPGM_MSG_FWD_CAPTURE_FAILSAFES },
            { 155, Resource.String.FWDPGM_MSG_FWD_CUSTOM },
            { 156, Resource.String.FWDPGM_MSG_FWD_CUSTOM_FAILSAFE },
            { 157, Resource.String.FWDPGM_MSG_FWD_SAVE_TO_SD },
            { 158, Resource.String.FWDPGM_MSG_FWD_UPLOAD_FROM_SD },
            { 159, Resource.String.FWDPGM_MSG_FWD_SAVE_SETTINGS },
            { 160, Resource.String.FWDPGM_MSG_FWD_AND_RESTART_RX },
            { 161, Resource.String.FWDPGM_MSG_FWD_XFER_ABORTED },
            { 162, Resource.String.FWDPGM_MSG_FWD_INCOMPATIBLE_DATA },
            { 163, Resource.String.FWDPGM_MSG_FWD_BASIC_GYRO },
            { 164, Resource.String.FWDPGM_MSG_FWD_ADVANCED_GYRO },
            { 165, Resource.String.FWDPGM_MSG_FWD_FIRST_TIME_SETUP },
            { 166, Resource.String.FWDPGM_MSG_FWD_REBOOTING_RX },
            { 167, Resource.String.FWDPGM_MSG_FWD_FM_NOT_CFGD },
            { 168, Resource.String.FWDPGM_MSG_FWD_AIRFRAME_TYPE },
            { 169, Resource.String.FWDPGM_MSG_FWD_REFRESH_VALUES },
            { 170, Resource.String.FWDPGM_MSG_FWD_CAPTURE_GAINS },
            { 171, Resource.String.FWDPGM_MSG_FWD_EFFECTIVE_CAPTURED },
            { 172, Resource.String.FWDPGM_MSG_FWD_GAINS_DISABLED },
            { 173, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_SELECT },
            { 174, Resource.String.FWDPGM_MSG_FWD_DYNAMIC_GAIN },
            { 175, Resource.String.FWDPGM_MSG_FWD_DYNAMIC },
            { 176, Resource.String.FWDPGM_MSG_FWD_ON_THE_FLY },
            { 177, Resource.String.FWDPGM_MSG_FWD_RESET_TO_FACTORY_DEFAULT },
            { 178, Resource.String.FWDPGM_MSG_FWD_HOLD_STICKS_SW },
            { 179, Resource.String.FWDPGM_MSG_FWD_IN_POSITION_FOR },
            { 180, Resource.String.FWDPGM_MSG_FWD_DESIRED_FAILSAFE },
            { 181, Resource.String.FWDPGM_MSG_FWD_RECEIVER_IS_REBOOTING },
            { 182, Resource.String.FWDPGM_MSG_FWD_CONNECTION_MAY_BE_LOST },
            { 183, Resource.String.FWDPGM_MSG_FWD_INPUT },
            { 184, Resource.String.FWDPGM_MSG_FWD_OUTPUT },
            { 185, Resource.String.FWDPGM_MSG_FWD_VTX_PROTOCOL },
            { 186, Resource.String.FWDPGM_MSG_FWD_VOLTS_A },
            { 187, Resource.String.FWDPGM_MSG_FWD_VOLTS_B },
            { 188, Resource.String.FWDPGM_MSG_FWD_CHARGED_VOLTS_A },
            { 189, Resource.String.FWDPGM_MSG_FWD_CHARGED_VOLTS_B },
            { 190, Resource.String.FWDPGM_MSG_FWD_RESET_CAPACITY },
            { 191, Resource.String.FWDPGM_MSG_FWD_CAPACITY_A_MAH },
            { 192, Resource.String.FWDPGM_MSG_FWD_CAPACITY_B_MAH },
            { 193, Resource.String.FWDPGM_MSG_FWD_AUTOMATIC_RESET },
            { 194, Resource.String.FWDPGM_MSG_FWD_VOLT_CAP_RESET },
            { 195, Resource.String.FWDPGM_MSG_FWD_CAPTURE_CHARGED_V },
            { 196, Resource.String.FWDPGM_MSG_FWD_CAPTURE_V },
            { 197, Resource.String.FWDPGM_MSG_FWD_POWERSAFE_TELEMETRY },
            { 198, Resource.String.FWDPGM_MSG_FWD_STATUS },
            { 199, Resource.String.FWDPGM_MSG_FWD_CALIBRATE_SENSOR },
            { 200, Resource.String.FWDPGM_MSG_FWD_SENSOR_CALIBRATING },
            { 201, Resource.String.FWDPGM_MSG_FWD_CALIBRATION_COMPLETE },
            { 202, Resource.String.FWDPGM_MSG_FWD_SAFE_SETUP },
            { 203, Resource.String.FWDPGM_MSG_FWD_OFFSETS },
            { 204, Resource.String.FWDPGM_MSG_FWD_PILOT_AUTHORITY },
            { 205, Resource.String.FWDPGM_MSG_FWD_CAPTURE_LEVEL },
            { 206, Resource.String.FWDPGM_MSG_FWD_ATTENTION },
            { 207, Resource.String.FWDPGM_MSG_FWD_TX_UPDT_REQD_1 },
            { 208, Resource.String.FWDPGM_MSG_FWD_TX_UPDT_REQD_2 },
            { 209, Resource.String.FWDPGM_MSG_FWD_RX_WILL_REBOOT },
            { 210, Resource.String.FWDPGM_MSG_FWD_PANIC_SAFE_CHANNEL },
            { 211, Resource.String.FWDPGM_MSG_FWD_SWASH_PLATE },
            { 212, Resource.String.FWDPGM_MSG_FWD_DIRECT },
            { 213, Resource.String.FWDPGM_MSG_FWD_AGILITY },
            { 214, Resource.String.FWDPGM_MSG_FWD_STYLE },
            { 216, Resource.String.FWDPGM_MSG_FWD_STOP },
            { 217, Resource.String.FWDPGM_MSG_FWD_TRIM_FLIGHT },
            { 218, Resource.String.FWDPGM_MSG_FWD_SAFE },
            { 219, Resource.String.FWDPGM_MSG_FWD_STABILITY },
            { 220, Resource.String.FWDPGM_MSG_FWD_DEG_PER_SEC },
            { 221, Resource.String.FWDPGM_MSG_FWD_TAILROTOR },
            { 222, Resource.String.FWDPGM_MSG_FWD_SETUP },
            { 223, Resource.String.FWDPGM_MSG_FWD_AFR },
            { 224, Resource.String.FWDPGM_MSG_FWD_COLLECTIVE },
            { 225, Resource.String.FWDPGM_MSG_FWD_SUB_TRIM },
            { 226, Resource.String.FWDPGM_MSG_FWD_PHASING },
            { 227, Resource.String.FWDPGM_MSG_FWD_PRE_COMP },
            { 228, Resource.String.FWDPGM_MSG_FWD_ERING },
            { 229, Resource.String.FWDPGM_MSG_FWD_TYPE },
            { 230, Resource.String.FWDPGM_MSG_FWD_TRAVEL },
            { 231, Resource.String.FWDPGM_MSG_FWD_LEFT },
            { 232, Resource.String.FWDPGM_MSG_FWD_RIGHT },
            { 233, Resource.String.FWDPGM_MSG_FWD_FREQUENCY },
            { 234, Resource.String.FWDPGM_MSG_FWD_FILTER },
            { 235, Resource.String.FWDPGM_MSG_FWD_LPF },
            { 236, Resource.String.FWDPGM_MSG_FWD_AVERAGE },
            { 237, Resource.String.FWDPGM_MSG_FWD_COUNT },
            { 238, Resource.String.FWDPGM_MSG_FWD_HZ },
            { 239, Resource.String.FWDPGM_MSG_FWD_MODEL },
            { 240, Resource.String.FWDPGM_MSG_FWD_SIZE },
            { 241, Resource.String.FWDPGM_MSG_FWD_DEADBAND },
            { 242, Resource.String.FWDPGM_MSG_FWD_GOVERNOR },
            { 243, Resource.String.FWDPGM_MSG_FWD_RATIO },
            { 244, Resource.String.FWDPGM_MSG_FWD_SOFT_START },
            { 245, Resource.String.FWDPGM_MSG_FWD_AUTO_BAILOUT },
            { 246, Resource.String.FWDPGM_MSG_FWD_DIRECTION },
            { 247, Resource.String.FWDPGM_MSG_FWD_AS3000 },
            { 248, Resource.String.FWDPGM_MSG_FWD_RX_SETTINGS },
            { 249, Resource.String.FWDPGM_MSG_FWD_GYRO_SETTINGS },
            { 250, Resource.String.FWDPGM_MSG_FWD_NOSEWHEEL },
            { 251, Resource.String.FWDPGM_MSG_FWD_NOSEWHEEL_CHAN },
            { 252, Resource.String.FWDPGM_MSG_FWD_GEAR_CHAN },
            { 253, Resource.String.FWDPGM_MSG_FWD_RETRACT_CHAN },
            { 254, Resource.String.FWDPGM_MSG_FWD_STICK_PRIORITY },
            { 255, Resource.String.FWDPGM_MSG_FWD_INTEGRATED_STAB },
            { 256, Resource.String.FWDPGM_MSG_FWD_WARN_FLOWN_1 },
            { 257, Resource.String.FWDPGM_MSG_FWD_WARN_FLOWN_2 },
            { 258, Resource.String.FWDPGM_MSG_FWD_WARN_FLOWN_3 },
            { 259, Resource.String.FWDPGM_MSG_FWD_WARN_FLOWN_4 },
            { 260, Resource.String.FWDPGM_MSG_FWD_WARN_FLOWN_5 },
            { 261, Resource.String.FWDPGM_MSG_FWD_WARN_FLOWN_6 },
            { 262, Resource.String.FWDPGM_MSG_FWD_WARN_SETUPAGAIN_1 },
            { 263, Resource.String.FWDPGM_MSG_FWD_WARN_SETUPAGAIN_2 },
            { 264, Resource.String.FWDPGM_MSG_FWD_WARN_SETUPAGAIN_3 },
            { 265, Resource.String.FWDPGM_MSG_FWD_WARN_SETUPAGAIN_4 },
            { 266, Resource.String.FWDPGM_MSG_FWD_WARN_SETUPAGAIN_5 },
            { 267, Resource.String.FWDPGM_MSG_FWD_WARN_SETUPAGAIN_6 },
            { 268, Resource.String.FWDPGM_MSG_FWD_TELEMETRY },
            { 269, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_NODATA },
            { 270, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_VOLTAGE },
            { 271, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_TEMP },
            { 272, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_AMPS },
            { 273, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_04 },
            { 274, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_FC },
            { 275, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_06 },
            { 276, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_07 },
            { 277, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_08 },
            { 278, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_FWDPROG },
            { 279, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_POWERBOX },
            { 280, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_LAPTIMER },
            { 281, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_TEXTGEN },
            { 282, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_VTX },
            { 283, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_0E },
            { 284, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_0F },
            { 285, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_10 },
            { 286, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_AIRSPEED },
            { 287, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_ALTITUDE },
            { 288, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_13 },
            { 289, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_GMETER },
            { 290, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_TURBINE },
            { 291, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_GPSLOC },
            { 292, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_GPSSTAT },
            { 293, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RX_MAH },
            { 294, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_TURBINE2 },
            { 295, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_GYRO },
            { 296, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_ATTMAG },
            { 297, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_TILT },
            { 298, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_1D },
            { 299, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_AS6X },
            { 300, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_AS3X },
            { 301, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_ESC },
            { 302, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_21 },
            { 303, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_FUEL },
            { 304, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_23 },
            { 305, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_ALPHA6 },
            { 306, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_25 },
            { 307, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_GPSBIN },
            { 308, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_27 },
            { 309, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_28 },
            { 310, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_29 },
            { 311, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_2A },
            { 312, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_2B },
            { 313, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_2C },
            { 314, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_2D },
            { 315, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_2E },
            { 316, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_2F },
            { 317, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_30 },
            { 318, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_31 },
            { 319, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_32 },
            { 320, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_33 },
            { 321, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_FP_MAH },
            { 322, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_35 },
            { 323, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_DIGAIR },
            { 324, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_37 },
            { 325, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_STRAIN },
            { 326, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_39 },
            { 327, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_LIPO_6 },
            { 328, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_3B },
            { 329, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_3C },
            { 330, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_3D },
            { 331, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_3E },
            { 332, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_LIPO_14 },
            { 333, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_VARIO },
            { 334, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_41 },
            { 335, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_SMARTBATT },
            { 336, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_43 },
            { 337, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_44 },
            { 338, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_45 },
            { 339, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_46 },
            { 340, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_47 },
            { 341, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_48 },
            { 342, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_49 },
            { 343, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_4A },
            { 344, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_4B },
            { 345, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_4C },
            { 346, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_4D },
            { 347, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_4E },
            { 348, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_4F },
            { 349, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_16SU },
            { 350, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_51 },
            { 351, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_16SU32U },
            { 352, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_53 },
            { 353, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_16SU32S },
            { 354, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_55 },
            { 355, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_16U32SU },
            { 356, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_57 },
            { 357, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_58 },
            { 358, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_59 },
            { 359, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_5A },
            { 360, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_5B },
            { 361, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_5C },
            { 362, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_5D },
            { 363, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_5E },
            { 364, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_5F },
            { 365, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_VSPEAK },
            { 366, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_SMOKEEL },
            { 367, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_62 },
            { 368, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_63 },
            { 369, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_64 },
            { 370, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_65 },
            { 371, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_66 },
            { 372, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_67 },
            { 373, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_68 },
            { 374, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_69 },
            { 375, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_6A },
            { 376, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_AHRS },
            { 377, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_6C },
            { 378, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_6D },
            { 379, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_6E },
            { 380, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_6F },
            { 381, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RSV_70 },
            { 382, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_71 },
            { 383, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_72 },
            { 384, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_73 },
            { 385, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_74 },
            { 386, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_75 },
            { 387, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_76 },
            { 388, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_77 },
            { 389, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_78 },
            { 390, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_79 },
            { 391, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_UNAS_7A },
            { 392, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_ALT_ZERO },
            { 393, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RTC },
            { 394, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_FRAME },
            { 395, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_RPM },
            { 396, Resource.String.FWDPGM_MSG_FWD_TELESENSOR_QOS },
            { 397, Resource.String.FWDPGM_MSG_FWD_RETRACT_POSITION },
            { 398, Resource.String.FWDPGM_MSG_FWD_LANDING_GEAR },
            { 399, Resource.String.FWDPGM_MSG_FWD_LEARN_TRAVEL },
            { 400, Resource.String.FWDPGM_MSG_FWD_RELEARN_TRAVEL_REV },
            { 401, Resource.String.FWDPGM_MSG_FWD_LEARN_TRAVEL_WARN1 },
            { 402, Resource.String.FWDPGM_MSG_FWD_LEARN_TRAVEL_WARN2 },
            { 403, Resource.String.FWDPGM_MSG_FWD_LEARN_TRAVEL_WARN3 },
            { 404, Resource.String.FWDPGM_MSG_FWD_LEARN_TRAVEL_WARN4 },
            { 405, Resource.String.FWDPGM_MSG_FWD_LEARN_TRAVEL_WARN5 },
            { 406, Resource.String.FWDPGM_MSG_FWD_HEADING_WINDOW },
            { 407, Resource.String.FWDPGM_MSG_FWD_EXTEND_DELAY },
            { 408, Resource.String.FWDPGM_MSG_FWD_BAUDRATE },
            { 409, Resource.String.FWDPGM_MSG_FWD_SRXL_SETTINGS },
            { 410, Resource.String.FWDPGM_MSG_FWD_SIGNAL_QUALITY },
            { 411, Resource.String.FWDPGM_MSG_FWD_RSSI_UNITS },
            { 412, Resource.String.FWDPGM_MSG_FWD_ENTER_BIND },
            { 413, Resource.String.FWDPGM_MSG_FWD_DREXPO },
            { 414, Resource.String.FWDPGM_MSG_FWD_SURFACE_SETTINGS },
            { 415, Resource.String.FWDPGM_MSG_FWD_MIN_ABSTRAVEL },
            { 416, Resource.String.FWDPGM_MSG_FWD_MAX_ABSTRAVEL },
            { 417, Resource.String.FWDPGM_MSG_FWD_AXIS_WEIGHT },
            { 418, Resource.String.FWDPGM_MSG_FWD_MIXES },
            { 419, Resource.String.FWDPGM_MSG_FWD_MIX_NORMAL },
            { 420, Resource.String.FWDPGM_MSG_FWD_MIX_POINT },
            { 421, Resource.String.FWDPGM_MSG_FWD_MASTER_CH },
            { 422, Resource.String.FWDPGM_MSG_FWD_SLAVE_CH },
            { 423, Resource.String.FWDPGM_MSG_FWD_TARGET_CH },
            { 424, Resource.String.FWDPGM_MSG_FWD_RATE_NEG },
            { 425, Resource.String.FWDPGM_MSG_FWD_RATE_POS },
            { 426, Resource.String.FWDPGM_MSG_FWD_OFFSET },
            { 427, Resource.String.FWDPGM_MSG_FWD_INCLUDE_MASTER_TRIM },
            { 428, Resource.String.FWDPGM_MSG_FWD_SWITCH },
            { 429, Resource.String.FWDPGM_MSG_FWD_CONDITION },
            { 430, Resource.String.FWDPGM_MSG_FWD_ONLY_WHEN_SAFE },
            { 431, Resource.String.FWDPGM_MSG_FWD_X1 },
            { 432, Resource.String.FWDPGM_MSG_FWD_X2 },
            { 433, Resource.String.FWDPGM_MSG_FWD_X3 },
            { 434, Resource.String.FWDPGM_MSG_FWD_X4 },
            { 435, Resource.String.FWDPGM_MSG_FWD_X5 },
            { 436, Resource.String.FWDPGM_MSG_FWD_X6 },
            { 437, Resource.String.FWDPGM_MSG_FWD_X7 },
            { 438, Resource.String.FWDPGM_MSG_FWD_X8 },
            { 439, Resource.String.FWDPGM_MSG_FWD_X9 },
            { 440, Resource.String.FWDPGM_MSG_FWD_X10 },
            { 441, Resource.String.FWDPGM_MSG_FWD_Y1 },
            { 442, Resource.String.FWDPGM_MSG_FWD_Y2 },
            { 443, Resource.String.FWDPGM_MSG_FWD_Y3 },
            { 444, Resource.String.FWDPGM_MSG_FWD_Y4 },
            { 445, Resource.String.FWDPGM_MSG_FWD_Y5 },
            { 446, Resource.String.FWDPGM_MSG_FWD_Y6 },
            { 447, Resource.String.FWDPGM_MSG_FWD_Y7 },
            { 448, Resource.String.FWDPGM_MSG_FWD_Y8 },
            { 449, Resource.String.FWDPGM_MSG_FWD_Y9 },
            { 450, Resource.String.FWDPGM_MSG_FWD_Y10 },
            { 451, Resource.String.FWDPGM_MSG_FWD_MIX_01 },
            { 452, Resource.String.FWDPGM_MSG_FWD_MIX_02 },
            { 453, Resource.String.FWDPGM_MSG_FWD_MIX_03 },
            { 454, Resource.String.FWDPGM_MSG_FWD_MIX_04 },
            { 455, Resource.String.FWDPGM_MSG_FWD_MIX_05 },
            { 456, Resource.String.FWDPGM_MSG_FWD_MIX_06 },
            { 457, Resource.String.FWDPGM_MSG_FWD_MIX_07 },
            { 458, Resource.String.FWDPGM_MSG_FWD_MIX_08 },
            { 459, Resource.String.FWDPGM_MSG_FWD_MIX_09 },
            { 460, Resource.String.FWDPGM_MSG_FWD_MIX_10 },
            { 461, Resource.String.FWDPGM_MSG_FWD_MIX_11 },
            { 462, Resource.String.FWDPGM_MSG_FWD_MIX_12 },
            { 463, Resource.String.FWDPGM_MSG_FWD_MIX_13 },
            { 464, Resource.String.FWDPGM_MSG_FWD_MIX_14 },
            { 465, Resource.String.FWDPGM_MSG_FWD_MIX_15 },
            { 466, Resource.String.FWDPGM_MSG_FWD_MIX_16 },
            { 467, Resource.String.FWDPGM_MSG_FWD_MIX_17 },
            { 468, Resource.String.FWDPGM_MSG_FWD_MIX_18 },
            { 469, Resource.String.FWDPGM_MSG_FWD_MIX_19 },
            { 470, Resource.String.FWDPGM_MSG_FWD_MIX_20 },
            { 471, Resource.String.FWDPGM_MSG_FWD_SAFE_SEL_CHAN },
            { 472, Resource.String.FWDPGM_MSG_FWD_ADV_AS3X },
            { 473, Resource.String.FWDPGM_MSG_FWD_ADV_RATE },
            { 474, Resource.String.FWDPGM_MSG_FWD_ADV_SAFE },
            { 475, Resource.String.FWDPGM_MSG_FWD_ADV_ATTITUDE },
            { 476, Resource.String.FWDPGM_MSG_FWD_AS3X },
            { 477, Resource.String.FWDPGM_MSG_FWD_AS3X_SETTINGS },
            { 478, Resource.String.FWDPGM_MSG_FWD_AS3X_GAINS },
            { 479, Resource.String.FWDPGM_MSG_FWD_RATE_SETTINGS },
            { 480, Resource.String.FWDPGM_MSG_FWD_RATE_GAINS },
            { 481, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 482, Resource.String.FWDPGM_MSG_FWD_SAFE_SETTINGS },
            { 483, Resource.String.FWDPGM_MSG_FWD_SAFE_GAINS },
            { 484, Resource.String.FWDPGM_MSG_FWD_ATTITUDE_SETTINGS },
            { 485, Resource.String.FWDPGM_MSG_FWD_ATTITUDE_GAINS },
            { 486, Resource.String.FWDPGM_MSG_FWD_ATTITUDE_TRIM },
            { 487, Resource.String.FWDPGM_MSG_FWD_ENVELOPE },
            { 488, Resource.String.FWDPGM_MSG_FWD_ENVELOPE_ANGLES },
            { 489, Resource.String.FWDPGM_MSG_FWD_ROLL_RIGHT },
            { 490, Resource.String.FWDPGM_MSG_FWD_ROLL_LEFT },
            { 491, Resource.String.FWDPGM_MSG_FWD_PITCH_DOWN },
            { 492, Resource.String.FWDPGM_MSG_FWD_PITCH_UP },
            { 493, Resource.String.FWDPGM_MSG_FWD_PANIC_YAW_COMP },
            { 494, Resource.String.FWDPGM_MSG_FWD_THR_TO_PITCH },
            { 495, Resource.String.FWDPGM_MSG_FWD_LOW_THR_TO_PITCH },
            { 496, Resource.String.FWDPGM_MSG_FWD_HIGH_THR_TO_PITCH },
            { 497, Resource.String.FWDPGM_MSG_FWD_LOW_THROTTLE },
            { 498, Resource.String.FWDPGM_MSG_FWD_HIGH_THROTTLE },
            { 499, Resource.String.FWDPGM_MSG_FWD_THRESHOLD },
            { 500, Resource.String.FWDPGM_MSG_FWD_ANGLE },
            { 501, Resource.String.FWDPGM_MSG_FWD_LINEAR },
            { 502, Resource.String.FWDPGM_MSG_FWD_FAILSAFE_ANGLES },
            { 503, Resource.String.FWDPGM_MSG_FWD_MOUNT_ANGLES },
            { 504, Resource.String.FWDPGM_MSG_FWD_SAFE_MODE },
            { 505, Resource.String.FWDPGM_MSG_FWD_SAFE_SELECT },
            { 506, Resource.String.FWDPGM_MSG_FWD_CHAN_PROC_MODE },
            { 507, Resource.String.FWDPGM_MSG_FWD_HEADING_DPS_LIMIT },
            { 508, Resource.String.FWDPGM_MSG_FWD_PANIC_FLIGHT_MODE },
            { 509, Resource.String.FWDPGM_MSG_FWD_SAFE_FAILSAFE_FLIGHT_MODE },
            { 510, Resource.String.FWDPGM_MSG_FWD_SAFE_SELECT_DEFAULT_FM },
            { 511, Resource.String.FWDPGM_MSG_FWD_DEFAULT_FM },
            { 512, Resource.String.FWDPGM_MSG_FWD_BIND_PLUG_SAFE_TOGGLE },
            { 513, Resource.String.FWDPGM_MSG_FWD_THROTTLE },
            { 514, Resource.String.FWDPGM_MSG_FWD_LOW },
            { 515, Resource.String.FWDPGM_MSG_FWD_IDLE },
            { 516, Resource.String.FWDPGM_MSG_FWD_HOVER },
            { 517, Resource.String.FWDPGM_MSG_FWD_HIGH },
            { 518, Resource.String.FWDPGM_MSG_FWD_ACCEL },
            { 519, Resource.String.FWDPGM_MSG_FWD_ESC },
            { 520, Resource.String.FWDPGM_MSG_FWD_DECAY },
            { 521, Resource.String.FWDPGM_MSG_FWD_SAVE_TO_BACKUP },
            { 522, Resource.String.FWDPGM_MSG_FWD_RESTORE_FROM_BACKUP },
            { 523, Resource.String.FWDPGM_MSG_FWD_RELATIVE_ABSOLUTE_GAIN },
            { 524, Resource.String.FWDPGM_MSG_FWD_DEVELOPER_SETTINGS },
            { 525, Resource.String.FWDPGM_MSG_FWD_FIRST_TIME_SAFE_SETUP },
            { 526, Resource.String.FWDPGM_MSG_FWD_WARN_AS3X_TUNED_1 },
            { 527, Resource.String.FWDPGM_MSG_FWD_WARN_AS3X_TUNED_2 },
            { 528, Resource.String.FWDPGM_MSG_FWD_WARN_AS3X_TUNED_3 },
            { 529, Resource.String.FWDPGM_MSG_FWD_WARN_AS3X_TUNED_4 },
            { 530, Resource.String.FWDPGM_MSG_FWD_WARN_AS3X_TUNED_5 },
            { 531, Resource.String.FWDPGM_MSG_FWD_WARN_AS3X_TUNED_6 },
            { 532, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 533, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 534, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 535, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 536, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 537, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 538, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_LEVEL_1 },
            { 539, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_LEVEL_2 },
            { 540, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_LEVEL_3 },
            { 541, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_LEVEL_4 },
            { 542, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_LEVEL_5 },
            { 543, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_NOSE_1 },
            { 544, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_NOSE_2 },
            { 545, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_NOSE_3 },
            { 546, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_NOSE_4 },
            { 547, Resource.String.FWDPGM_MSG_FWD_ORIENTATION_NOSE_5 },
            { 548, Resource.String.FWDPGM_MSG_FWD_CONTINUE },
            { 549, Resource.String.FWDPGM_MSG_FWD_AIRCRAFT_SENSITIVITY },
            { 550, Resource.String.FWDPGM_MSG_FWD_ANGLE_LIMITS },
            { 551, Resource.String.FWDPGM_MSG_FWD_OTHER_SETTINGS },
            { 552, Resource.String.FWDPGM_MSG_FWD_SKIP },
            { 553, Resource.String.FWDPGM_MSG_FWD_SET_ORIENT_MANUALLY },
            { 554, Resource.String.FWDPGM_MSG_FWD_BLANK },
            { 555, Resource.String.FWDPGM_MSG_FWD_WARNING },
            { 556, Resource.String.FWDPGM_MSG_FWD_WARN_RESET_1 },
            { 557, Resource.String.FWDPGM_MSG_FWD_WARN_RESET_2 },
            { 558, Resource.String.FWDPGM_MSG_FWD_WARN_RESET_3 },
            { 559, Resource.String.FWDPGM_MSG_FWD_WARN_RESET_4 },
            { 560, Resource.String.FWDPGM_MSG_FWD_WARN_RESET_5 },
            { 561, Resource.String.FWDPGM_MSG_FWD_WARN_BACKUP_1 },
            { 562, Resource.String.FWDPGM_MSG_FWD_WARN_BACKUP_2 },
            { 563, Resource.String.FWDPGM_MSG_FWD_WARN_BACKUP_3 },
            { 564, Resource.String.FWDPGM_MSG_FWD_WARN_BACKUP_4 },
            { 565, Resource.String.FWDPGM_MSG_FWD_WARN_BACKUP_5 },
            { 566, Resource.String.FWDPGM_MSG_FWD_WARN_RESTORE_1 },
            { 567, Resource.String.FWDPGM_MSG_FWD_WARN_RESTORE_2 },
            { 568, Resource.String.FWDPGM_MSG_FWD_WARN_RESTORE_3 },
            { 569, Resource.String.FWDPGM_MSG_FWD_WARN_RESTORE_4 },
            { 570, Resource.String.FWDPGM_MSG_FWD_WARN_RESTORE_5 },
            { 571, Resource.String.FWDPGM_MSG_FWD_PID },
            { 572, Resource.String.FWDPGM_MSG_FWD_MODE },
            { 573, Resource.String.FWDPGM_MSG_FWD_COPY_FLIGHT_MODE_SETTINGS },
            { 574, Resource.String.FWDPGM_MSG_FWD_SOURCE_FLIGHT_MODE },
            { 575, Resource.String.FWDPGM_MSG_FWD_TARGET_FLIGHT_MODE },
            { 576, Resource.String.FWDPGM_MSG_FWD_UTILITIES },
            { 577, Resource.String.FWDPGM_MSG_FWD_ADVANCED_GAIN_CHANNELS },
            { 578, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_1 },
            { 579, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_2 },
            { 580, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_3 },
            { 581, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_4 },
            { 582, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_5 },
            { 583, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_6 },
            { 584, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_7 },
            { 585, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_8 },
            { 586, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_9 },
            { 587, Resource.String.FWDPGM_MSG_FWD_GAIN_CHANNEL_10 },
            { 588, Resource.String.FWDPGM_MSG_FWD_GAIN_WILL_BE_CAPT_1 },
            { 589, Resource.String.FWDPGM_MSG_FWD_GAIN_WILL_BE_CAPT_2 },
            { 590, Resource.String.FWDPGM_MSG_FWD_GAINS_CAPT_1 },
            { 591, Resource.String.FWDPGM_MSG_FWD_GAINS_CAPT_2 },
            { 592, Resource.String.FWDPGM_MSG_FWD_GAINS_CAPT_3 },
            { 593, Resource.String.FWDPGM_MSG_FWD_SURE_OVER_TARGET_1 },
            { 594, Resource.String.FWDPGM_MSG_FWD_SURE_OVER_TARGET_2 },
            { 595, Resource.String.FWDPGM_MSG_FWD_SURE_OVER_TARGET_3 },
            { 596, Resource.String.FWDPGM_MSG_FWD_POS_UP_NEG_DN },
            { 597, Resource.String.FWDPGM_MSG_FWD_BEFORE_SAFE_SETUP_1 },
            { 598, Resource.String.FWDPGM_MSG_FWD_BEFORE_SAFE_SETUP_2 },
            { 599, Resource.String.FWDPGM_MSG_FWD_BEFORE_SAFE_SETUP_3 },
            { 600, Resource.String.FWDPGM_MSG_FWD_NO },
            { 601, Resource.String.FWDPGM_MSG_FWD_YES },
            { 602, Resource.String.FWDPGM_MSG_FWD_WHEN_FM_SEEN_1 },
            { 603, Resource.String.FWDPGM_MSG_FWD_WHEN_FM_SEEN_2 },
            { 604, Resource.String.FWDPGM_MSG_FWD_WHEN_FM_SEEN_3 },
            { 605, Resource.String.FWDPGM_MSG_FWD_WHEN_FM_SEEN_4 },
            { 606, Resource.String.FWDPGM_MSG_FWD_WHEN_FM_SEEN_5 },
            { 607, Resource.String.FWDPGM_MSG_FWD_NONE },
            { 608, Resource.String.FWDPGM_MSG_FWD_WARN_COPY_FM_1 },
            { 609, Resource.String.FWDPGM_MSG_FWD_WARN_COPY_FM_2 },
            { 610, Resource.String.FWDPGM_MSG_FWD_WARN_COPY_FM_3 },
            { 611, Resource.String.FWDPGM_MSG_FWD_FIXED_ADJ_GAIN },
            { 612, Resource.String.FWDPGM_MSG_FWD_FIXED },
            { 613, Resource.String.FWDPGM_MSG_FWD_ADJUSTABLE },
            { 614, Resource.String.FWDPGM_MSG_FWD_HEADING_GAIN },
            { 615, Resource.String.FWDPGM_MSG_FWD_NOSE_UP_ROLL_RIGHT },
            { 616, Resource.String.FWDPGM_MSG_FWD_NOSE_DN_ROLL_LEFT },
            { 617, Resource.String.FWDPGM_MSG_FWD_SAFE_THR_TO_PITCH },
            { 618, Resource.String.FWDPGM_MSG_FWD_CAUTION_YAW },
            { 619, Resource.String.FWDPGM_MSG_FWD_HEAD_SPEED },
            { 620, Resource.String.FWDPGM_MSG_FWD_PINION },
            { 621, Resource.String.FWDPGM_MSG_FWD_MAIN_GEAR },
            { 622, Resource.String.FWDPGM_MSG_FWD_MOTOR_POLES },
            { 623, Resource.String.FWDPGM_MSG_FWD_RPM_SENSOR },
            { 624, Resource.String.FWDPGM_MSG_FWD_OVERV_THRESH },
            { 625, Resource.String.FWDPGM_MSG_12V_SERVO_BUS },
            { 626, Resource.String.FWDPGM_MSG_FWD_SHOW_ADVANCED_MENUS },
            { 627, Resource.String.FWDPGM_MSG_FWD_S_PERF_MODE },
            { 628, Resource.String.FWDPGM_MSG_FWD_S_STAB_MODE },
            { 629, Resource.String.FWDPGM_MSG_FWD_S_DRIVE_MODE },
            { 630, Resource.String.FWDPGM_MSG_FWD_S_STEERING },
            { 631, Resource.String.FWDPGM_MSG_FWD_S_THROTTLE },
            { 632, Resource.String.FWDPGM_MSG_FWD_S_BRAKE },
            { 633, Resource.String.FWDPGM_MSG_FWD_S_AUX1 },
            { 634, Resource.String.FWDPGM_MSG_FWD_S_AUX2 },
            { 635, Resource.String.FWDPGM_MSG_FWD_S_AUX3 },
            { 636, Resource.String.FWDPGM_MSG_FWD_S_AUX4 },
            { 637, Resource.String.FWDPGM_MSG_FWD_S_AUX5 },
            { 638, Resource.String.FWDPGM_MSG_FWD_S_FLYWHEEL },
            { 639, Resource.String.FWDPGM_MSG_FWD_S_GAIN },
        };
    }
}
