/*
 * Holds a reason with its description and language in a shared static list that can be filtered by
 * a bit flag.
 */
using System.Collections.Generic;

namespace ElraVia
{
	public class Reason
	{
		public int Id { get; set; }
		public string Description { get; set; }

		public int AvailableIn { get; set; }

		public string Language { get; set; }

		static List<Reason> reasons = new List<Reason>();
		public static List<Reason> Reasons
		{
			get
			{
				return reasons;
			}
		}

		public static void Clear()
		{
			reasons.Clear();
		}

		public static void Add(Reason reason)
		{
			reasons.Add(reason);
		}

		public static List<Reason> GetReasonsByType(ReasonType type)
		{
			// Keeps reasons sharing any bit with the type; e.g. AvailableIn 5 matches types 1 and
			// 4 but not 2.
			return Reason.reasons.FindAll(x => ((x.AvailableIn & (int)type) > 0));
		}
	}
}
