// Stand-in for WimpNet.NetStream (the WimpNet library, not here): the binary stream the level and weapon
// data are written to and read back from. A real little stream over a growable byte array, little-endian.
// Every Write* has the Read* that reads it back:
//   Byte 1 byte, Short 2, Int 4, Float 4, Bool 1 (0/1), LString a 16-bit byte count (-1 = null) then UTF-8;
//   Ints / Bools / Floats / Tab / Dict: a 32-bit count then the items;
//   *ShortLength and TabSmallLength: a 16-bit count (as WriteShort writes it) then the items;
//   ShortsShortLength: a 16-bit count then each int as a 16-bit short.
// A null array or list is written as an empty one.
// A stream made with NetStream() is written to and can be read back from its start; a stream made with
// NetStream(data, offset, length) reads those bytes (writes go on after them). ToArray gives the bytes written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WimpNet
{
	public class NetStream
	{
		private byte[] _d;
		private int _w;
		private int _r;

		public NetStream()
		{
			_d = new byte[64];
			_w = 0;
			_r = 0;
		}

		public NetStream(byte[] data, int offset, int length)
		{
			if (data == null)
				throw new ArgumentNullException("data");
			if (offset < 0 || length < 0 || offset + length > data.Length)
				throw new ArgumentOutOfRangeException("length", "offset " + offset + " + length " + length + " is outside the " + data.Length + " bytes");
			_d = new byte[Math.Max(length, 64)];
			Buffer.BlockCopy(data, offset, _d, 0, length);
			_w = length;
			_r = 0;
		}

		/// <summary>Number of bytes in the stream: where the next Write goes.</summary>
		public int WritePosition
		{
			get { return _w; }
		}

		/// <summary>The bytes in the stream, from its start to WritePosition.</summary>
		public byte[] ToArray()
		{
			byte[] b = new byte[_w];
			Buffer.BlockCopy(_d, 0, b, 0, _w);
			return b;
		}

		#region write
		private void Grow(int n)
		{
			if (_w + n <= _d.Length)
				return;
			int size = _d.Length * 2;
			while (size < _w + n)
				size *= 2;
			byte[] b = new byte[size];
			Buffer.BlockCopy(_d, 0, b, 0, _w);
			_d = b;
		}

		public void WriteByte(byte v)
		{
			Grow(1);
			_d[_w] = v;
			_w += 1;
		}

		public void WriteShort(short v)
		{
			Grow(2);
			_d[_w] = (byte)v;
			_d[_w+1] = (byte)(v >> 8);
			_w += 2;
		}

		public void WriteInt(int v)
		{
			Grow(4);
			_d[_w] = (byte)v;
			_d[_w+1] = (byte)(v >> 8);
			_d[_w+2] = (byte)(v >> 16);
			_d[_w+3] = (byte)(v >> 24);
			_w += 4;
		}

		public void WriteFloat(float v)
		{
			WriteInt(BitConverter.SingleToInt32Bits(v));
		}

		public void WriteBool(bool v)
		{
			WriteByte(v ? (byte)1 : (byte)0);
		}

		public void WriteLString(string v)
		{
			if (v == null)
			{
				WriteShort(-1);
				return;
			}
			byte[] b = Encoding.UTF8.GetBytes(v);
			if (b.Length > short.MaxValue)
				throw new ArgumentException("string of " + b.Length + " bytes is too long for WriteLString (at most " + short.MaxValue + ")");
			WriteShort((short)b.Length);
			Grow(b.Length);
			Buffer.BlockCopy(b, 0, _d, _w, b.Length);
			_w += b.Length;
		}

		private void WriteLength(int count)
		{
			WriteInt(count);
		}

		private void WriteShortLength(int count)
		{
			if (count > ushort.MaxValue)
				throw new ArgumentException(count + " items are too many for a 16-bit count (at most " + ushort.MaxValue + ")");
			WriteShort((short)count);
		}

		public void WriteInts(IList<int> v)
		{
			int n = v == null ? 0 : v.Count;
			WriteLength(n);
			for (int i = 0; i < n; i++)
				WriteInt(v[i]);
		}

		public void WriteBools(bool[] v)
		{
			int n = v == null ? 0 : v.Length;
			WriteLength(n);
			for (int i = 0; i < n; i++)
				WriteBool(v[i]);
		}

		public void WriteFloats(float[] v)
		{
			int n = v == null ? 0 : v.Length;
			WriteLength(n);
			for (int i = 0; i < n; i++)
				WriteFloat(v[i]);
		}

		public void WriteIntsShortLength(int[] v)
		{
			int n = v == null ? 0 : v.Length;
			WriteShortLength(n);
			for (int i = 0; i < n; i++)
				WriteInt(v[i]);
		}

		public void WriteBoolsShortLength(bool[] v)
		{
			int n = v == null ? 0 : v.Length;
			WriteShortLength(n);
			for (int i = 0; i < n; i++)
				WriteBool(v[i]);
		}

		public void WriteFloatsShortLength(float[] v)
		{
			int n = v == null ? 0 : v.Length;
			WriteShortLength(n);
			for (int i = 0; i < n; i++)
				WriteFloat(v[i]);
		}

		/// <summary>Each int is written as a 16-bit short; read back by ReadShortsToIntShortLength.</summary>
		public void WriteShortsShortLength(int[] v)
		{
			int n = v == null ? 0 : v.Length;
			WriteShortLength(n);
			for (int i = 0; i < n; i++)
			{
				if (v[i] < short.MinValue || v[i] > short.MaxValue)
					throw new ArgumentException("value " + v[i] + " at " + i + " does not fit in a short");
				WriteShort((short)v[i]);
			}
		}

		public void WriteTab<T>(Action<NetStream, T> write, IList<T> items)
		{
			int n = items == null ? 0 : items.Count;
			WriteLength(n);
			for (int i = 0; i < n; i++)
				write(this, items[i]);
		}

		public void WriteTabShortLength<T>(Action<NetStream, T> write, IList<T> items)
		{
			int n = items == null ? 0 : items.Count;
			WriteShortLength(n);
			for (int i = 0; i < n; i++)
				write(this, items[i]);
		}

		public void WriteDict<K, V>(IDictionary<K, V> dict, Action<NetStream, K> writeKey, Action<NetStream, V> writeValue)
		{
			int n = dict == null ? 0 : dict.Count;
			WriteLength(n);
			if (dict == null)
				return;
			foreach (KeyValuePair<K, V> p in dict)
			{
				writeKey(this, p.Key);
				writeValue(this, p.Value);
			}
		}
		#endregion write

		#region read
		private void Need(int n)
		{
			if (_r + n > _w)
				throw new EndOfStreamException("NetStream: reading " + n + " byte(s) at " + _r + " but the stream holds " + _w);
		}

		public byte ReadByte()
		{
			Need(1);
			byte v = _d[_r];
			_r += 1;
			return v;
		}

		public short ReadShort()
		{
			Need(2);
			int v = _d[_r] | (_d[_r+1] << 8);
			_r += 2;
			return (short)v;
		}

		public int ReadInt()
		{
			Need(4);
			int v = _d[_r] | (_d[_r+1] << 8) | (_d[_r+2] << 16) | (_d[_r+3] << 24);
			_r += 4;
			return v;
		}

		public float ReadFloat()
		{
			return BitConverter.Int32BitsToSingle(ReadInt());
		}

		public bool ReadBool()
		{
			return ReadByte() != 0;
		}

		public string ReadLString()
		{
			int l = ReadShort();
			if (l < 0)
				return null;
			Need(l);
			string s = Encoding.UTF8.GetString(_d, _r, l);
			_r += l;
			return s;
		}

		private int ReadLength()
		{
			int n = ReadInt();
			if (n < 0)
				throw new InvalidDataException("NetStream: negative count " + n + " at " + (_r - 4));
			return n;
		}

		private int ReadShortLength()
		{
			return ReadShort() & 0xFFFF;
		}

		public int[] ReadInts()
		{
			int[] v = new int[ReadLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = ReadInt();
			return v;
		}

		public bool[] ReadBools()
		{
			bool[] v = new bool[ReadLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = ReadBool();
			return v;
		}

		public float[] ReadFloats()
		{
			float[] v = new float[ReadLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = ReadFloat();
			return v;
		}

		public int[] ReadIntsShortLength()
		{
			int[] v = new int[ReadShortLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = ReadInt();
			return v;
		}

		public bool[] ReadBoolsShortLength()
		{
			bool[] v = new bool[ReadShortLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = ReadBool();
			return v;
		}

		public float[] ReadFloatsShortLength()
		{
			float[] v = new float[ReadShortLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = ReadFloat();
			return v;
		}

		public int[] ReadShortsToIntShortLength()
		{
			int[] v = new int[ReadShortLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = ReadShort();
			return v;
		}

		public T[] ReadTab<T>(Func<NetStream, T> read)
		{
			T[] v = new T[ReadLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = read(this);
			return v;
		}

		/// <summary>Reads what WriteTabShortLength writes, and a WriteShort(count) followed by the items.</summary>
		public T[] ReadTabSmallLength<T>(Func<NetStream, T> read)
		{
			T[] v = new T[ReadShortLength()];
			for (int i = 0; i < v.Length; i++)
				v[i] = read(this);
			return v;
		}

		public Dictionary<K, V> ReadDict<K, V>(Func<NetStream, K> readKey, Func<NetStream, V> readValue)
		{
			int n = ReadLength();
			Dictionary<K, V> d = new Dictionary<K, V>(n);
			for (int i = 0; i < n; i++)
			{
				K k = readKey(this);
				d[k] = readValue(this);
			}
			return d;
		}
		#endregion read
	}
}
