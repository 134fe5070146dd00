/*
 * Keeps a static invoice list that Clear empties and presizes to count.
 */
using System.Collections.Generic;

namespace ElraVia
{
	public class Invoice
	{
		static List<Invoice> invoices = new List<Invoice>();

		public static void Clear(int count)
		{
			invoices.Clear();
			invoices.Capacity = count;
		}
	}
}
