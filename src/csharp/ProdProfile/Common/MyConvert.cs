/*
 * Converts objects to text and to common value types with the invariant culture. null and DBNull
 * give an empty string or the type's default, and so does any conversion that throws.
 */
using System;
using System.Globalization;

namespace Library
{
//	========================================================================
///	MyConvert - conversions that never throw: null, DBNull and text that
///	does not parse give the type's default
//	========================================================================
public class MyConvert
{
	public static string ToString(object o)
		{
		if (o==null || o is DBNull) return string.Empty;
		IFormattable f=o as IFormattable;
		// Numbers and dates use invariant formatting, so 1.5m gives "1.5" whatever the thread
		// culture is.
		if (f!=null) return f.ToString(null, CultureInfo.InvariantCulture);
		return o.ToString();
		}
	/// <summary>
	/// Each default is boxed as the target type, because the cast back unboxes and a boxed int 0
	/// could not unbox to short.
	/// </summary>
	public static short ToInt16(object o)		{	return (short)To(o, typeof(short), (short)0);			}
	public static int ToInt32(object o)			{	return (int)To(o, typeof(int), 0);						}
	public static long ToInt64(object o)		{	return (long)To(o, typeof(long), 0L);					}
	public static decimal ToDecimal(object o)	{	return (decimal)To(o, typeof(decimal), 0m);				}
	public static double ToDouble(object o)		{	return (double)To(o, typeof(double), 0d);				}
	public static float ToSingle(object o)		{	return (float)To(o, typeof(float), 0f);					}
	public static bool ToBoolean(object o)		{	return (bool)To(o, typeof(bool), false);				}
	public static DateTime ToDateTime(object o)	{	return (DateTime)To(o, typeof(DateTime), DateTime.MinValue);	}

	private static object To(object o, Type t, object def)
		{
		if (o==null || o is DBNull) return def;
		// Any exception yields the default: "abc" to int gives 0, and "70000" to short overflows
		// and gives 0.
		try	{	return Convert.ChangeType(o, t, CultureInfo.InvariantCulture);	}
		catch	{	return def;													}
		}
}   // class MyConvert

}
