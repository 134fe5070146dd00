using System.Collections.Generic;

namespace ElraVia.Classes.Helpers
{
	/// <summary>
	/// Collects error messages so they can be shown together, joined by the separator.
	/// </summary>
	public class ErrorMessage
	{
		readonly string separator;
		readonly List<string> errorMessages = new List<string>();

		public ErrorMessage(string separator)
		{
			this.separator = separator;
		}

		public IEnumerable<string> ErrorMessages { get { return errorMessages; } }

		public void AddErrorMessage(string message)
		{
			errorMessages.Add(message);
		}

		public bool HasError()
		{
			return errorMessages.Count > 0;
		}

		public string ShowErrorMessage()
		{
			return string.Join(separator, errorMessages);
		}
	}
}
