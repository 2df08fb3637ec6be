using System.Collections;

namespace Library
{
//	========================================================================
///	ResFileDir - the entries of a resource file
//	========================================================================
public class ResFileDir
{
	public ArrayList Directory=new ArrayList();
}   // class ResFileDir

}
