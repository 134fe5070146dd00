namespace ElraVia.Classes
{
	/// <summary>
	/// One item of a parameter picker: the shown name and the id sent for it.
	/// </summary>
	public class PickerCell
	{
		public string Name { get; set; }
		public int Id { get; set; }
	}
}
