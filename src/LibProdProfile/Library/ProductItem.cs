/*
 * Pairs a product's display name with its index; ToString returns the name.
 */
namespace Library
{
	public class ProductItem
	{
		public string		ProdName;
		public string		ProdIndex;

		public ProductItem(string p_name, string p_index)
		{
			ProdName = p_name;
			ProdIndex = p_index;
		}

		public bool IsEqual(string p_index)
		{
			bool result = false;

			// The comparison ignores case, so the index "ab" matches "AB".
			if (string.Compare(ProdIndex, p_index, true) == 0)
			{
				result = true;
			}

			return result;
		}

		public override string ToString()
		{
			return ProdName;
		}
	}
}
