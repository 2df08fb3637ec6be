/*
 * Holds an inclusive decimal range that can test a value against its bounds or clamp a value into
 * them.
 */
using System;

namespace Library
{
//	========================================================================
///	MyRange
//	========================================================================
public class MyRange
{
	public decimal Min;
	public decimal Max;

	/// <summary>
	/// With no bounds given, the range is zero up to decimal.MaxValue.
	/// </summary>
	public MyRange()
		{
		Min=0;
		Max=decimal.MaxValue;
		}
	public MyRange(decimal Min, decimal Max)
		{
		this.Min=Min;
		this.Max=Max;
		}
	public bool IsValid(decimal d)
		{
		bool rgood=true;
		if ((d<Min) || (d>Max)) rgood=false;
		return rgood;
		}
	public decimal Validate(decimal d)
		{
		// Clamps the value: with Min 0 and Max 10, 15 becomes 10 and -3 becomes 0.
		decimal rd=Math.Max(Min, Math.Min(Max, d));
		return rd;
		}
}   // class MyRange

}
