/*
 * An inventory site as the stored data describes it, and one static list of all loaded sites that
 * AddInventorySite fills after Clear has sized it.
 */
using System.Collections.Generic;

namespace ElraVia.Classes
{
	public class InventorySite
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string OriginalId { get; set; }
		public bool CreatedLocaly { get; set; }
		public decimal Latitude { get; set; }
		public decimal Longitude { get; set; }
		public string ExtraFields { get; set; }
		public int ParentSiteId { get; set; }

		static List<InventorySite> sites = new List<InventorySite>();
		public static List<InventorySite> InventorySiteList { get { return sites; } }

		public static void AddInventorySite(InventorySite site)
		{
			sites.Add(site);
		}

		/// <summary>
		/// Clearing comes first because setting Capacity below the current count throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static void Clear(int count)
		{
			sites.Clear();
			sites.Capacity = count;
		}
	}
}
