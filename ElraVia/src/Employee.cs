/*
 * Holds one employee's identity, credentials, roles and extra fields, plus a shared static list
 * that the downloads in Commands fill.
 */
using System.Collections.Generic;

namespace ElraVia
{
	public class Employee
	{
		public int Id { get; set; }

		public string Name { get; set; }

		public string Username { get; set; }

		public string Password { get; set; }

		public int Roles { get; set; }

		public string ExtraFields { get; set; }

		static List<Employee> employees = new List<Employee>();

		public static List<Employee> Employees { get { return employees; } }

		public static void Add(Employee employee)
		{
			if (employees == null)
				employees = new List<Employee>();

			employees.Add(employee);
		}

		/// <summary>
		/// Swaps in a new list rather than clearing, so references taken earlier from Employees
		/// keep the old entries.
		/// </summary>
		public static void Clear()
		{
			employees = new List<Employee>();
		}

	}
}
