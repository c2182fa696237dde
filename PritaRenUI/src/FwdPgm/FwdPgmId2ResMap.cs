/*
 * Picks a drawable resource for a message id and receiver type. GetResource chooses one of two
 * static tables by receiver type and looks the id up there; an id absent from the chosen table
 * resolves to UnknownOrientation rather than 0.
 */
using System.Collections.Generic;

namespace PritaRen.UI.FwdPgm
{
    public class FwdPgmId2ResMap
    {
        /// <summary>
        /// Fallback table for receiver types without their own entries. It holds only id 227, so
        /// for those types every other id resolves to UnknownOrientation.
        /// </summary>
        static Dictionary<int, int> _invalidId2resMap= new Dictionary<int, int>()
        {
            {227, Resource.Drawable.OrientationInvalid },
        };

        /// <summary>
        /// Table used for receiver type 31. It covers the consecutive ids 203 to 226 with one
        /// drawable each, and maps 227 to the same drawable as the fallback table.
        /// </summary>
        static Dictionary<int, int> _sr6100ATId2resMap = new Dictionary<int, int>()
        {
            {203, Resource.Drawable.SR6100AT_Orient1 },
            {204, Resource.Drawable.SR6100AT_Orient2 },
            {205, Resource.Drawable.SR6100AT_Orient3 },
            {206, Resource.Drawable.SR6100AT_Orient4 },
            {207, Resource.Drawable.SR6100AT_Orient5 },
            {208, Resource.Drawable.SR6100AT_Orient6 },
            {209, Resource.Drawable.SR6100AT_Orient7 },
            {210, Resource.Drawable.SR6100AT_Orient8 },
            {211, Resource.Drawable.SR6100AT_Orient9 },
            {212, Resource.Drawable.SR6100AT_Orient10 },
            {213, Resource.Drawable.SR6100AT_Orient11 },
            {214, Resource.Drawable.SR6100AT_Orient12 },
            {215, Resource.Drawable.SR6100AT_Orient13 },
            {216, Resource.Drawable.SR6100AT_Orient14 },
            {217, Resource.Drawable.SR6100AT_Orient15 },
            {218, Resource.Drawable.SR6100AT_Orient16 },
            {219, Resource.Drawable.SR6100AT_Orient17 },
            {220, Resource.Drawable.SR6100AT_Orient18 },
            {221, Resource.Drawable.SR6100AT_Orient19 },
            {222, Resource.Drawable.SR6100AT_Orient20 },
            {223, Resource.Drawable.SR6100AT_Orient21 },
            {224, Resource.Drawable.SR6100AT_Orient22 },
            {225, Resource.Drawable.SR6100AT_Orient23 },
            {226, Resource.Drawable.SR6100AT_Orient24 },
            {227, Resource.Drawable.OrientationInvalid },
        };

        public static int GetResource(int msgId, int receiverType) 
        {
            int res = 0;

            Dictionary<int, int> id2res;
            switch(receiverType)
            {
                case 31:
                    id2res = _sr6100ATId2resMap;
                    break;
                default:
                    id2res = _invalidId2resMap;
                    break;
            }

            // ContainsKey guards the indexer, which would throw KeyNotFoundException for an absent
            // id; for example, id 100 with type 31 returns UnknownOrientation.
            if (id2res.ContainsKey(msgId))
            {
                res = id2res[msgId];
            }
            else
            {
                res = Resource.Drawable.UnknownOrientation;
            }

            return res;
        }   
    }
}
