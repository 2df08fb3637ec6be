/*
 * Holds a named data value with an optional tag; the two-argument constructor sets the tag to
 * null, and ToString returns the name.
 */
namespace Library
{
	public class ProfileItem
	{
		public string    ItemName;
		public object    ItemData;
		public object    ItemTag;

		public ProfileItem(string i_name, object i_data)
		{
			ItemName = i_name;
			ItemData = i_data;
			ItemTag = null;
		}

		public ProfileItem(string i_name, object i_data, object i_tag)
		{
			ItemName = i_name;
			ItemData = i_data;
			ItemTag = i_tag;
		}

		public override string ToString()
		{
			return ItemName;
		}
	}
}
