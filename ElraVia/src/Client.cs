/*
 * Holds one customer's account, pricing and contact data, and keeps the loaded clients in a shared
 * static list that callers fill with AddClient, search with Find and reset with Clear. Two
 * extra-property strings are parsed lazily into name/value pairs using separators from DataAccess.
 * The parsed list is cached on the first non-empty read, so later changes to the source string are
 * not picked up.
 */
using System;
using System.Collections.Generic;

namespace ElraVia
{
	public class Client
	{
		private IList<Tuple<string, string>> extraProperties;

		private IList<Tuple<string, string>> nonvisibleExtraProperties;

		public int ClientId { get; set; }

		public string ClientName { get; set; }

		public string ClientAddress { get; set; }

		public int PriceLevel { get; set; }

		public string Comment { get; set; }

		public string ContactName { get; set; }

		public string ContactPhone { get; set; }

		public double OpenBalance { get; set; }

		public bool OverCreditLimit { get; set; }

		public int CategoryId { get; set; }

		public string OriginalId { get; set; }

		public float TaxRate { get; set; }

		public int RetailPriceLevelId { get; set; }

		public List<Offer> AvailableOffers { get; set; }

		public IList<Tuple<string, string>> ExtraProperties
		{
			get
			{
				// Each entry is split on the pair separator and kept only when it yields exactly
				// two parts; e.g. one entry with a name and value plus one entry holding only a
				// name yield a single tuple.
				if (extraProperties == null)
				{
					if (ExtraPropertiesAsString == null ||
						ExtraPropertiesAsString.Length == 0)
					{
						// An empty or null source returns a fresh, uncached list, so items added
						// to it are lost and parsing is tried again on the next read.
						return new List<Tuple<string, string>>();
					}

					extraProperties = new List<Tuple<string, string>>();
					var properties = ExtraPropertiesAsString.Split(DataAccess.ExtraPropertiesSeparator);
					if (properties.Length > 0)
					{
						foreach (var property in properties)
						{
							string[] parts = property.Split(DataAccess.ExtraPropertySeparator);
							if (parts.Length == 2)
								extraProperties.Add(new Tuple<string, string>(parts[0], parts[1]));
						}
					}
				}
				return extraProperties;
			}
		}

		public string ExtraPropertiesAsString { get; set; }

		public string NonVisibleExtraPropertiesAsString { get; set; }

		public IList<Tuple<string, string>> NonVisibleExtraProperties
		{
			get
			{
				// Same parsing and caching rules as ExtraProperties, applied to
				// NonVisibleExtraPropertiesAsString.
				if (nonvisibleExtraProperties == null)
				{
					if (NonVisibleExtraPropertiesAsString == null ||
						NonVisibleExtraPropertiesAsString.Length == 0)
					{
						return new List<Tuple<string, string>>();
					}

					nonvisibleExtraProperties = new List<Tuple<string, string>>();
					var properties = NonVisibleExtraPropertiesAsString.Split(DataAccess.ExtraPropertiesSeparator);
					if (properties.Length > 0)
					{
						foreach (var property in properties)
						{
							string[] parts = property.Split(DataAccess.ExtraPropertySeparator);
							if (parts.Length == 2)
								nonvisibleExtraProperties.Add(new Tuple<string, string>(parts[0], parts[1]));
						}
					}
				}
				return nonvisibleExtraProperties;
			}
		}

		private static List<Client> clientList = new List<Client>();

		public static void AddClient(Client client)
		{
			clientList.Add(client);
		}

		public static IEnumerable<Client> Clients
		{
			get
			{
				return clientList;
			}
		}

		/// <summary>
		/// Linear scan that returns the first client with the id, or null when none matches.
		/// </summary>
		public static Client Find(int clientId)
		{
			foreach (var c in clientList)
			{
				if (c.ClientId == clientId)
					return c;
			}

			return null;
		}

		/// <summary>
		/// Empties the list and presizes it for the next load; because Count is then 0, only a
		/// negative count makes the Capacity setter throw.
		/// </summary>
		public static void Clear(int count)
		{
			clientList.Clear();
			clientList.Capacity = count;
		}
	}
}
