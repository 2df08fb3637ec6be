using System.Security;

namespace Library
{
//	========================================================================
///	MyXMLEscape - text escaped for an XML attribute
//	========================================================================
public class MyXMLEscape
{
	public static string Out(string text)
		{
		return SecurityElement.Escape(text);
		}
}   // class MyXMLEscape

}
