// An item of the Wallet and its count.
public class InventoryItem
{
	public string id;
	public int count;
}
