// An entry of the store that grants an item.
public interface IBankItem
{
	string ItemKey { get; }
	int RewardCount { get; }
}
