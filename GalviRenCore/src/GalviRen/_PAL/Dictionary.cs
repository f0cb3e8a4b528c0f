/*
 * A dictionary whose indexer returns null, rather than throwing, for a null or missing key; the
 * non-generic form maps strings to objects.
 */
namespace GalviRen._PAL
{
	public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
		where TKey : class
		where TValue : class
	{
		public new TValue this[TKey key]
		{
			get
			{
				if (key == null)
				{
					return null;
				}

				TValue result;
				TryGetValue(key, out result);
				return result;
			}
			set
			{
				base[key] = value;
			}
		}
	}

	public class Dictionary : Dictionary<string, object>
	{
	}
}
