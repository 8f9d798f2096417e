// A catalogue entry of the shop (src/Resources/Data/Shop.json).
public class ShopItem
{
	public class Package
	{
		public string itemId;
		public int count;
	}

	public string id;
	public string priceId;
	public bool consumable;
	public Package[] rewards;

	public string GetPriceID()
	{
		return priceId;
	}
}
