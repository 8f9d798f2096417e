/*
 * Shows one booster slot for its type. It reads the type's unlock flag and wallet count, then
 * either shows the count with a working toggle, or hides the count, shows a plus sign and sends a
 * press to the buy popup. A completed purchase refreshes the slot and turns the toggle on.
 */
using UnityEngine;
using Data;

public class BoosterItem : MonoBehaviour
{
	public BOOSTER_ITEM_TYPE type;
	public GameObject locked;
	public GameObject button;
	public tk2dTextMesh countText;
	public tk2dSprite plus;
	public tk2dSprite countBG;

	void OnEnable()
    {
		UpdateBooster();
    }

	/// <summary>
	/// Detaches the press handler that UpdateBooster attaches when the count is zero.
	/// </summary>
	void OnDisable()
	{
		button.GetComponent<tk2dUIItem>().OnDownUIItem -= OnClickButton;
	}

	void OnClickButton(tk2dUIItem item)
	{
		// Types other than the three below keep TIME.
		var param = BUY_ITEM_TYPE.TIME;
		switch (type)
		{
			case BOOSTER_ITEM_TYPE.LINER:
				param = BUY_ITEM_TYPE.LINER;
				break;
			case BOOSTER_ITEM_TYPE.BOMB:
				param = BUY_ITEM_TYPE.BOMB;
				break;
			case BOOSTER_ITEM_TYPE.RAINBOW:
				param = BUY_ITEM_TYPE.RAINBOW;
				break;
		}
		Scene.ShowPopup("BuyPopup", param, delegate (object o)
		{
			// The popup result arrives boxed and is unboxed through int.
			var result = (BUY_RESULT)(int)o;
			if (result == BUY_RESULT.BUY)
			{
				UpdateBooster();
				this.button.GetComponent<tk2dUIToggleButton>().IsOn = true;
			}
		});
		BMSoundHelper.Play("button_click", false, 1f);
	}

	void UpdateBooster()
	{
		var isOpend = false;
		var itemCount = 0;
		switch (type)
		{
			case BOOSTER_ITEM_TYPE.LINER:
				isOpend = DataContainer<Root>.Data.gameData.record.LinerUnlocked;
				itemCount = PriveLio.Wallet.GetItemCount("liner");
				break;
			case BOOSTER_ITEM_TYPE.BOMB:
				isOpend = DataContainer<Root>.Data.gameData.record.BombUnlocked;
				itemCount = PriveLio.Wallet.GetItemCount("bomb");
				break;
			case BOOSTER_ITEM_TYPE.RAINBOW:
				isOpend = DataContainer<Root>.Data.gameData.record.RainbowUnlocked;
				itemCount = PriveLio.Wallet.GetItemCount("rainbow");
				break;
		}

		// With stock, the toggle works and the buy handler is removed. With none, the toggle is
		// disabled and a press opens the buy popup instead.
		if (itemCount > 0)
		{
			button.GetComponent<tk2dUIToggleButton>().enabled = true;
			button.GetComponent<tk2dUIItem>().OnDownUIItem -= OnClickButton;

			countText.gameObject.SetActive(true);
			plus.gameObject.SetActive(false);
			countBG.gameObject.SetActive(true);

			countText.text = itemCount.ToString();
			countText.Commit();
		}
		else
		{
			button.GetComponent<tk2dUIToggleButton>().enabled = false;
			button.GetComponent<tk2dUIItem>().OnDownUIItem += OnClickButton;

			countText.gameObject.SetActive(false);
			plus.gameObject.SetActive(true);
			countBG.gameObject.SetActive(false);
		}

		button.SetActive(isOpend);
		locked.SetActive(!isOpend);

	}
}
