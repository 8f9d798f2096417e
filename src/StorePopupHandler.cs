/*
 * Drives the store popup. On entry it hides one bank entry if the ad-free item is owned, refreshes
 * the bank list and the coin label, and plays a sound. Tapping a store item starts a purchase
 * through the store service; on success the reward is added to the wallet and saved, the list is
 * refreshed and any active banner ad is removed. Bank items grant coins for a page visit or a
 * share, and restore re-grants non-consumable purchases the wallet lacks. Invalidate and
 * UpdateCoin run again after each wallet change so the list length and coin text stay current.
 */
using System.Collections.Generic;

using UnityEngine;
using PriveLio;
using System;

public class StorePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public	Camera	cam;
	
	public	tk2dTextMesh	coin;
	
	public	tk2dUIScrollableArea	scroll;

	/// <summary>
	/// Indexed by position: OnEnterPopup assumes at least five entries, and Invalidate sizes the
	/// scroll from how many are active.
	/// </summary>
	public	List<GameObject>	bankItems;
	
	//==============================================
	// MonoBehaviour Callbacks
	//==============================================
	private	void	Awake()
	{
		Director.InspectPublicField(this);
	}
	
	private void	Update()
	{
	}
	//==============================================
	// IHandlerBase
	//==============================================
	public	void	DoDataExchange()
	{
	}
	

	
	//==============================================
	// IPopupWnd'
	//==============================================
	public	void	OnEnterPopup(System.Object param)
	{
		if(Wallet.GetItemCount("adfree") > 0)
		{
			// This must run before Invalidate so the scroll length leaves the hidden entry out.
			bankItems[4].gameObject.SetActive(false);
		}
		Invalidate();
		
		UpdateCoin();
		
		BMSoundHelper.Play("popup");
	}
	
	public	void	OnLeavePopup()
	{
		BMSoundHelper.Play("popdown");
	}
	
	//==============================================
	// General Routines
	//==============================================
	private void OnEscape()
	{
		Scene.ClosePopup();
	}
	
	private void 	OnClickClose(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click");
		
		Scene.ClosePopup();
	}
	
	private void  OnClickStoreItem(tk2dUIItem item)
	{		
		// Expects the tapped UI item to be a child of an object carrying StoreItem.
		StoreItem storeItem = item.transform.parent.GetComponent<StoreItem>();		
		ShopItem shopItem = Context.UncleBill.GetShopItemByID(storeItem.storeKey);
		
		// NOTE: Ask for purchase
		Scene.LockWithMsg("Loading...");

		// The callback runs later, and it clears the loading lock first whatever the outcome.
		Store.UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, success => 
		{
			Scene.UnlockWithMsg();

			if (success)
			{
				// The purchase has been successfully done, then reward to user.
				if(storeItem.ItemKey == "adfree")
				{
					storeItem.gameObject.SetActive(false); 
				}
				
				Wallet.Gain(storeItem.ItemKey, storeItem.RewardCount, "iap");
				Wallet.Save();	
				
				Invalidate();
				UpdateCoin();
				
				// Any successful purchase, not only ad-free, turns off and destroys an active
				// banner.
				if(BannerAnchor.BannerActive)
				{
					BannerAnchor.BannerActive = false;
					Context.BADManager.DestroyAdManager();
				}
			}			
		});
		
		BMSoundHelper.Play("button_click");
	}
	
	private void OnClickBankItem(tk2dUIItem item)
	{
		BankItem bankItem = item.transform.parent.GetComponent<BankItem>();
		
		switch(bankItem.bankItemType)
		{
		case BANK_ITEM_TYPE.LIKE:
			Platform.SetRecoverPoint("JPM_FACEBOOK_LIKE");
			Application.OpenURL("https://www.facebook.com/example.page.000000000000");
			
			// Make the liked flag to true and save here.
			DataContainer<Data.Root>.Data.gameData.record.Liked = true;
			// The liked flag and the reward are saved right after the page opens, not in a
			// callback.
			DataContainer<Data.Root>.Data.gameData.SaveContext();
			
			Wallet.Gain(bankItem.ItemKey, bankItem.RewardCount, "like");
			Wallet.Save();
			
			Invalidate();
			UpdateCoin();
			ShowRewardPopup(bankItem.RewardCount);
			break;
		case BANK_ITEM_TYPE.SHARE:			
			Director.Share("Enjoy the Jewel Match King!", null, success => {
				if (success)
				{
					// Records the share time as text in player prefs.
					PlayerPrefs.SetString("lastShare", System.DateTime.Now.ToString());
					PlayerPrefs.Save();
						
					Wallet.Gain(bankItem.ItemKey, bankItem.RewardCount, "share");
					Wallet.Save();
					
					Invalidate();
					UpdateCoin();
					ShowRewardPopup(bankItem.RewardCount);
				}
			});

			break;
		case BANK_ITEM_TYPE.VIDEO:
			break;
		}
	}
	
	private void OnClickRestore(tk2dUIItem item)
	{
		Scene.BlockWithMsg("Loading", cam);
		Store.UncleBill.RestoreAllPurchases(items =>
		{
			Scene.UnBlock(cam);
			
			if (items != null) 
			{
				foreach (string priceID in items)
				{
					ShopItem shopItem = Context.UncleBill.GetShopItemByPriceID(priceID);
					
					// Consumables and price IDs with no matching shop item are skipped and logged.
					if (shopItem != null && shopItem.consumable == false)
					{
						// Well, for now, there is only one reward sets in a shop item.
						ShopItem.Package firstPackage = shopItem.rewards[0];
						InventoryItem crrItem = Wallet.Get(firstPackage.itemId);
						
						// Grants only when the wallet holds none of the first package's item, so
						// restoring twice does not double it.
						if (crrItem == null || crrItem.count == 0)
						{
							Wallet.Gain(shopItem, "restore");
							Wallet.Save();
						}
					}						
					else
						Debug.Log("UncleBill.UpdateInventory Skipping Item : " + priceID);
				}
			}
			
			// Set whenever the callback runs, even when items is null.
			PlayerPrefs.SetInt("PriveLioPlatform.UncleBill.Restored", 1);
		});					
	}
	
	
	private void Invalidate () 
	{
		int itemCount = 0;
		
		for(int i=0; i<bankItems.Count; i++)
		{
			BankItem bankItem = bankItems[i].GetComponent<BankItem>();
			if(bankItem != null)
			{
				bankItem.UpdateItem();
			}
			
			if(bankItems[i].activeSelf)
			{
				itemCount++;
			}
		}
		
		// Each active entry adds 2.2 units of scroll length; for example, five active entries give
		// 11.
		scroll.ContentLength = itemCount * 2.2f;
	}		
	
	private void UpdateCoin () 
	{
		int coinCount = Wallet.GetItemCount("coin");
		// The pattern groups thousands, so 12345 shows as 12,345 under a comma-separating culture
		// and 0 shows as 0.
		coin.text = string.Format("{0:#,###0}", coinCount);		
	}
	
	private void ShowRewardPopup(int rewardCount)
	{
		// draw reward
		RewardItem item = new RewardItem();
		
		item.Type = REWARD_ITEM_TYPE.COIN;
		item.Count = rewardCount;
		item.Title = "REWARD!";
		item.Description = "CONGRATULATION!\nYOU GAIN FREE COINS!";
		
		// Routes through PopupQueue when it holds entries; otherwise it opens the popup directly
		// through Scene.
		if(PopupQueue.Count > 0)
		{
			PopupQueue.Show("RewardPopup", item);
		}
		else
		{		
			Scene.ShowPopup("RewardPopup", item);
		}
	}
}
