/*
 * Records a product index together with whether it failed an age check and whether it failed a
 * state check.
 */
namespace Library
{
	public class ProductDraw
	{
		public string	ProdIndex;
		public bool		FailAge;
		public bool		FailState;

		public ProductDraw(string p_index, bool fail_age, bool fail_state)
		{
			ProdIndex = p_index;
			FailAge = fail_age;
			FailState = fail_state;
		}

		/// <summary>
		/// True only when both failure flags are false.
		/// </summary>
		public bool IsValid
		{
			get 
			{
				bool result = false;

				if (FailAge == false && FailState == false)
				{
					result = true;
				}

				return result;
			}
		}
	}
}
