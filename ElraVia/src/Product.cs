using System.Collections.Generic;

namespace ElraVia
{
	public class Product
	{
		public int ProductId { get; set; }
		public string Name { get; set; }

		static List<Product> products = new List<Product>();
		public static List<Product> Products { get { return products; } }

		public static void AddProduct(Product product)
		{
			products.Add(product);
		}

		/// <summary>
		/// Same as Client.Clear: the capacity is preset to the expected count.
		/// </summary>
		public static void Clear(int count)
		{
			products.Clear();
			products.Capacity = count;
		}
	}
}
