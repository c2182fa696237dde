/*
 * Builds a little-endian byte buffer from booleans, numbers and fixed-width strings, appending to
 * one queue in call order. ToArray fills the buffer with zero bytes up to 32 and returns it;
 * longer content is kept, not cut. AddWord writes one byte, AddDWord two and AddQWord four, each
 * taking the low-order bytes of the value after scaling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.UI.Common
{
    class SensorHeader
    {
        private Queue<byte> _queue;
        public SensorHeader()
        {
            _queue = new Queue<byte>();
        }

        public void AddBool(bool datum)
        {
            _queue.Enqueue((byte)(datum ? 0x01 : 0x00));
        }

        public void AddWord(int datum, int scalar = 1)
        {
            datum *= scalar;
            // Only the low byte survives: 300 stores 44, and -1 stores 255.
            _queue.Enqueue((byte)(datum & 0x00ff));
        }

        public void AddWord(float datum, float scalar = 1)
        {
            datum *= scalar;
            // The float is scaled, then truncated toward zero by the int cast; 2.7 with scalar 10
            // stores 27.
            AddWord((int)datum);
        }

        public void AddDWord(int datum, int scalar = 1)
        {
            datum *= scalar;
            _queue.Enqueue((byte)(datum & 0x000000ff));
            // Low byte first: 0x1234 stores 0x34, then 0x12.
            _queue.Enqueue((byte)((datum & 0x0000ff00) >> 8));
        }

        public void AddDWord(float datum, float scalar = 1)
        {
            datum *= scalar;
            AddDWord((int)datum);
        }

        public void AddQWord(int datum, int scalar = 1)
        {
            datum *= scalar;
            _queue.Enqueue((byte)(datum & 0x000000ff));
            _queue.Enqueue((byte)((datum & 0x0000ff00) >> 8));
            _queue.Enqueue((byte)((datum & 0x00ff0000) >> 16));
            _queue.Enqueue((byte)((datum & 0xff000000) >> 24));
        }

        public void AddQWord(float datum, float scalar = 1)
        {
            datum *= scalar;
            AddQWord((int)datum);
        }

        public void AddEmptyBytes(int count)
        {
            for (int i = 0; i < count; i++)
            {
                _queue.Enqueue((byte)0);
            }
        }

        public void AddString(string str, int width)
        {
            if (width < 1)
            {
                return;
            }

            // Width 1 leaves room only for the terminating zero byte.
            if (width == 1)
            {
                AddWord(0);
                return;
            }

            int usableStringWidth = width - 1;
            int actualStringWidth = 0;
            int pad = 0;

            // For width 1 or more the field spans exactly width bytes. A string longer than
            // width-1 is cut to width-1 characters plus one zero; otherwise zeros fill the rest.
            // With width 4, "ABCDEF" becomes A, B, C, 0; with width 5, "ABC" becomes A, B, C, 0,
            // 0.
            if (str.Length > usableStringWidth)
            {
                actualStringWidth = usableStringWidth;
                pad = 1;
            }
            else
            {
                actualStringWidth = str.Length;
                pad = width - actualStringWidth;
            }

            char[] strArray = str.ToCharArray();

            for (int i = 0; i < actualStringWidth; i++)
            {
                // Each character contributes only its low byte.
                AddWord(strArray[i]);
            }

            AddEmptyBytes(pad);
        }

        private void Pad()
        {
            while (_queue.Count < 32)
            {
                _queue.Enqueue((byte)0);
            }
        }

        public byte[] ToArray()
        {
            // The padding is added to the queue itself, so bytes added after ToArray come after
            // the zeros.
            Pad();
            return _queue.ToArray();
        }
    }
}
