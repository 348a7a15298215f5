/*
 * Stores a 64-bit value as two serializable ints, with i1 holding the high 32 bits and i2 the low
 * 32. The value is exposed both as a long and as a DateTime encoded with ToBinary, so its
 * DateTimeKind survives.
 */
using UnityEngine;

[System.Serializable]
public class SerDateTime
{
    public int i1;
    public int i2;


    public long longval
    {
        get
        {
            // The cast to uint stops sign extension of the low half: i1 = 1 with i2 = -1 gives
            // 0x1FFFFFFFF rather than -1.
            return ((long)i1) << 32 | (uint)i2;
        }
        set
        {
            ulong l = (ulong)value;
            i1 = (int)(l >> 32);
            i2 = (int)(l & 0xFFFFFFFF);
        }
    }


    public System.DateTime d
    {
        get
        {
            long l = longval;
            try
            {
                return System.DateTime.FromBinary(l);
            }
            catch (System.ArgumentOutOfRangeException x)
            {
                Debug.LogError("e=" + x);
                // A value that FromBinary rejects is logged and replaced by the current local
                // time.
                return System.DateTime.Now;
            }
        }
        set
        {
            ulong l = (ulong)value.ToBinary();
            i1 = (int)(l >> 32);
            i2 = (int)(l & 0xFFFFFFFF);
        }
    }
}
