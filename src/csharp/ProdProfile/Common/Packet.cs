/*
 * Holds named values and named arrays of nested packets, and writes and reads them as XML
 * elements. Both dictionaries keep insertion order and ignore case in names, so output follows the
 * order in which names were first set. MarkupOut and MarkupIn share a format in which Type and
 * Data attributes carry a value and Index marks an array item. AutoType supplies the type guesses
 * on both sides.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;

namespace Library
{
//	========================================================================
///	Packet - named values and named arrays of packets
//	========================================================================
public class Packet
{
	private OrderedDictionary h_value=new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
	private OrderedDictionary h_array=new OrderedDictionary(StringComparer.OrdinalIgnoreCase);

	public bool IsEmpty
		{
		get	{	return h_value.Count==0 && h_array.Count==0;	}
		}
	public void Reset()
		{
		h_value.Clear();
		h_array.Clear();
		}
	public object this[string name]
		{
		// A missing name reads as null, the same as a name stored with a null value.
		get	{	return h_value[name];	}
		set	{	h_value[name]=value;	}
		}
	public Packet this[string name, int i]
		{
		get	{	return (Packet)((ArrayList)h_array[name])[i];	}
		// Setting index 3 of an absent or empty array first fills items 0 to 2 with empty packets.
		set
			{
			if (!TestArray(name)) h_array[name]=new ArrayList();
			ArrayList a=(ArrayList)h_array[name];
			while (a.Count<=i) a.Add(new Packet());
			a[i]=value;
			}
		}
	public bool TestArray(string name)
		{
		return h_array.Contains(name);
		}
	public int SizeArray(string name)
		{
		return TestArray(name) ? ((ArrayList)h_array[name]).Count : 0;
		}
	/// <summary>
	/// Without replace, existing values stay and only array items past the current size are added:
	/// with 2 items here and 3 in p, only item 2 is copied. Copied items are new packets filled
	/// from p's items.
	/// </summary>
	public void Import(Packet p, bool replace)
		{
		foreach (DictionaryEntry de in p.h_value)
			if (replace || !h_value.Contains(de.Key)) h_value[de.Key]=de.Value;
		foreach (DictionaryEntry de in p.h_array)
			{
			string name=(string)de.Key;
			ArrayList a=(ArrayList)de.Value;
			for (int i=0; i<a.Count; i++)
				if (replace || i>=SizeArray(name))
					{
					Packet q=new Packet();
					q.Import((Packet)a[i], true);
					this[name, i]=q;
					}
			}
		}
	public string MarkupOut(bool has_type)
		{
		return MarkupOut(has_type, 1);
		}
	private string MarkupOut(bool has_type, int indent)
		{
		string output=string.Empty;
		string tab=new string('\t', indent);
		foreach (DictionaryEntry de in h_value)
			{
			if (de.Value==null)
				{
				output+=tab+"<"+de.Key+(has_type ? " Type=\"String\"" : string.Empty)+"/>\r\n";
				continue;
				}
			string type=de.Value.GetType().Name;
			string text=MyXMLEscape.Out(MyConvert.ToString(de.Value));
			// In untyped output a string still gets Type="String" when it would read back as
			// another type, so "42" stays a string rather than becoming Int32.
			if (has_type || type=="String" && AutoType.Test(text)!="String")
				output+=tab+"<"+de.Key+" Type=\""+type+"\" Data=\""+text+"\"/>\r\n";
			else
				output+=tab+"<"+de.Key+" Data=\""+text+"\"/>\r\n";
			}
		// Arrays come after all values, each item as an element with its Index and its own
		// contents one tab deeper.
		foreach (DictionaryEntry de in h_array)
			{
			ArrayList a=(ArrayList)de.Value;
			for (int i=0; i<a.Count; i++)
				output+=tab+"<"+de.Key+" Index=\""+i+"\">\r\n"+
					((Packet)a[i]).MarkupOut(has_type, indent+1)+
					tab+"</"+de.Key+">\r\n";
			}
		return output;
		}
	/// <summary>
	/// Only the children of the document element are read, so output from MarkupOut needs one
	/// enclosing root element before it can be read back.
	/// </summary>
	public void MarkupIn(string xml, string root)
		{
		XmlDocument d=new XmlDocument();
		d.LoadXml(xml);
		MarkupIn(d.DocumentElement);
		}
	private void MarkupIn(XmlElement element)
		{
		foreach (XmlNode x in element.ChildNodes)
			{
			XmlElement e=x as XmlElement;
			if (e==null) continue;
			if (e.HasAttribute("Index"))
				{
				Packet q=new Packet();
				q.MarkupIn(e);
				// An Index that does not parse becomes 0 through MyConvert.
				this[e.Name, MyConvert.ToInt32(e.GetAttribute("Index"))]=q;
				continue;
				}
			string type=e.GetAttribute("Type");
			object data=null;
			if (e.HasAttribute("Data"))
				{
				string text=e.GetAttribute("Data");
				// Without a Type attribute the type is guessed from the text; an element without
				// Data stores null.
				if (type.Length==0) type=AutoType.Test(text);
				data=AutoType.Data(text, type);
				}
			this[e.Name]=data;
			}
		}
}   // class Packet

}
