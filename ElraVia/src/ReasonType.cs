using System;

namespace ElraVia
{
	/// <summary>
	/// Bits of Reason.AvailableIn: where a reason may be chosen.
	/// </summary>
	[Flags]
	public enum ReasonType
	{
		Return = 1,
		Credit = 2,
		NoService = 4,
	}
}
