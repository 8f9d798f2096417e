/*
 * Shows one in-game item button. Reset reads the saved unlock flag for the button's item type and,
 * when locked, hides the contents, disables the collider and shows a lock icon. UpdateItem fills
 * the count badge from the wallet. Reset should run before UpdateItem, since UpdateItem returns
 * early on the isLocked value Reset sets, and that value defaults to false.
 */
using UnityEngine;
using PriveLio;

public class ItemButton : MonoBehaviour {
	
	public PLAY_ITEM_TYPE itemType;
	
	public GameObject contents;
	public tk2dTextMesh itemCount;
	public tk2dSprite upSprite;
	public tk2dSprite downSprite;
	public GameObject lockIcon;
	public GameObject plusIcon;
	public tk2dSprite countBG;
	
	private bool isLocked = false;
	
	private BoxCollider boxCollider;
	
	void Awake() 
	{
		// Cached here because Reset toggles it to block taps on locked buttons.
		boxCollider = GetComponent<BoxCollider>();
	}
	
	public void Reset()
	{		
		switch(itemType)
		{
		// This slot maps to a different unlock flag depending on whether the current level is
		// timed.
		case PLAY_ITEM_TYPE.TIME_OR_MOVE:
			
			if(JMFUtils.GM.CurrentLevel.isTimerGame)
				isLocked = !DataContainer<Data.Root>.Data.gameData.record.TimeUnlocked;
			else
				isLocked = !DataContainer<Data.Root>.Data.gameData.record.MoveUnlocked;
			
			break;
			
		case PLAY_ITEM_TYPE.HAMMER:
			isLocked = !DataContainer<Data.Root>.Data.gameData.record.HammerUnlocked;
			break;
			
		case PLAY_ITEM_TYPE.BOMB:
			// Bomb buttons are gated by the cross unlock flag, and UpdateItem counts them under
			// the cross key.
			isLocked = !DataContainer<Data.Root>.Data.gameData.record.CrossUnlocked;
			break;
			
		case PLAY_ITEM_TYPE.SWAP:
			isLocked = !DataContainer<Data.Root>.Data.gameData.record.SwapUnlocked;
			break;
			
		case PLAY_ITEM_TYPE.H_MISSILE:
			isLocked = !DataContainer<Data.Root>.Data.gameData.record.HMissileUnlocked;
			break;
			
		case PLAY_ITEM_TYPE.V_MISSILE:
			isLocked = !DataContainer<Data.Root>.Data.gameData.record.VMissileUnlocked;
			break;
		}
		
		if(!isLocked)
		{
			if(itemType == PLAY_ITEM_TYPE.TIME_OR_MOVE)
			{
				if(JMFUtils.GM.CurrentLevel.isTimerGame)
				{
					upSprite.spriteName = "item_timer";
					downSprite.spriteName = "item_timer_select";
				}
				else
				{
					upSprite.spriteName = "item_move";
					// Move mode uses the same sprite for both states, unlike the timer's separate
					// select sprite.
					downSprite.spriteName = "item_move";
				}
			}
		}
		
		contents.SetActive(!isLocked);
		boxCollider.enabled = !isLocked;
		lockIcon.SetActive(isLocked);
	}
	
	public void UpdateItem()
	{
		if(isLocked)
			return;

		// Stays 0 for any item type without a case, which then shows the plus icon.
		int count = 0;
		
		switch(itemType)
		{
		case PLAY_ITEM_TYPE.TIME_OR_MOVE:
			count = Wallet.GetItemCount("timer_or_move");
			break;
			
		case PLAY_ITEM_TYPE.HAMMER:
			count = Wallet.GetItemCount("hammer");
			break;
			
		case PLAY_ITEM_TYPE.BOMB:
			count = Wallet.GetItemCount("cross");
			break;
			
		case PLAY_ITEM_TYPE.H_MISSILE:
			count = Wallet.GetItemCount("hmissile");
			break;
			
		case PLAY_ITEM_TYPE.V_MISSILE:
			count = Wallet.GetItemCount("vmissile");
			break;
			
		case PLAY_ITEM_TYPE.SWAP:
			count = Wallet.GetItemCount("swap");
			break;
		}
		
		// A positive count shows the number and its background; zero or below hides both and shows
		// the plus icon instead.
		if(count > 0)
		{
			itemCount.text = count.ToString();
			itemCount.gameObject.SetActive(true);
			plusIcon.SetActive(false);
			countBG.gameObject.SetActive(true);
		}
		else
		{
			itemCount.text = string.Empty;
			itemCount.gameObject.SetActive(false);
			plusIcon.SetActive(true);
			countBG.gameObject.SetActive(false);
		}
	}
}
