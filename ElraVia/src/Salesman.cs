/*
 * A salesman as the stored data holds it; List exposes the one static list that AddSalesman
 * appends to, shared by every caller.
 */
using System.Collections.Generic;

namespace ElraVia
{
	public class Salesman
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string RouteNumber { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
		public bool CreatedLocally { get; set; }
		public int InventorySiteId { get; set; }
		public string Phone { get; set; }

		static List<Salesman> salesmen = new List<Salesman>();
		public static List<Salesman> List { get { return salesmen; } }

		public static void AddSalesman(Salesman salesman)
		{
			salesmen.Add(salesman);
		}
	}
}
