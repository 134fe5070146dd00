/*
 * Keeps every loaded category in one static list, read through Categories and shared by all of the
 * app.
 */
using System.Collections.Generic;

namespace ElraVia.Classes
{
	/// <summary>
	/// A product category.
	/// </summary>
	public class Category
	{
		public int CategoryId { get; set; }
		public string Name { get; set; }
		public int ParentId { get; set; }

		static List<Category> categories = new List<Category>();
		public static List<Category> Categories { get { return categories; } }

		public static void AddCategory(Category category)
		{
			categories.Add(category);
		}

		/// <summary>
		/// The list is emptied before Capacity is set, because a capacity below Count throws; a
		/// negative count throws too.
		/// </summary>
		public static void Clear(int count)
		{
			categories.Clear();
			categories.Capacity = count;
		}
	}
}
