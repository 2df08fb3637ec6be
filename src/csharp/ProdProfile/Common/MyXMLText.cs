namespace Library
{
//	========================================================================
///	MyXMLText - markup collapsed to one line
//	========================================================================
public class MyXMLText
{
	public static string Collapse(string text)
		{
		string r=string.Empty;
		foreach (string s in text.Split('\r', '\n')) r+=s.Trim();
		return r;
		}
}   // class MyXMLText

}
