/*
 * Writes and replays binary overlay files that change a ProdProfile. FileMake writes a header and
 * a reserved short, then FileWrite appends records of a type, tag, path and, for Set and Add, a
 * data string. FileOverlay reads them back in the same layout and applies each record whose tag
 * matches to the profile. LoadResource finds overlay entries inside a resource file and feeds each
 * one's bytes into FileOverlay.
 */
using System;
using System.IO;

namespace Library
{
/// <summary>
/// ProdOverlay - ProdProfile updates
/// </summary>
public class ProdOverlay
{
	public static FileStream FileMake(string fname)
		{
		FileStream f=new FileStream(fname, FileMode.Create, FileAccess.Write);

		ProdOverlayHead fh=new ProdOverlayHead();
		fh.Write(f);

		// Reserved short that FileOverlay reads back and ignores.
		ByteStream.PutInt16(f, 0);

		return f;
		}
	public static void FileWrite(FileStream f, OverlayType type, string tag, string path, string data)
		{
		// Each string is written as a short length followed by its text, with no text when the
		// length is zero.
		ByteStream.PutInt16(f, (short)type);

		int n1=ByteStream.Measure(tag);
		ByteStream.PutInt16(f, (short)n1);
		if (n1>0) ByteStream.PutString(f, n1, tag);

		int n2=ByteStream.Measure(path);
		ByteStream.PutInt16(f, (short)n2);
		if (n2>0) ByteStream.PutString(f, n2, path);

		// Only Set and Add carry data, so drop records end after the path.
		switch (type)
			{
			case OverlayType.Set:
			case OverlayType.Add:
				int n3=ByteStream.Measure(data);
				ByteStream.PutInt16(f, (short)n3);
				if (n3>0) ByteStream.PutString(f, n3, data);
				break;
			}
		}
	public static void LoadResource(ProdProfile profile, string t, string rname)
		{
		if (File.Exists(rname))
			{
			ResFile rf=new ResFile();
			ResFileDir rfd=rf.GetDir(rname);
			if (rfd.Directory.Count>0)
				{
				ResLoad rl=new ResLoad();
				string up;
				foreach (ResFileDirEntry rfde in rfd.Directory)
					{
					up=rfde.Name.ToUpper();
					// Only entries whose names start with an underscore and end in .OVERLAY are
					// applied, in directory order.
					if (up.StartsWith("_") && up.EndsWith(".OVERLAY"))
						{
						FileOverlay(profile, t, rl.LoadByte(rname+"|"+up));
						}
					}	// foreach entry
				}	// if directory not empty
			}
		else
			{
			throw new Exception("Library.ProdOverlay.LoadResource - File \""+rname+"\" not found");
			}
		}
	public static void FileOverlay(ProdProfile profile, string t, string fname)
		{
		if (File.Exists(fname))
			{
			FileStream f=new FileStream(fname, FileMode.Open, FileAccess.Read);
			int len=(int)f.Length;
			if (len>0)
				{
				byte[] data=new byte[len];
				f.Read(data, 0, len);
				FileOverlay(profile, t, data);
				}
			f.Close();
			}
		else
			{
			throw new Exception("Library.ProdOverlay.FileOverlay - File \""+fname+"\" not found");
			}
		}
	public static void FileOverlay(ProdProfile profile, string t, byte[] file)
		{
		int o=0;

		ProdOverlayHead fh=new ProdOverlayHead();
		fh.Test(file, ref o);
		// Read to step past the reserved short that FileMake writes.
		short reserved=ByteStream.GetInt16(file, ref o);

		string wild="*";

		// Records are read until the end of the byte array, so the reader must skip the same
		// fields the writer wrote for each type.
		while (o<file.Length)
			{
			OverlayType type=(OverlayType)ByteStream.GetInt16(file, ref o);
			string tag=string.Empty;
			int n1=ByteStream.GetInt16(file, ref o);
			if (n1>0) tag=ByteStream.GetString(file, ref o, n1);
			string path=string.Empty;
			int n2=ByteStream.GetInt16(file, ref o);
			if (n2>0) path=ByteStream.GetString(file, ref o, n2);
			int n3=0;
			string data=string.Empty;
			switch (type)
				{
				case OverlayType.Set:
				case OverlayType.Add:
					n3=ByteStream.GetInt16(file, ref o);
					if (n3>0) data=ByteStream.GetString(file, ref o, n3);
					break;
				}
		
			bool isvalid=false;
			// A filter of "*" applies every record; any other filter applies only records whose
			// tag matches it, ignoring case.
			if ((string.Compare(t, wild, true)==0) || (string.Compare(t, tag, true)==0))
				{
				isvalid=true;
				}
			if (isvalid)
				{
				switch (type)
					{
					case OverlayType.Set:
						// Any exception from the profile is swallowed, so one failing record does
						// not stop the records after it.
						try	{	profile.SetData(path, data);		}
						catch	{								}
						break;
					case OverlayType.Add:
						try	{	profile.AddData(path, data);	}
						catch	{								}
						break;
					case OverlayType.DropEntry:
						try	{	profile.DropEntry(path);		}
						catch	{								}
						break;
					case OverlayType.DropRecord:
						try	{	profile.DropRecord(path);		}
						catch	{								}
						break;
					}
				}
			}
		}

/// <summary>
/// ProdOverlayHead
/// </summary>
protected class ProdOverlayHead : FileHead
{
	public ProdOverlayHead() : base("Overlay", 1, 0)	{ }
}
}
}
