/*
 * A counted lot of a product with its count date, kept in one static list that Clear empties and
 * presizes before AddProductLotHistory appends.
 */
using System;
using System.Collections.Generic;

namespace ElraVia
{
	public class ProductLotHistory
	{
		public int ProductIdH { get; set; }
		public DateTime CountedDate { get; set; }
		public string LotH { get; set; }

		static List<ProductLotHistory> history = new List<ProductLotHistory>();

		public static void AddProductLotHistory(ProductLotHistory lot)
		{
			history.Add(lot);
		}

		public static void Clear(int count)
		{
			history.Clear();
			history.Capacity = count;
		}
	}
}
