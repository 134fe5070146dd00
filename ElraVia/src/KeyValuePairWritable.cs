/*
 * A generic key/value pair whose key and value can both be reassigned.
 */
namespace ElraVia
{
	public class KeyValuePairWritable<TKey, TValue>
	{
		public KeyValuePairWritable(TKey key, TValue value)
		{
			Key = key;
			Value = value;
		}

		public TKey Key { get; set; }
		public TValue Value { get; set; }
	}
}
