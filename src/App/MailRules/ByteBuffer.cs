/*
 * Growable byte array over a List<byte>: reading or writing past the end first pads the list with
 * zeros up to that index, so large indexes never throw, while a negative one still does. The
 * byte[] cast returns every stored byte, padding included.
 */
using System;
using System.Collections.Generic;

namespace App.MailRules
{
    public class ByteBuffer
    {
        private readonly List<byte> bytes;
        private int growth;
        private int lastIndex = -1;

        public ByteBuffer(int capacity)
        {
            growth = capacity;
            bytes = new List<byte>(capacity);
        }

        public int Size()
        {
            return bytes.Count + growth;
        }

        public int Length()
        {
            return lastIndex + 1;
        }

        /// <summary>
        /// Capacity grows by one growth step at most; List.Add covers any index beyond that.
        /// </summary>
        private void EnsureCapacity(int index)
        {
            if (index >= bytes.Capacity)
                bytes.Capacity += growth;

            while (index >= bytes.Count)
                bytes.Add(0);
        }

        public byte this[int index]
        {
            get
            {
                EnsureCapacity(index);

                return bytes[index];
            }
            set
            {
                EnsureCapacity(index);
                // Length follows the latest write, not the highest one: writing index 5 and then
                // index 2 gives a Length of 3.
                lastIndex = index;
                bytes[index] = value;
            }
        }

        public static explicit operator byte[](ByteBuffer buffer)
        {
            return buffer.bytes.ToArray();
        }

        internal void CopyFrom(ByteBuffer source, int count)
        {
            CopyRange(source, 0, 0, count);
        }

        internal void CopyRange(ByteBuffer source, int sourceIndex, int targetIndex, int count)
        {
            for (int i = 0; i < count; i++)
                this[targetIndex + i] = source[sourceIndex + i];
        }
    }
}
