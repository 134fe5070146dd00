using System.Collections.Generic;
using System.Linq;

namespace ElraVia
{
	/// <summary>
	/// Links a report to the category it is listed in.
	/// </summary>
	public class ReportCategoryReport
	{
		public int Id { get; set; }
		public int ReportCategoryId { get; set; }
		public int ReportId { get; set; }

		static List<ReportCategoryReport> links = new List<ReportCategoryReport>();

		public static void Add(ReportCategoryReport link)
		{
			links.Add(link);
		}

		public static void Clear()
		{
			links.Clear();
		}

		/// <summary>
		/// The category of the first link for that report, or null when the report has none.
		/// </summary>
		public static int? GetCategoryIdByReportId(int reportId)
		{
			return links.FirstOrDefault(x => x.ReportId == reportId)?.ReportCategoryId;
		}
	}
}
