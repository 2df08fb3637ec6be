/*
 * Reads one entry of a zip archive named as "archive path|entry name", as bytes or as text.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Library
{
//	========================================================================
///	ResLoad - an entry of a resource file, named "file|entry"
//	========================================================================
public class ResLoad
{
	public byte[] LoadByte(string name)
		{
		// A name without '|' makes IndexOf return -1 and Substring throw; the split is at the
		// first '|', so the entry name may contain more.
		int k=name.IndexOf('|');
		string rname=name.Substring(0, k);
		string ename=name.Substring(k+1);
		using (ZipArchive z=new ZipArchive(File.OpenRead(rname), ZipArchiveMode.Read))
			foreach (ZipArchiveEntry ze in z.Entries)
				if (string.Compare(ze.FullName, ename, true)==0)
					using (Stream s=ze.Open())
						{
						MemoryStream m=new MemoryStream();
						s.CopyTo(m);
						return m.ToArray();
						}
		throw new Exception("Library.ResLoad - Entry \""+ename+"\" not found in \""+rname+"\"");
		}
	public string LoadString(string name)
		{
		// StreamReader decodes as UTF-8 unless a byte order mark names another encoding.
		return new StreamReader(new MemoryStream(LoadByte(name))).ReadToEnd();
		}
}   // class ResLoad

}
