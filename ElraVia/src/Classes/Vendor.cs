/*
 * A vendor as the stored data describes it, and one static list holding every loaded vendor in the
 * order AddVendor received them.
 */
using System.Collections.Generic;

namespace ElraVia.Classes
{
	public class Vendor
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string OriginalId { get; set; }
		public string Comments { get; set; }
		public string ContactName { get; set; }
		public string ContactPhone { get; set; }
		public bool IsActive { get; set; }
		public decimal OpenBalance { get; set; }
		public decimal CreditLimit { get; set; }
		public string ExtraFields { get; set; }
		public string UniqueId { get; set; }
		public string NonVisibleExtraFields { get; set; }
		public string Email { get; set; }

		static List<Vendor> vendors = new List<Vendor>();
		public static List<Vendor> VendorList { get { return vendors; } }

		public static void AddVendor(Vendor vendor)
		{
			vendors.Add(vendor);
		}

		/// <summary>
		/// Resets the shared list before a reload: it is emptied before Capacity is preset to
		/// count, because a capacity under the current count throws.
		/// </summary>
		public static void Clear(int count)
		{
			vendors.Clear();
			vendors.Capacity = count;
		}
	}
}
