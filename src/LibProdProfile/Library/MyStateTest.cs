namespace Library
{
	/// <summary>
	/// Common Routines Used in DrawOut Process
	/// </summary>
	public class MyStateTest
	{
		public static bool IsValid(ProdProfile profile, string prefix, string index, string state, bool value)
		{
			bool result = value;
			string record = prefix + "State(" + index + ").";

			// Without a Root entry for this state record, the caller's default value stands.
			if (profile.Exists(record + "Root"))
			{
				result = profile.GetBoolean(record + state);
			}

			return result;
		}
	}
}
