/*
 * Holds two public int-to-string maps, MsgMap and MsgPDMap, created empty for callers to fill.
 */
using System.Collections.Generic;

namespace PritaRen.UI.FwdPgm
{
    public class FwdPgmMsgOverrides
    {
        public Dictionary<int, string> MsgMap = new Dictionary<int, string>();
        public Dictionary<int, string> MsgPDMap = new Dictionary<int, string>();

    }
}
