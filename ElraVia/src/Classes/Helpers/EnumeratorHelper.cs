using System;
using System.Collections.Generic;

namespace ElraVia.Classes.Helpers
{
	/// <summary>
	/// One value of an enumeration, as the pickers show it.
	/// </summary>
	public class EnumeratorHelper
	{
		public int Id { get; set; }
		public string Name { get; set; }

		static List<EnumeratorHelper> enumeratorList = new List<EnumeratorHelper>();
		public static List<EnumeratorHelper> EnumeratorList { get { return enumeratorList; } }

		/// <summary>
		/// Replaces the shared list with the values of TEnum, in declaration order.
		/// </summary>
		public static void FillEnumeratorList<TEnum>() where TEnum : struct
		{
			enumeratorList.Clear();
			foreach (var value in Enum.GetValues(typeof(TEnum)))
			{
				enumeratorList.Add(new EnumeratorHelper { Id = Convert.ToInt32(value), Name = Enum.GetName(typeof(TEnum), value) });
			}
		}
	}
}
