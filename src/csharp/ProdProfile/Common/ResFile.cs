using System.IO;
using System.IO.Compression;

namespace Library
{
//	========================================================================
///	ResFile - a resource file: a zip archive of named entries
//	========================================================================
public class ResFile
{
	public ResFileDir GetDir(string rname)
		{
		ResFileDir rfd=new ResFileDir();
		using (ZipArchive z=new ZipArchive(File.OpenRead(rname), ZipArchiveMode.Read))
			foreach (ZipArchiveEntry ze in z.Entries)
				rfd.Directory.Add(new ResFileDirEntry(ze.FullName));
		return rfd;
		}
}   // class ResFile

}
