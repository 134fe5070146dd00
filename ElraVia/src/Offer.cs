namespace ElraVia
{
	/// <summary>
	/// An offer available to a customer (Client.AvailableOffers).
	/// </summary>
	public class Offer
	{
	}
}
