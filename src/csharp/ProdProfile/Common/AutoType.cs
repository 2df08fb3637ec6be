/*
 * Guesses which type a text looks like and turns a text plus a type name into a value. Test yields
 * the type names that Data hands to a ProdProfileEntry, and Packet uses both when it reads markup.
 */
using System;
using System.Globalization;

namespace Library
{
//	========================================================================
///	AutoType - the type that a text looks like, and its value
//	========================================================================
public class AutoType
{
	public static string Test(string text)
		{
		CultureInfo ci=CultureInfo.InvariantCulture;
		bool b;
		int i;
		long l;
		decimal d;
		DateTime t;
		// The first parser that accepts the text wins, so "42" gives Int32, "3000000000" overflows
		// int and gives Int64, and "1.5" gives Decimal; the integer style allows a sign and
		// surrounding spaces.
		if (bool.TryParse(text, out b)) return "Boolean";
		if (int.TryParse(text, NumberStyles.Integer, ci, out i)) return "Int32";
		if (long.TryParse(text, NumberStyles.Integer, ci, out l)) return "Int64";
		// These styles admit a sign and a decimal point only, so text with thousands separators or
		// an exponent is not taken as Decimal here.
		if (decimal.TryParse(text, NumberStyles.AllowLeadingSign|NumberStyles.AllowDecimalPoint, ci, out d)) return "Decimal";
		if (DateTime.TryParse(text, ci, DateTimeStyles.None, out t)) return "DateTime";
		return "String";
		}
	public static object Data(string text, string type)
		{
		ProdProfile.ProdProfileEntry e=new ProdProfile.ProdProfileEntry();
		e.Type=type;
		e.Set(text);
		return e.Data;
		}
}   // class AutoType

}
