/*
 * Popup that sells a booster, extra time or extra moves for coins. OnEnterPopup takes a
 * BUY_ITEM_TYPE, fills title, description, icon and price from tables indexed by its integer
 * value, and shows the coin balance. Buy opens the store when coins fall short. Otherwise it
 * grants the items, spends the price, saves and closes with BUY. Close and escape return CANCLE.
 */
using UnityEngine;
using System;
using PriveLio;

public class BuyPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public static bool IsSceduled = false;

	public tk2dSprite itemIcon;
	public tk2dTextMesh description;
	public tk2dTextMesh title;
	public tk2dTextMesh price;
	public tk2dTextMesh coinText;

	BUY_ITEM_TYPE type;

	/// <summary>
	/// The four tables are indexed by (int)type, so they must keep the same order and length as
	/// each other and as the enum.
	/// </summary>
	private static readonly string[] ITEM_SPRITE_NAME = new string[] { "buy_item_time", "item_move", "h_orange", "bomb_red", "rainbow", "item_hammer", "bomb_red", "buy_item_change", "item_missle_horizontal", "item_missle_vertical" };
	private static readonly string[] TITLE = new string[] { "Add 15 seconds", "Add 5 moves", "Lined Fruit", "Wrapped Fruit", "Star Fruit", "Fork", "Rotor", "Rotor", "Red Rotor", "Blue Rotor" };
	private static readonly string[] DESCRIPTION = new string[]
    {
        "ADD AN EXTRA 15 SECONDS NOW!",
        "Add extra 5 moves.",
        "It clears all in the\nsame line\nhorizontally or vertically.",
        "It clears the surrounding\n3x3.",
        "It removes all of that\nsame fruits.",
        "It removes a fruit or\na blocker.",
        "BREAK THE JEWELS\nWITH A CROSS!",
        "SWAP JEWEL!",
        "It clears all in the\nsame line\nhorizontally.",
        "It clears all in the\nsame line\nvertically.",
    };
	private static readonly int[] ITEM_PRICE = new int[] { 20, 20, 75, 60, 70, 50, 75, 75, 75, 75 };

	void Awake()
	{
		Director.InspectPublicField(this);
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		PriveLio.Diagnostics.Debugger.Assert(param is BUY_ITEM_TYPE, "BuyPopupHandler.OnEnterPopup : Param is wrong.");

		type = (BUY_ITEM_TYPE)(int)param;
		title.text = TITLE[(int)type];
		description.text = DESCRIPTION[(int)type];

		itemIcon.spriteName = ITEM_SPRITE_NAME[(int)type];
		// The three boosters are drawn at 1.2 scale, and every other item at normal size.
		if (type == BUY_ITEM_TYPE.LINER || type == BUY_ITEM_TYPE.BOMB || type == BUY_ITEM_TYPE.RAINBOW)
		{
			this.itemIcon.scale = Vector3.one * 1.2f;
		}
		else
		{
			this.itemIcon.scale = Vector3.one;
		}

		this.price.text = ITEM_PRICE[(int)type].ToString();

		int itemCount = PriveLio.Wallet.GetItemCount("coin");
		// Groups thousands, e.g. 12345 becomes "12,345" and 0 stays "0".
		this.coinText.text = string.Format("{0:#,###0}", itemCount);
		this.coinText.Commit();

		BMSoundHelper.Play("popup", false, 1f);
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popdown", false, 1f);
	}

	void OnClickClose(tk2dUIItem item)
	{
		BMSoundHelper.Play("button_click", false, 1f);
		Scene.ClosePopup(BUY_RESULT.CANCLE);
	}


	void OnClickBuy(tk2dUIItem item)
	{
		// E.g. a price of 75 with 60 coins opens the store; the buy is not retried after the store
		// closes.
		if (PriveLio.Wallet.GetItemCount("coin") < ITEM_PRICE[(int)type])
		{
			this.ShowStorePopup();
		}
		else
		{
			// One purchase always grants 3 units for the single listed price.
			this.BuyItem(3, ITEM_PRICE[(int)type]);
		}
		BMSoundHelper.Play("button_click", false, 1f);
	}

	void OnClickStoreButton(tk2dUIItem item)
	{
		this.ShowStorePopup();
	}


	private void BuyItem(int itemCount, int price)
	{
		// TIME and MOVE share one wallet key. Other types use the lowercased enum name, e.g. LINER
		// gives "liner", the key BoosterItem reads.
		if (type == BUY_ITEM_TYPE.TIME || type == BUY_ITEM_TYPE.MOVE)
		{
			Wallet.Gain("timer_or_move", itemCount, "buy");
		}
		else
		{
			Wallet.Gain(type.ToString().ToLower(), itemCount, "buy");
		}
		Wallet.Use("coin", price, null);
		Wallet.Save();
		this.coinText.text = PriveLio.Wallet.GetItemCount("coin").ToString();
		this.coinText.Commit();

		Scene.ClosePopup(BUY_RESULT.BUY);
	}

	private void ShowStorePopup()
	{
		Scene.ShowPopup("StorePopup", null, (param) =>
		{
			this.coinText.text = PriveLio.Wallet.GetItemCount("coin").ToString();
			this.coinText.Commit();
		});
	}

	void OnEscape()
	{
		Scene.ClosePopup(BUY_RESULT.CANCLE);
	}
}
