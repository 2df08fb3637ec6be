/*
 * Writes and reads 16-bit values low byte first and UTF-8 text whose byte count the caller keeps.
 * Each Get reads at offset o and moves o past what it read, so calls must follow the order of the
 * writes.
 */
using System.IO;
using System.Text;

namespace Library
{
//	========================================================================
///	ByteStream - little-endian values and UTF-8 text in a binary file
//	========================================================================
public class ByteStream
{
	public static void PutInt16(Stream f, short v)
		{
		// 0x1234 goes out as 0x34 then 0x12, the order GetInt16 rebuilds.
		f.WriteByte((byte)v);
		f.WriteByte((byte)(v>>8));
		}
	public static short GetInt16(byte[] b, ref int o)
		{
		short v=(short)(b[o]|(b[o+1]<<8));
		o+=2;
		return v;
		}
	public static int Measure(string text)
		{
		return Encoding.UTF8.GetByteCount(text);
		}
	/// <summary>
	/// n is expected to come from Measure, since only the first n bytes of the encoding are
	/// written.
	/// </summary>
	public static void PutString(Stream f, int n, string text)
		{
		f.Write(Encoding.UTF8.GetBytes(text), 0, n);
		}
	public static string GetString(byte[] b, ref int o, int n)
		{
		string s=Encoding.UTF8.GetString(b, o, n);
		o+=n;
		return s;
		}
}   // class ByteStream

}
