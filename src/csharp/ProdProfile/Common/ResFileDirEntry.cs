namespace Library
{
//	========================================================================
///	ResFileDirEntry - one entry of a resource file
//	========================================================================
public class ResFileDirEntry
{
	public string Name;

	public ResFileDirEntry(string Name)
		{
		this.Name=Name;
		}
}   // class ResFileDirEntry

}
