using UnityEngine;

// A store entry in the StorePopup: the catalogue id and what a purchase grants.
public class StoreItem : MonoBehaviour, IBankItem
{
	public string storeKey;
	public string itemKey;
	public int rewardCount;

	public string ItemKey { get { return itemKey; } }
	public int RewardCount { get { return rewardCount; } }
}
