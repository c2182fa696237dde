using System;
using System.Runtime.InteropServices;
using Android.Content;
using PritaRen;
using PritaRen.Core;
using PritaRen.Core.CPComms;
using PritaRen.Core.RfMod;
using PritaRen.Core.Services;
using PritaRen.Core.Utils;
using PritaRen.UI;

namespace IXSurfaceApp.Service
{
    /// <summary>
    /// Glue data block with version, switch data and channel values.
    /// The structure is exactly 36 bytes.
    /// The Channels array is marshalled by hand as a fixed array of 12 halfwords (24 bytes).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 36)]
    [Serializable]
    public struct GlueData
    {
        public uint GlueVersion;
        public UInt64 GlueSwitchData;

        /// <summary>
        /// Channel values, marshalled as a fixed array of 12 16-bit entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public short[] Channels;

        /// <summary>
        /// Channels must be allocated with exactly 12 entries before the struct is marshalled,
        /// because ByValArray needs the array to exist.
        /// </summary>
        public void Init()
        {
            Channels = new short[12];
        }
    }
}
