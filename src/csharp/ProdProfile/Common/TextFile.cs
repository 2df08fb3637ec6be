/*
 * Returns a file's whole content as one string, decoded by File.ReadAllText.
 */
using System.IO;

namespace Library
{
//	========================================================================
///	TextFile
//	========================================================================
public class TextFile
{
	public static string Read(string fname)
		{
		return File.ReadAllText(fname);
		}
}   // class TextFile

}
