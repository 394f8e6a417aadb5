/*
 * Pairs a prefix with an item name; with no equality overrides, dictionary keys compare by
 * reference.
 */
namespace Quanotra.Bucket.ModelClient.Results
{
	public class ItemNameDecomposed
	{
		public ItemNameDecomposed(string prefix, string itemName)
		{
			this.prefix = prefix;
			this.itemName = itemName;
		}

		public string prefix { get; }
		public string itemName { get; }
	}
}
