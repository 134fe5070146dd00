/*
 * Holds report categories, each linked to its parent through ParentId, in a shared static list
 * that can be searched by id, pruned and cleared, alongside a cache of child lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElraVia
{
	public class ReportCategory
	{
		public int ReportCategoryId { get; set; }
		public string Name { get; set; }
		public int ParentId { get; set; }

		public string ExtraFields { get; set; }

		public bool IsActive { get; set; }

		static List<ReportCategory> reportCategoryList = new List<ReportCategory>();
		// cached Child list of a Category
		static Dictionary<int, IEnumerable<ReportCategory>> cachedList = new Dictionary<int, IEnumerable<ReportCategory>>();


		public static void AddReportCategory(ReportCategory reportCategory)
		{
			reportCategoryList.Add(reportCategory);
		}

		public static List<ReportCategory> ReportCategories
		{
			get
			{
				return reportCategoryList;
			}
		}

		/// <summary>
		/// Returns the first category with the id, or null when none matches.
		/// </summary>
		public static ReportCategory Find(int reportCategoryId)
		{
			return (from x in ReportCategories where x.ReportCategoryId == reportCategoryId select x).FirstOrDefault();
		}

		/// <summary>
		/// Clears the cached child lists together with the categories, so no cached entry outlives
		/// the list it was built from.
		/// </summary>
		public static void Clear()
		{
			cachedList.Clear();
			ReportCategory.reportCategoryList.Clear();
		}

		public static void RemoveCategory(ReportCategory reportCategory)
		{
			// List.Remove drops only the first matching entry; ReportCategory does not override
			// Equals, so the match is by reference.
			ReportCategory.reportCategoryList.Remove(reportCategory);
		}
	}
}
