using UnityEngine;

/// <summary>
/// Provides a stream of data passed in either by a binary file resource or a direct byte array (both via the constructors)</summary>
public sealed class ByteStreamReader
{
    private byte[] _d;
    private int _s;
    private int _p;

    /// <summary>
    /// If the resource is missing, the data stays null and Size stays 0.
    /// </summary>
    public ByteStreamReader(string p)
    {
        TextAsset a = (TextAsset)Resources.Load(p, typeof(TextAsset));
        
        if(a != null)
        {
            _p = 0;
            _d = a.bytes;
            _s = _d.Length;
            
            // The bytes were already taken from the asset, so it can be unloaded here.
            Resources.UnloadAsset(a);
        }
    }
    public ByteStreamReader(byte[] b)
    {
        if(b != null)
        {
            _d = b;
            _s = b.Length;
            _p = 0;
        }
        else
        {
            _d = null;
            _s = 0;
            _p = 0;
        }
    }
    public byte[] Data
    {
        get { return _d; }
    }
    public int Size
    {
        get { return _s; }
    }

    /// <returns>
    /// String
    /// </returns>
    public string ReadLString()
    {
        // The length prefix is a signed 16-bit value. A prefix of zero or below gives an empty
        // string, and only the two prefix bytes are consumed.
        int l = ReadShort();
        
        return ReadString(l);
    }
    public string ReadString(int pLength)
    {
        if(pLength <= 0)
        {
            return "";
        }
        
        string s = System.Text.Encoding.ASCII.GetString(_d, _p, pLength);
        _p += pLength;

        return s;
    }
    /// <returns>
    /// byte that was read
    /// </returns>
    public byte ReadByte()
    {
        byte v = _d[_p];
        _p += 1;

        return v;
    }
    /// <returns>
    /// short that was read
    /// </returns>
    public short ReadShort()
    {
        // Little-endian. The cast sign-extends, so bytes FF FF give -1.
        int v = _d[_p] | (_d[_p+1] << 8);
        _p += 2;

        return (short)v;
    }
    /// <returns>
    /// int that was read
    /// </returns>
    public int ReadInt()
    {
        int v = _d[_p] | (_d[_p+1] << 8) | (_d[_p+2] << 16) | (_d[_p+3] << 24);
        _p += 4;

        return v;
    }
}
