/*
 * Writes and checks a header made of a 16-bit byte length, the UTF-8 name, then 16-bit major and
 * minor numbers, using ByteStream. Test reads the same layout from a byte array and moves the
 * caller's offset past it.
 */
using System;
using System.IO;

namespace Library
{
//	========================================================================
///	FileHead - the kind and version at the front of a binary file
//	========================================================================
public class FileHead
{
	public string Name;
	public short Major;
	public short Minor;

	public FileHead(string Name, short Major, short Minor)
		{
		this.Name=Name;
		this.Major=Major;
		this.Minor=Minor;
		}
	public void Write(Stream f)
		{
		int n=ByteStream.Measure(Name);
		ByteStream.PutInt16(f, (short)n);
		ByteStream.PutString(f, n, Name);
		ByteStream.PutInt16(f, Major);
		ByteStream.PutInt16(f, Minor);
		}
	public void Test(byte[] b, ref int o)
		{
		string name=string.Empty;
		short major=-1;
		// Any read failure, such as a buffer that is too short, is swallowed and leaves name empty
		// and major -1, so the check below reports a wrong file.
		try
			{
			int n=ByteStream.GetInt16(b, ref o);
			name=ByteStream.GetString(b, ref o, n);
			major=ByteStream.GetInt16(b, ref o);
			// The minor number is read only to advance the offset; any minor value is accepted.
			ByteStream.GetInt16(b, ref o);
			}
		catch	{	}
		// The name comparison is ordinal and case-sensitive, and the major number must match
		// exactly.
		if (name!=Name || major!=Major)
			throw new Exception("Library.FileHead - Not a \""+Name+"\" file of version "+Major);
		}
}   // class FileHead

}
