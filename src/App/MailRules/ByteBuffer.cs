using System;
using System.Collections.Generic;

namespace App.MailRules
{
    public class ByteBuffer
    {
        private readonly List<byte> bytes;
        private int growth;
        private int lastIndex = -1;

        public ByteBuffer(int c)
        {
            growth = c;
            bytes = new List<byte>(c);
        }

        public int Size()
        {
            return bytes.Count + growth;
        }

        public int Length()
        {
            return lastIndex + 1;
        }

        private void EnsureCapacity(int c)
        {
            if (c >= bytes.Capacity)
                bytes.Capacity += growth;

            while (c >= bytes.Count)
                bytes.Add(0);
        }

        public byte this[int c]
        {
            get
            {
                EnsureCapacity(c);

                return bytes[c];
            }
            set
            {
                EnsureCapacity(c);
                lastIndex = c;
                bytes[c] = value;
            }
        }

        public static explicit operator byte[](ByteBuffer c)
        {
            return c.bytes.ToArray();
        }

        internal void CopyFrom(ByteBuffer c, int d)
        {
            CopyRange(c, 0, 0, d);
        }

        internal void CopyRange(ByteBuffer c, int d, int e, int f)
        {
            for (int i = 0; i < f; i++)
                this[e + i] = c[d + i];
        }
    }
}
