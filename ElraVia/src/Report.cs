/*
 * Holds report descriptions in a shared static list that can be filtered by category. It also
 * marks as active each report category that contains a report, together with that category's
 * ancestors.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElraVia
{
	public class Report
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }

		public int? CategoryId { get; set; }

		static List<Report> reports = new List<Report>();
		public static List<Report> ReportsList { get { return reports; } }

		public static List<Report> GetReports(int category)
		{
			// A report with a null CategoryId never matches.
			return reports.Where(x => x.CategoryId == category).ToList();
		}

		public static void Add(Report report)
		{
			if (reports == null)
				reports = new List<Report>();

			reports.Add(report);
		}

		public static void Clear()
		{
			reports.Clear();
		}

		/// <summary>
		/// Walks up the category tree one level per pass. E.g. for a report in category 7 whose
		/// parent is 3, where 3 has parent 0, the first pass activates 7, the next activates 3, and
		/// the loop stops because no parent is non-zero.
		/// </summary>
		public static void ActivateCategories()
		{
			var categoryIdList = Report.ReportsList.Select(x => x.CategoryId ?? 0).Where(x => x != 0).ToList();

			while (categoryIdList.Count > 0)
			{
				var categoryList = ReportCategory.ReportCategories.Where(x => categoryIdList.Contains(x.ReportCategoryId));
				categoryList.ToList().ForEach(x => x.IsActive = true);
				categoryIdList = categoryList.Where(x => x.ParentId != 0).Select(x => x.ParentId).ToList();
			}
		}
	}
}
