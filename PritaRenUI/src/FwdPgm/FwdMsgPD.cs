/*
 * Turns integer message IDs into display text for the UI by checking three sources in a fixed
 * order. Message first looks in a table of override strings that AddOverride fills at run time. If
 * the ID has no override, it looks in a fixed table that maps each ID to an Android string
 * resource. If neither has the ID, it builds a "Field ID <n>" placeholder. Both tables are static,
 * so an override set once changes what every later Message call in the process returns for that
 * ID. The public constants define the ID space, 0 to 248, and every one of them is a key of the
 * resource table.
 */
namespace PritaRen.UI.FwdPgm
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Android.Content.Res;

    /// <summary>
    /// Static class with no instances, so callers reach the constants, the tables and both methods
    /// through the type name, for example FwdMsgPD.Message(resources, FwdMsgPD.MSG_FWD_PD_Roll).
    /// Among the shown members, only AddOverride changes state after the type is initialised, and
    /// it changes only the override table.
    /// </summary>
    public static class FwdMsgPD
    {
        /// <summary>
        /// Override table keyed by message ID. The readonly modifier fixes the dictionary
        /// reference, but AddOverride still adds and replaces its entries. No member of this class
        /// removes an entry, so an override stays in effect for the rest of the process. Message
        /// consults this table before _PDMap, so an entry here hides the resource string for the
        /// same ID. The table starts empty, so until AddOverride runs, Message answers only from
        /// the resource table or with the placeholder.
        /// </summary>
        private static readonly Dictionary<int, string> _MsgOverrides = new Dictionary<int, string>();
        /// <summary>
        /// Fixed table from message ID to the generated Android resource ID of that message's
        /// string; Message passes the second value to Resources.GetString to get text for the
        /// current configuration. A collection initializer builds the table by calling Add once per
        /// entry. If an ID were listed twice, Add would throw ArgumentException while the type
        /// initialiser runs, and every later use of the class would fail with
        /// TypeInitializationException. The keys are const fields with compile-time values, so it
        /// does not matter that they are declared below this initializer. Each ID from 0 to 248
        /// appears here exactly once; MAXENTRY is not listed as a key.
        /// </summary>
        private static Dictionary<int, int> _PDMap = new Dictionary<int, int>() 
        {
            {FwdMsgPD.MSG_FWD_PD_BLANK,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_BLANK},
            { FwdMsgPD.MSG_FWD_PD_Off,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Off},
            { FwdMsgPD.MSG_FWD_PD_On,                   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_On},
            { FwdMsgPD.MSG_FWD_PD_Inh,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Inh},
            { FwdMsgPD.MSG_FWD_PD_Act,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Act},
            { FwdMsgPD.MSG_FWD_PD_Inhibit,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Inhibit},
            { FwdMsgPD.MSG_FWD_PD_Active,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Active},
            { FwdMsgPD.MSG_FWD_PD_ChkboxOff,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ChkboxOff},
            { FwdMsgPD.MSG_FWD_PD_ChkboxOn,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ChkboxOn},
            { FwdMsgPD.MSG_FWD_PD_Roll,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Roll},
            { FwdMsgPD.MSG_FWD_PD_Pitch,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Pitch},
            { FwdMsgPD.MSG_FWD_PD_Yaw,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Yaw},
            { FwdMsgPD.MSG_FWD_PD_Inhibit_FM,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Inhibit_FM},
            { FwdMsgPD.MSG_FWD_PD_Gear,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Gear},
            { FwdMsgPD.MSG_FWD_PD_Aux1,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Aux1},
            { FwdMsgPD.MSG_FWD_PD_Aux2,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Aux2},
            { FwdMsgPD.MSG_FWD_PD_Aux3,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Aux3},
            { FwdMsgPD.MSG_FWD_PD_Aux4,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Aux4},
            { FwdMsgPD.MSG_FWD_PD_Aux5,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Aux5},
            { FwdMsgPD.MSG_FWD_PD_Aux6,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Aux6},
            { FwdMsgPD.MSG_FWD_PD_Aux7,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_Aux7},
            { FwdMsgPD.MSG_FWD_PD_XP1,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP1},
            { FwdMsgPD.MSG_FWD_PD_XP2,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP2},
            { FwdMsgPD.MSG_FWD_PD_XP3,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP3},
            { FwdMsgPD.MSG_FWD_PD_XP4,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP4},
            { FwdMsgPD.MSG_FWD_PD_XP5,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP5},
            { FwdMsgPD.MSG_FWD_PD_XP6,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP6},
            { FwdMsgPD.MSG_FWD_PD_XP7,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP7},
            { FwdMsgPD.MSG_FWD_PD_XP8,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XP8},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_1,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_1},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_2,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_2},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_3,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_3},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_4,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_4},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_5,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_5},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_6,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_6},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_7,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_7},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_8,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_8},
            { FwdMsgPD.MSG_FWD_PD_NONE,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_NONE},
            { FwdMsgPD.MSG_FWD_PD_A,                    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_A},
            { FwdMsgPD.MSG_FWD_PD_B,                    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_B},
            { FwdMsgPD.MSG_FWD_PD_BOTH,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_BOTH},
            { FwdMsgPD.MSG_FWD_PD_5MS,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_5MS},
            { FwdMsgPD.MSG_FWD_PD_10MS,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_10MS},
            { FwdMsgPD.MSG_FWD_PD_15MS,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_15MS},
            { FwdMsgPD.MSG_FWD_PD_20MS,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_20MS},
            { FwdMsgPD.MSG_FWD_PD_5_5MS,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_5_5MS},
            { FwdMsgPD.MSG_FWD_PD_11MS,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_11MS},
            { FwdMsgPD.MSG_FWD_PD_22MS,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_22MS},
            { FwdMsgPD.MSG_FWD_PD_0_25X,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_0_25X},
            { FwdMsgPD.MSG_FWD_PD_0_5X,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_0_5X},
            { FwdMsgPD.MSG_FWD_PD_1X,                   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_1X},
            { FwdMsgPD.MSG_FWD_PD_2X,                   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_2X},
            { FwdMsgPD.MSG_FWD_PD_4X,                   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_4X},
            { FwdMsgPD.MSG_FWD_PD_CHAN_INH,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_INH},
            { FwdMsgPD.MSG_FWD_PD_CHAN_01,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_01},
            { FwdMsgPD.MSG_FWD_PD_CHAN_02,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_02},
            { FwdMsgPD.MSG_FWD_PD_CHAN_03,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_03},
            { FwdMsgPD.MSG_FWD_PD_CHAN_04,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_04},
            { FwdMsgPD.MSG_FWD_PD_CHAN_05,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_05},
            { FwdMsgPD.MSG_FWD_PD_CHAN_06,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_06},
            { FwdMsgPD.MSG_FWD_PD_CHAN_07,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_07},
            { FwdMsgPD.MSG_FWD_PD_CHAN_08,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_08},
            { FwdMsgPD.MSG_FWD_PD_CHAN_09,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_09},
            { FwdMsgPD.MSG_FWD_PD_CHAN_10,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_10},
            { FwdMsgPD.MSG_FWD_PD_CHAN_11,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_11},
            { FwdMsgPD.MSG_FWD_PD_CHAN_12,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_12},
            { FwdMsgPD.MSG_FWD_PD_CHAN_13,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_13},
            { FwdMsgPD.MSG_FWD_PD_CHAN_14,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_14},
            { FwdMsgPD.MSG_FWD_PD_CHAN_15,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_15},
            { FwdMsgPD.MSG_FWD_PD_CHAN_16,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_16},
            { FwdMsgPD.MSG_FWD_PD_CHAN_17,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_17},
            { FwdMsgPD.MSG_FWD_PD_CHAN_18,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_18},
            { FwdMsgPD.MSG_FWD_PD_CHAN_19,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_19},
            { FwdMsgPD.MSG_FWD_PD_CHAN_20,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_20},
            { FwdMsgPD.MSG_FWD_PD_CHAN_21,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_21},
            { FwdMsgPD.MSG_FWD_PD_CHAN_22,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_22},
            { FwdMsgPD.MSG_FWD_PD_CHAN_23,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_23},
            { FwdMsgPD.MSG_FWD_PD_CHAN_24,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_24},
            { FwdMsgPD.MSG_FWD_PD_CHAN_25,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_25},
            { FwdMsgPD.MSG_FWD_PD_CHAN_26,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_26},
            { FwdMsgPD.MSG_FWD_PD_CHAN_27,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_27},
            { FwdMsgPD.MSG_FWD_PD_CHAN_28,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_28},
            { FwdMsgPD.MSG_FWD_PD_CHAN_29,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_29},
            { FwdMsgPD.MSG_FWD_PD_CHAN_30,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_30},
            { FwdMsgPD.MSG_FWD_PD_CHAN_31,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_31},
            { FwdMsgPD.MSG_FWD_PD_CHAN_32,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CHAN_32},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_1,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_1},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_2,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_2},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_3,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_3},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_4,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_4},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_5,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_5},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_6,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_6},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_7,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_7},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_AS3K_8,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_AS3K_8},
            { FwdMsgPD.MSG_FWD_PD_FS_Inhibit,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FS_Inhibit},
            { FwdMsgPD.MSG_FWD_PD_FS_HoldLast,          _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FS_HoldLast},
            { FwdMsgPD.MSG_FWD_PD_FS_Preset,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FS_Preset},
            { FwdMsgPD.MSG_FWD_PD_FS_Custom,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FS_Custom},
            { FwdMsgPD.MSG_FWD_PD_FS_BindPlug,          _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FS_BindPlug},
            { FwdMsgPD.MSG_FWD_PD_FS_BPCustom,          _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FS_BPCustom},
            { FwdMsgPD.MSG_FWD_PD_AF_Type_Standard,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_AF_Type_Standard},
            { FwdMsgPD.MSG_FWD_PD_AF_Type_SportScale,   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_AF_Type_SportScale},
            { FwdMsgPD.MSG_FWD_PD_AF_Type_3D,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_AF_Type_3D},
            { FwdMsgPD.MSG_FWD_PD_AF_Type_Custom,       _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_AF_Type_Custom},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_0,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_0},
            { FwdMsgPD.MSG_FWD_PD_PWM_SERVO,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PWM_SERVO},
            { FwdMsgPD.MSG_FWD_PD_PPM,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PPM},
            { FwdMsgPD.MSG_FWD_PD_FLIGHT_LOG,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FLIGHT_LOG},
            { FwdMsgPD.MSG_FWD_PD_REMOTE_RX,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_REMOTE_RX},
            { FwdMsgPD.MSG_FWD_PD_SRXL,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_SRXL},
            { FwdMsgPD.MSG_FWD_PD_SRXL_BIDIR,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_SRXL_BIDIR},
            { FwdMsgPD.MSG_FWD_PD_XFIRE_CRSF,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_XFIRE_CRSF},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_1,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_1},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_2,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_2},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_3,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_3},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_4,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_4},
            { FwdMsgPD.MSG_FWD_PD_SPM_VTX,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_SPM_VTX},
            { FwdMsgPD.MSG_FWD_PD_TBS_SMARTAUDIO,       _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_TBS_SMARTAUDIO},
            { FwdMsgPD.MSG_FWD_PD_IRC_TRAMP,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_IRC_TRAMP},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_5,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_5},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_6,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_6},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_7,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_7},
            { FwdMsgPD.MSG_FWD_PD_PROT_RFU_8,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROT_RFU_8},
            { FwdMsgPD.MSG_FWD_PD_STAT_REMOTE_CONNECT,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_REMOTE_CONNECT},
            { FwdMsgPD.MSG_FWD_PD_STAT_SENSOR_STABLE,   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_SENSOR_STABLE},
            { FwdMsgPD.MSG_FWD_PD_STAT_CENTER_STICKS,   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_CENTER_STICKS},
            { FwdMsgPD.MSG_FWD_PD_STAT_READY,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_READY},
            { FwdMsgPD.MSG_FWD_PD_STAT_READY_NO_SENSOR, _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_READY_NO_SENSOR},
            { FwdMsgPD.MSG_FWD_PD_STAT_INIT_SETUP_REQ,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_INIT_SETUP_REQ},  
            { FwdMsgPD.MSG_FWD_PD_STAT_RFU_2,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_RFU_2},  
            { FwdMsgPD.MSG_FWD_PD_STAT_RFU_3,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_RFU_3},  
            { FwdMsgPD.MSG_FWD_PD_STAT_RFU_4,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_RFU_4},  
            { FwdMsgPD.MSG_FWD_PD_STAT_RFU_5,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_RFU_5},  
            { FwdMsgPD.MSG_FWD_PD_STAT_RFU_6,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_RFU_6},  
            { FwdMsgPD.MSG_FWD_PD_STAT_RFU_7,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_RFU_7},  
            { FwdMsgPD.MSG_FWD_PD_STAT_RFU_8,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_STAT_RFU_8},  
            { FwdMsgPD.MSG_FWD_PD_70HZ,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_70HZ},
            { FwdMsgPD.MSG_FWD_PD_90HZ,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_90HZ},
            { FwdMsgPD.MSG_FWD_PD_200HZ,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_200HZ},
            { FwdMsgPD.MSG_FWD_PD_333HZ,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_333HZ},
            { FwdMsgPD.MSG_FWD_PD_490HZ,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_490HZ},
            { FwdMsgPD.MSG_FWD_PD_560HZ,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_560HZ},
            { FwdMsgPD.MSG_FWD_PD_NORMAL,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_NORMAL},
            { FwdMsgPD.MSG_FWD_PD_REVERSE,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_REVERSE},
            { FwdMsgPD.MSG_FWD_PD_NORMAL_SWASH,         _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_NORMAL_SWASH},
            { FwdMsgPD.MSG_FWD_PD_CCPM_120,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_120},
            { FwdMsgPD.MSG_FWD_PD_CCPM_120_REV,         _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_120_REV},
            { FwdMsgPD.MSG_FWD_PD_CCPM_135,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_135},
            { FwdMsgPD.MSG_FWD_PD_CCPM_135_REV,         _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_135_REV},
            { FwdMsgPD.MSG_FWD_PD_CCPM_140,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_140},
            { FwdMsgPD.MSG_FWD_PD_CCPM_140_REV,         _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_140_REV},
            { FwdMsgPD.MSG_FWD_PD_CCPM_3_90,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_3_90},
            { FwdMsgPD.MSG_FWD_PD_CCPM_3_90_REV,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_3_90_REV},
            { FwdMsgPD.MSG_FWD_PD_CCPM_4_90,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_4_90},
            { FwdMsgPD.MSG_FWD_PD_CCPM_4_90_REV,        _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_4_90_REV},
            { FwdMsgPD.MSG_FWD_PD_CCPM_2_180,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_2_180},
            { FwdMsgPD.MSG_FWD_PD_CCPM_2_180_REV,       _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CCPM_2_180_REV},
            { FwdMsgPD.MSG_FWD_PD_CLOCKWISE,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CLOCKWISE},
            { FwdMsgPD.MSG_FWD_PD_COUNTER_CLOCKWISE,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_COUNTER_CLOCKWISE},
            { FwdMsgPD.MSG_FWD_PD_BEGIN,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_BEGIN},
            { FwdMsgPD.MSG_FWD_PD_SAVE,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_SAVE},
            { FwdMsgPD.MSG_FWD_PD_CANCEL,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_CANCEL},
            { FwdMsgPD.MSG_FWD_PD_UP,                   _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_UP},
            { FwdMsgPD.MSG_FWD_PD_DOWN,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_DOWN},
            { FwdMsgPD.MSG_FWD_PD_RETRACTED,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_RETRACTED},
            { FwdMsgPD.MSG_FWD_PD_EXTENDED,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_EXTENDED},
            { FwdMsgPD.MSG_FWD_PD_115200,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_115200},
            { FwdMsgPD.MSG_FWD_PD_400000,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_400000},
            { FwdMsgPD.MSG_FWD_SIGNAL_INH,              _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_SIGNAL_INH},
            { FwdMsgPD.MSG_FWD_SIGNAL_RSSI,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_SIGNAL_RSSI},
            { FwdMsgPD.MSG_FWD_SIGNAL_FLIGHT_LOG,       _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_SIGNAL_FLIGHT_LOG},
            { FwdMsgPD.MSG_FWD_SIGNAL_BOTH,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_SIGNAL_BOTH},
            { FwdMsgPD.MSG_FWD_RSSI_DBM,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_RSSI_DBM},
            { FwdMsgPD.MSG_FWD_RSSI_PERCENT,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_RSSI_PERCENT},
            { FwdMsgPD.MSG_FWD_PD_MIX_NORMAL,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_MIX_NORMAL},
            { FwdMsgPD.MSG_FWD_PD_MIX_CURVE,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_MIX_CURVE},
            { FwdMsgPD.MSG_FWD_PD_ANGLE_DEMAND,         _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ANGLE_DEMAND},
            { FwdMsgPD.MSG_FWD_PD_ENVELOPE,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ENVELOPE},
            { FwdMsgPD.MSG_FWD_PD_TX_MODEL,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_TX_MODEL},
            { FwdMsgPD.MSG_FWD_PD_RX_MODEL,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_RX_MODEL},
            { FwdMsgPD.MSG_FWD_PD_FLIGHT_MODE_CH,       _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FLIGHT_MODE_CH},
            { FwdMsgPD.MSG_FWD_PD_FM_INH,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_INH},
            { FwdMsgPD.MSG_FWD_PD_FM_1,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_1},
            { FwdMsgPD.MSG_FWD_PD_FM_2,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_2},
            { FwdMsgPD.MSG_FWD_PD_FM_3,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_3},
            { FwdMsgPD.MSG_FWD_PD_FM_4,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_4},
            { FwdMsgPD.MSG_FWD_PD_FM_5,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_5},
            { FwdMsgPD.MSG_FWD_PD_FM_6,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_6},
            { FwdMsgPD.MSG_FWD_PD_FM_7,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_7},
            { FwdMsgPD.MSG_FWD_PD_FM_8,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_8},
            { FwdMsgPD.MSG_FWD_PD_FM_9,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_9},
            { FwdMsgPD.MSG_FWD_PD_FM_10,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_10},
            { FwdMsgPD.MSG_FWD_PD_FM_INH_TXT,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_INH_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_1_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_1_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_2_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_2_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_3_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_3_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_4_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_4_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_5_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_5_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_6_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_6_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_7_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_7_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_8_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_8_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_9_TXT,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_9_TXT},
            { FwdMsgPD.MSG_FWD_PD_FM_10_TXT,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FM_10_TXT},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_1,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_1},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_2,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_2},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_3,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_3},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_4,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_4},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_5,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_5},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_6,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_6},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_7,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_7},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_FOREAFT_8,     _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_FOREAFT_8},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_1,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_1},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_2,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_2},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_3,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_3},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_4,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_4},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_5,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_5},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_6,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_6},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_7,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_7},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_TRANSVERSE_8,  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_TRANSVERSE_8},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_1,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_1},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_2,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_2},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_3,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_3},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_4,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_4},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_5,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_5},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_6,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_6},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_7,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_7},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_VERTICAL_8,    _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_VERTICAL_8},
            { FwdMsgPD.MSG_FWD_PD_ORIENT_INVALID,       _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ORIENT_INVALID},
            { FwdMsgPD.MSG_FWD_PD_ABSOLUTE,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ABSOLUTE},
            { FwdMsgPD.MSG_FWD_PD_RELATIVE,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_RELATIVE},
            { FwdMsgPD.MSG_FWD_PD_LOW,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_LOW},
            { FwdMsgPD.MSG_FWD_PD_MEDIUM,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_MEDIUM},
            { FwdMsgPD.MSG_FWD_PD_HIGH,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_HIGH},
            { FwdMsgPD.MSG_FWD_PD_DOCILE,               _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_DOCILE},
            { FwdMsgPD.MSG_FWD_PD_SENSITIVE,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_SENSITIVE},
            { FwdMsgPD.MSG_FWD_PD_AS3X,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_AS3X},
            { FwdMsgPD.MSG_FWD_PD_SAFE,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_SAFE},
            { FwdMsgPD.MSG_FWD_PD_RATE,                 _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_RATE},
            { FwdMsgPD.MSG_FWD_PD_ATTITUDE,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ATTITUDE},
            { FwdMsgPD.MSG_FWD_PD_PROPORTIONAL,         _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_PROPORTIONAL},
            { FwdMsgPD.MSG_FWD_PD_INTEGRAL,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_INTEGRAL},
            { FwdMsgPD.MSG_FWD_PD_DERIVATIVE,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_DERIVATIVE},
            { FwdMsgPD.MSG_FWD_PD_FIXED,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_FIXED},
            { FwdMsgPD.MSG_FWD_PD_ADJUSTABLE,           _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ADJUSTABLE},
            { FwdMsgPD.MSG_FWD_PD_DISABLED,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_DISABLED},
            { FwdMsgPD.MSG_FWD_PD_NITRO,                _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_NITRO},
            { FwdMsgPD.MSG_FWD_PD_GAS,                  _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_GAS},
            { FwdMsgPD.MSG_FWD_PD_ELECTRIC,             _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_ELECTRIC},
            { FwdMsgPD.MSG_FWD_PD_MIX_BRAKE,            _Microsoft.Android.Resource.Designer.Resource.String.FWDPGM_MSG_FWD_PD_MIX_BRAKE},        
        };

        /// <summary>
        /// The constants run from 0 upward by one, with no gaps, to 248, and each one is a key of
        /// _PDMap. Because they are public const values, the compiler copies them into any assembly
        /// that references them. Renumbering one therefore takes effect in those callers only after
        /// they are rebuilt. BLANK is 0, which is also default(int), so an int that was never
        /// assigned and is passed to Message resolves to the BLANK string.
        /// </summary>
        public const int MSG_FWD_PD_BLANK = 0;
        /// <summary>
        /// Off, On, Inh, Act, Inhibit and Active take six consecutive IDs, 1 to 6, and the two
        /// Chkbox entries follow at 7 and 8.
        /// </summary>
        public const int MSG_FWD_PD_Off = 1;
        public const int MSG_FWD_PD_On = 2;
        public const int MSG_FWD_PD_Inh = 3;
        public const int MSG_FWD_PD_Act = 4;
        public const int MSG_FWD_PD_Inhibit = 5;
        public const int MSG_FWD_PD_Active = 6;
        public const int MSG_FWD_PD_ChkboxOff = 7;
        public const int MSG_FWD_PD_ChkboxOn = 8;
        /// <summary>
        /// Roll, Pitch and Yaw are 9, 10 and 11, and Inhibit_FM and Gear follow at 12 and 13.
        /// </summary>
        public const int MSG_FWD_PD_Roll = 9;
        public const int MSG_FWD_PD_Pitch = 10;
        public const int MSG_FWD_PD_Yaw = 11;
        public const int MSG_FWD_PD_Inhibit_FM = 12;
        public const int MSG_FWD_PD_Gear = 13;
        /// <summary>
        /// Aux1 to Aux7 occupy 14 to 20, so Aux n has the ID 13 + n; for example, Aux3 is 13 + 3 =
        /// 16 and Aux7 is 20.
        /// </summary>
        public const int MSG_FWD_PD_Aux1 = 14;
        public const int MSG_FWD_PD_Aux2 = 15;
        public const int MSG_FWD_PD_Aux3 = 16;
        public const int MSG_FWD_PD_Aux4 = 17;
        public const int MSG_FWD_PD_Aux5 = 18;
        public const int MSG_FWD_PD_Aux6 = 19;
        public const int MSG_FWD_PD_Aux7 = 20;
        /// <summary>
        /// XP1 to XP8 occupy 21 to 28, directly after Aux7, so XP n has the ID 20 + n; for example,
        /// XP5 is 25.
        /// </summary>
        public const int MSG_FWD_PD_XP1 = 21;
        public const int MSG_FWD_PD_XP2 = 22;
        public const int MSG_FWD_PD_XP3 = 23;
        public const int MSG_FWD_PD_XP4 = 24;
        public const int MSG_FWD_PD_XP5 = 25;
        public const int MSG_FWD_PD_XP6 = 26;
        public const int MSG_FWD_PD_XP7 = 27;               /* Fields 21-27 are user defined for Std TX */
        public const int MSG_FWD_PD_XP8 = 28;               /* Fields 21-28 are user defined for 3D TX */
        /// <summary>
        /// The first eight-entry ORIENT run holds 29 to 36, so ORIENT_n is 28 + n; ORIENT_1 is 29
        /// and ORIENT_8 is 36.
        /// </summary>
        public const int MSG_FWD_PD_ORIENT_1 = 29;
        public const int MSG_FWD_PD_ORIENT_2 = 30;
        public const int MSG_FWD_PD_ORIENT_3 = 31;
        public const int MSG_FWD_PD_ORIENT_4 = 32;
        public const int MSG_FWD_PD_ORIENT_5 = 33;
        public const int MSG_FWD_PD_ORIENT_6 = 34;
        public const int MSG_FWD_PD_ORIENT_7 = 35;
        public const int MSG_FWD_PD_ORIENT_8 = 36;
        /// <summary>
        /// NONE, A, B and BOTH take 37 to 40, one after another, just past ORIENT_8.
        /// </summary>
        public const int MSG_FWD_PD_NONE = 37;
        public const int MSG_FWD_PD_A = 38;
        public const int MSG_FWD_PD_B = 39;
        public const int MSG_FWD_PD_BOTH = 40;
        /// <summary>
        /// The seven MS entries take 41 to 47 in the order declared here, so ID order follows
        /// declaration order and not the size of the number in each name.
        /// </summary>
        public const int MSG_FWD_PD_5MS = 41;
        public const int MSG_FWD_PD_10MS = 42;
        public const int MSG_FWD_PD_15MS = 43;
        public const int MSG_FWD_PD_20MS = 44;
        public const int MSG_FWD_PD_5_5MS = 45;
        public const int MSG_FWD_PD_11MS = 46;
        public const int MSG_FWD_PD_22MS = 47;
        /// <summary>
        /// The five X entries take 48 to 52, ending just below CHAN_INH.
        /// </summary>
        public const int MSG_FWD_PD_0_25X = 48;
        public const int MSG_FWD_PD_0_5X = 49;
        public const int MSG_FWD_PD_1X = 50;
        public const int MSG_FWD_PD_2X = 51;
        public const int MSG_FWD_PD_4X = 52;
        /// <summary>
        /// CHAN_INH sits at 53, one below CHAN_01, so channel n from 1 to 32 maps to 53 + n. For
        /// example, CHAN_01 is 54, CHAN_16 is 69 and CHAN_32 is 85. By the same formula, n = 0
        /// lands on CHAN_INH.
        /// </summary>
        public const int MSG_FWD_PD_CHAN_INH = 53;
        public const int MSG_FWD_PD_CHAN_01 = 54;
        public const int MSG_FWD_PD_CHAN_02 = 55;
        public const int MSG_FWD_PD_CHAN_03 = 56;
        public const int MSG_FWD_PD_CHAN_04 = 57;
        public const int MSG_FWD_PD_CHAN_05 = 58;
        public const int MSG_FWD_PD_CHAN_06 = 59;
        public const int MSG_FWD_PD_CHAN_07 = 60;
        public const int MSG_FWD_PD_CHAN_08 = 61;
        public const int MSG_FWD_PD_CHAN_09 = 62;
        public const int MSG_FWD_PD_CHAN_10 = 63;
        public const int MSG_FWD_PD_CHAN_11 = 64;
        public const int MSG_FWD_PD_CHAN_12 = 65;
        public const int MSG_FWD_PD_CHAN_13 = 66;
        public const int MSG_FWD_PD_CHAN_14 = 67;
        public const int MSG_FWD_PD_CHAN_15 = 68;
        public const int MSG_FWD_PD_CHAN_16 = 69;
        public const int MSG_FWD_PD_CHAN_17 = 70;
        public const int MSG_FWD_PD_CHAN_18 = 71;
        public const int MSG_FWD_PD_CHAN_19 = 72;
        public const int MSG_FWD_PD_CHAN_20 = 73;
        public const int MSG_FWD_PD_CHAN_21 = 74;
        public const int MSG_FWD_PD_CHAN_22 = 75;
        public const int MSG_FWD_PD_CHAN_23 = 76;
        public const int MSG_FWD_PD_CHAN_24 = 77;
        public const int MSG_FWD_PD_CHAN_25 = 78;
        public const int MSG_FWD_PD_CHAN_26 = 79;
        public const int MSG_FWD_PD_CHAN_27 = 80;
        public const int MSG_FWD_PD_CHAN_28 = 81;
        public const int MSG_FWD_PD_CHAN_29 = 82;
        public const int MSG_FWD_PD_CHAN_30 = 83;
        public const int MSG_FWD_PD_CHAN_31 = 84;
        public const int MSG_FWD_PD_CHAN_32 = 85;
        /// <summary>
        /// A second eight-entry orientation run holds 86 to 93, so its entry n is 85 + n; entry 4
        /// is 89.
        /// </summary>
        public const int MSG_FWD_PD_ORIENT_AS3K_1 = 86;
        public const int MSG_FWD_PD_ORIENT_AS3K_2 = 87;
        public const int MSG_FWD_PD_ORIENT_AS3K_3 = 88;
        public const int MSG_FWD_PD_ORIENT_AS3K_4 = 89;
        public const int MSG_FWD_PD_ORIENT_AS3K_5 = 90;
        public const int MSG_FWD_PD_ORIENT_AS3K_6 = 91;
        public const int MSG_FWD_PD_ORIENT_AS3K_7 = 92;
        public const int MSG_FWD_PD_ORIENT_AS3K_8 = 93;
        /// <summary>
        /// Six FS_ entries take 94 to 99, and the four AF_Type_ entries that follow take 100 to
        /// 103.
        /// </summary>
        public const int MSG_FWD_PD_FS_Inhibit = 94;
        public const int MSG_FWD_PD_FS_HoldLast = 95;
        public const int MSG_FWD_PD_FS_Preset = 96;
        public const int MSG_FWD_PD_FS_Custom = 97;
        public const int MSG_FWD_PD_FS_BindPlug = 98;
        public const int MSG_FWD_PD_FS_BPCustom = 99;
        public const int MSG_FWD_PD_AF_Type_Standard = 100;
        public const int MSG_FWD_PD_AF_Type_SportScale = 101;
        public const int MSG_FWD_PD_AF_Type_3D = 102;
        public const int MSG_FWD_PD_AF_Type_Custom = 103;
        /// <summary>
        /// IDs 104 to 122 mix named entries with PROT_RFU_ entries. Each PROT_RFU_ ID has its own
        /// string resource in _PDMap, so it resolves like any other ID instead of falling back to
        /// the placeholder.
        /// </summary>
        public const int MSG_FWD_PD_PROT_RFU_0 = 104;
        public const int MSG_FWD_PD_PWM_SERVO = 105;
        public const int MSG_FWD_PD_PPM = 106;
        public const int MSG_FWD_PD_FLIGHT_LOG = 107;
        public const int MSG_FWD_PD_REMOTE_RX = 108;
        public const int MSG_FWD_PD_SRXL = 109;
        public const int MSG_FWD_PD_SRXL_BIDIR = 110;
        public const int MSG_FWD_PD_XFIRE_CRSF = 111;
        public const int MSG_FWD_PD_PROT_RFU_1 = 112;
        public const int MSG_FWD_PD_PROT_RFU_2 = 113;
        public const int MSG_FWD_PD_PROT_RFU_3 = 114;
        public const int MSG_FWD_PD_PROT_RFU_4 = 115;
        public const int MSG_FWD_PD_SPM_VTX = 116;
        public const int MSG_FWD_PD_TBS_SMARTAUDIO = 117;
        public const int MSG_FWD_PD_IRC_TRAMP = 118;
        public const int MSG_FWD_PD_PROT_RFU_5 = 119;
        public const int MSG_FWD_PD_PROT_RFU_6 = 120;
        public const int MSG_FWD_PD_PROT_RFU_7 = 121;
        public const int MSG_FWD_PD_PROT_RFU_8 = 122;
        /// <summary>
        /// The STAT_ run covers 123 to 135: six named entries at 123 to 128, then STAT_RFU_2 to
        /// STAT_RFU_8 at 129 to 135. The numbering continues straight on from INIT_SETUP_REQ, so no
        /// STAT_RFU_0 or STAT_RFU_1 constant exists.
        /// </summary>
        public const int MSG_FWD_PD_STAT_REMOTE_CONNECT = 123;
        public const int MSG_FWD_PD_STAT_SENSOR_STABLE = 124;
        public const int MSG_FWD_PD_STAT_CENTER_STICKS = 125;
        public const int MSG_FWD_PD_STAT_READY = 126;
        public const int MSG_FWD_PD_STAT_READY_NO_SENSOR = 127;
        public const int MSG_FWD_PD_STAT_INIT_SETUP_REQ = 128;
        public const int MSG_FWD_PD_STAT_RFU_2 = 129;
        public const int MSG_FWD_PD_STAT_RFU_3 = 130;
        public const int MSG_FWD_PD_STAT_RFU_4 = 131;
        public const int MSG_FWD_PD_STAT_RFU_5 = 132;
        public const int MSG_FWD_PD_STAT_RFU_6 = 133;
        public const int MSG_FWD_PD_STAT_RFU_7 = 134;
        public const int MSG_FWD_PD_STAT_RFU_8 = 135;
        /// <summary>
        /// The six HZ entries take 136 to 141, in the order declared.
        /// </summary>
        public const int MSG_FWD_PD_70HZ = 136;
        public const int MSG_FWD_PD_90HZ = 137;
        public const int MSG_FWD_PD_200HZ = 138;
        public const int MSG_FWD_PD_333HZ = 139;
        public const int MSG_FWD_PD_490HZ = 140;
        public const int MSG_FWD_PD_560HZ = 141;
        /// <summary>
        /// NORMAL is 142 and REVERSE is 143. The swash-related run then starts at 144 with
        /// NORMAL_SWASH.
        /// </summary>
        public const int MSG_FWD_PD_NORMAL = 142;
        public const int MSG_FWD_PD_REVERSE = 143;
        public const int MSG_FWD_PD_NORMAL_SWASH = 144;
        /// <summary>
        /// From 145 to 156 the entries come in six pairs, and each _REV constant is exactly one
        /// above its base. For example, CCPM_135 is 147 and CCPM_135_REV is 148. So in this run
        /// every base ID is odd, and its _REV ID is the base plus 1.
        /// </summary>
        public const int MSG_FWD_PD_CCPM_120 = 145;
        public const int MSG_FWD_PD_CCPM_120_REV = 146;
        public const int MSG_FWD_PD_CCPM_135 = 147;
        public const int MSG_FWD_PD_CCPM_135_REV = 148;
        public const int MSG_FWD_PD_CCPM_140 = 149;
        public const int MSG_FWD_PD_CCPM_140_REV = 150;
        public const int MSG_FWD_PD_CCPM_3_90 = 151;
        public const int MSG_FWD_PD_CCPM_3_90_REV = 152;
        public const int MSG_FWD_PD_CCPM_4_90 = 153;
        public const int MSG_FWD_PD_CCPM_4_90_REV = 154;
        public const int MSG_FWD_PD_CCPM_2_180 = 155;
        public const int MSG_FWD_PD_CCPM_2_180_REV = 156;
        /// <summary>
        /// CLOCKWISE is 157 and COUNTER_CLOCKWISE is 158.
        /// </summary>
        public const int MSG_FWD_PD_CLOCKWISE = 157;
        public const int MSG_FWD_PD_COUNTER_CLOCKWISE = 158;
        /// <summary>
        /// BEGIN, SAVE and CANCEL take 159 to 161, and UP and DOWN follow at 162 and 163.
        /// </summary>
        public const int MSG_FWD_PD_BEGIN = 159;
        public const int MSG_FWD_PD_SAVE = 160;
        public const int MSG_FWD_PD_CANCEL = 161;
        public const int MSG_FWD_PD_UP = 162;
        public const int MSG_FWD_PD_DOWN = 163;
        public const int MSG_FWD_PD_RETRACTED = 164; // new msg for AS3X Gear retracted flash msg
        public const int MSG_FWD_PD_EXTENDED = 165;  // new msg for AS3X Gear extended flash msg
        /// <summary>
        /// The two numeric-named entries take 166 and 167, directly after EXTENDED.
        /// </summary>
        public const int MSG_FWD_PD_115200 = 166;
        public const int MSG_FWD_PD_400000 = 167;
        /// <summary>
        /// The four SIGNAL_ entries (168 to 171) and the two RSSI_ entries (172 and 173) drop the
        /// _PD_ part of the prefix. They still share the same ID space and the same tables as every
        /// other constant.
        /// </summary>
        public const int MSG_FWD_SIGNAL_INH = 168;
        public const int MSG_FWD_SIGNAL_RSSI = 169;
        public const int MSG_FWD_SIGNAL_FLIGHT_LOG = 170;
        public const int MSG_FWD_SIGNAL_BOTH = 171;
        public const int MSG_FWD_RSSI_DBM = 172;
        public const int MSG_FWD_RSSI_PERCENT = 173;
        /// <summary>
        /// MIX_NORMAL, MIX_CURVE, ANGLE_DEMAND and ENVELOPE take 174 to 177.
        /// </summary>
        public const int MSG_FWD_PD_MIX_NORMAL = 174;
        public const int MSG_FWD_PD_MIX_CURVE = 175;
        public const int MSG_FWD_PD_ANGLE_DEMAND = 176;
        public const int MSG_FWD_PD_ENVELOPE = 177;
        /// <summary>
        /// TX_MODEL, RX_MODEL and FLIGHT_MODE_CH take 178 to 180, just below the flight-mode run.
        /// </summary>
        public const int MSG_FWD_PD_TX_MODEL = 178;
        public const int MSG_FWD_PD_RX_MODEL = 179;
        public const int MSG_FWD_PD_FLIGHT_MODE_CH = 180;
        /// <summary>
        /// FM_INH sits at 181, and FM_1 to FM_10 take 182 to 191. So FM_n is 181 + n; FM_10 is 191.
        /// </summary>
        public const int MSG_FWD_PD_FM_INH = 181;
        public const int MSG_FWD_PD_FM_1 = 182;
        public const int MSG_FWD_PD_FM_2 = 183;
        public const int MSG_FWD_PD_FM_3 = 184;
        public const int MSG_FWD_PD_FM_4 = 185;
        public const int MSG_FWD_PD_FM_5 = 186;
        public const int MSG_FWD_PD_FM_6 = 187;
        public const int MSG_FWD_PD_FM_7 = 188;
        public const int MSG_FWD_PD_FM_8 = 189;
        public const int MSG_FWD_PD_FM_9 = 190;
        public const int MSG_FWD_PD_FM_10 = 191;
        /// <summary>
        /// The TXT run mirrors the FM run 11 IDs higher. FM_INH_TXT is 192 and FM_n_TXT is 192 + n,
        /// so each FM_n_TXT equals FM_n + 11. For example, FM_4 is 185 and FM_4_TXT is 196.
        /// </summary>
        public const int MSG_FWD_PD_FM_INH_TXT = 192;
        public const int MSG_FWD_PD_FM_1_TXT = 193;
        public const int MSG_FWD_PD_FM_2_TXT = 194;
        public const int MSG_FWD_PD_FM_3_TXT = 195;
        public const int MSG_FWD_PD_FM_4_TXT = 196;
        public const int MSG_FWD_PD_FM_5_TXT = 197;
        public const int MSG_FWD_PD_FM_6_TXT = 198;
        public const int MSG_FWD_PD_FM_7_TXT = 199;
        public const int MSG_FWD_PD_FM_8_TXT = 200;
        public const int MSG_FWD_PD_FM_9_TXT = 201;
        public const int MSG_FWD_PD_FM_10_TXT = 202;
        /// <summary>
        /// Three more eight-entry orientation runs follow one after another. FOREAFT_n is 202 + n,
        /// TRANSVERSE_n is 210 + n and VERTICAL_n is 218 + n, so TRANSVERSE_3 is 213 and VERTICAL_8
        /// is 226.
        /// </summary>
        public const int MSG_FWD_PD_ORIENT_FOREAFT_1 = 203;  // AR9020 support for >8 calibrations
        public const int MSG_FWD_PD_ORIENT_FOREAFT_2 = 204;
        public const int MSG_FWD_PD_ORIENT_FOREAFT_3 = 205;
        public const int MSG_FWD_PD_ORIENT_FOREAFT_4 = 206;
        public const int MSG_FWD_PD_ORIENT_FOREAFT_5 = 207;
        public const int MSG_FWD_PD_ORIENT_FOREAFT_6 = 208;
        public const int MSG_FWD_PD_ORIENT_FOREAFT_7 = 209;
        public const int MSG_FWD_PD_ORIENT_FOREAFT_8 = 210;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_1 = 211;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_2 = 212;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_3 = 213;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_4 = 214;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_5 = 215;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_6 = 216;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_7 = 217;
        public const int MSG_FWD_PD_ORIENT_TRANSVERSE_8 = 218;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_1 = 219;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_2 = 220;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_3 = 221;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_4 = 222;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_5 = 223;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_6 = 224;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_7 = 225;
        public const int MSG_FWD_PD_ORIENT_VERTICAL_8 = 226;
        /// <summary>
        /// ORIENT_INVALID at 227 closes the orientation runs, one past VERTICAL_8.
        /// </summary>
        public const int MSG_FWD_PD_ORIENT_INVALID = 227;

        public const int MSG_FWD_PD_ABSOLUTE = 228;        // new AS3X calibration strings
        public const int MSG_FWD_PD_RELATIVE = 229;
        /// <summary>
        /// LOW, MEDIUM and HIGH take 230 to 232, and DOCILE and SENSITIVE follow at 233 and 234.
        /// </summary>
        public const int MSG_FWD_PD_LOW = 230;
        public const int MSG_FWD_PD_MEDIUM = 231;
        public const int MSG_FWD_PD_HIGH = 232;
        public const int MSG_FWD_PD_DOCILE = 233;
        public const int MSG_FWD_PD_SENSITIVE = 234;
        /// <summary>
        /// AS3X, SAFE, RATE and ATTITUDE take 235 to 238, just before the three entries at 239 to
        /// 241.
        /// </summary>
        public const int MSG_FWD_PD_AS3X = 235;
        public const int MSG_FWD_PD_SAFE = 236;
        public const int MSG_FWD_PD_RATE = 237;
        public const int MSG_FWD_PD_ATTITUDE = 238;
        public const int MSG_FWD_PD_PROPORTIONAL = 239;    // labels on short tail screen
        public const int MSG_FWD_PD_INTEGRAL = 240;
        public const int MSG_FWD_PD_DERIVATIVE = 241;
        /// <summary>
        /// FIXED, ADJUSTABLE and DISABLED take 242 to 244.
        /// </summary>
        public const int MSG_FWD_PD_FIXED = 242;
        public const int MSG_FWD_PD_ADJUSTABLE = 243;
        public const int MSG_FWD_PD_DISABLED = 244;
        /// <summary>
        /// NITRO, GAS and ELECTRIC take 245 to 247.
        /// </summary>
        public const int MSG_FWD_PD_NITRO = 245;
        public const int MSG_FWD_PD_GAS = 246;
        public const int MSG_FWD_PD_ELECTRIC = 247;
        /// <summary>
        /// MIX_BRAKE, at 248, is the highest ID and the last key listed in _PDMap.
        /// </summary>
        public const int MSG_FWD_PD_MIX_BRAKE = 248;
        /// <summary>
        /// MAXENTRY has the same value as MIX_BRAKE, 248, so it names the last valid ID
        /// inclusively. A range check against it reads id &lt;= MAXENTRY, and the number of IDs is
        /// MAXENTRY + 1 = 249. MAXENTRY is not listed as a key of its own, but Message(resources,
        /// MAXENTRY) returns the MIX_BRAKE string because the value is the same. A new ID numbered
        /// above 248 lies beyond MAXENTRY until MAXENTRY is raised to match.
        /// </summary>
        public const int MSG_FWD_PD_MAXENTRY = 248;
        /// <summary>
        /// Resolves msgId to text in three steps: an override from AddOverride if one exists, else
        /// the localized string resource from _PDMap, else the placeholder "Field ID
        /// &lt;msgId&gt;". Any exception raised during the lookup is caught and also yields the
        /// placeholder. For example, resolving 9 with no override returns the text of the Roll
        /// resource, while 249 or -1 returns "Field ID &lt;249&gt;" or "Field ID &lt;-1&gt;". If an
        /// override exists, resources is never used.
        /// </summary>
        public static string Message(Resources resources, int msgId)
        {
            // Every branch below assigns msg, including the catch block, so this initial
            // string.Empty is never what the method returns.
            string msg = string.Empty;

            // Two failures inside the try land in the catch. If resources is null, GetString
            // throws NullReferenceException. If the resource ID does not resolve in the current
            // resources, Android throws Resources.NotFoundException. Both produce the same
            // placeholder as an unknown ID. The override branch does not touch resources, so an
            // overridden ID still resolves when resources is null.
            try
            {
                // Override allows for dynamic appending of ID# to firmware messages
                if (_MsgOverrides.ContainsKey(msgId))
                {
                    // Because overrides are checked first, an override replaces the resource
                    // string even for IDs listed in _PDMap. The stored value is returned exactly
                    // as given, including null. So after AddOverride(12, null), Message returns
                    // null for 12 rather than any text.
                    msg = _MsgOverrides[msgId];
                }
                else if (_PDMap.ContainsKey(msgId))
                {
                    // First walks the entries in order and returns the pair whose key equals
                    // msgId. ContainsKey has just confirmed that such a pair exists, and keys are
                    // unique, so First finds exactly that entry and its Value equals
                    // _PDMap[msgId]. For example, 10 yields the resource ID listed for Pitch, and
                    // GetString returns that string for the device's current locale.
                    msg = resources.GetString(_PDMap.First(item => item.Key == msgId).Value);
                }
                else
                {
                    // Field ID label for field strings that not yet localized
                    msg = string.Format("Field ID <{0}>", msgId);
                }
            }
            catch 
            {
                // Field ID label for field strings that not yet localized
                msg = string.Format("Field ID <{0}>", msgId);
            }
            // The result is the override value, the localized string or the placeholder, in that
            // order of precedence. For example, after AddOverride(9, "X"), Message returns "X" for
            // 9 even though 9 also has a resource string.
            return msg;
        }

        // Override the message for value dynamically
        // This happens in the example of Profiles
        public static void AddOverride(int msgId, string value)
        {
            // No value is checked, so null and empty strings are stored as given and later
            // returned unchanged by Message. The empty catch means AddOverride never reports a
            // failure to its caller.
            try
            {
                // Dictionary.Add throws ArgumentException when the key already exists, so an ID
                // that is already present goes through the indexer instead. The last write wins:
                // AddOverride(5, "A") followed by AddOverride(5, "B") makes Message return "B" for
                // 5.
                if (_MsgOverrides.ContainsKey(msgId))
                {
                    // Replacing the value in place keeps one entry per ID. The new text applies to
                    // every Message call made after this point, anywhere in the process.
                    _MsgOverrides[msgId] = value;
                }
                else
                {
                    // Any int is accepted, including IDs outside 0 to 248. After AddOverride(300,
                    // "X"), Message returns "X" for 300 instead of "Field ID <300>", so an
                    // override also gives text to an ID that has no resource string.
                    _MsgOverrides.Add(msgId, value);
                }
            }
            catch { }
        }
    }
}
