/*
 * Bank entry that shows itself only while its reward is available: a like entry while the player
 * has not liked yet, and a share entry when Director allows share rewards.
 */
using UnityEngine;

public class BankItem : MonoBehaviour, IBankItem
{
    public BANK_ITEM_TYPE bankItemType;
    public string itemKey;
    public int rewardCount;

    public bool IsActive
    {
        get
        {
            switch (bankItemType)
            {
                case BANK_ITEM_TYPE.LIKE:
                    return !DataContainer<Data.Root>.Data.gameData.record.Liked;
                case BANK_ITEM_TYPE.SHARE:
                    return Director.EnableRewardOfShare();
            }
            
            // Every other bank item type counts as inactive, so UpdateItem hides it.
            return false;
        }
    }

    public string ItemKey { get { return itemKey; } }
    public int RewardCount { get { return rewardCount; } }
    public Transform TF { get { return this.transform; } }

    public void UpdateItem()
    {
        gameObject.SetActive(IsActive);
    }
}
