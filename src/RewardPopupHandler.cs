/*
 * Shows a RewardItem passed on open. Each REWARD_ITEM_TYPE picks an icon sprite, a name sprite and
 * a title. Coin rewards get a short congratulation, and every other type gets the booster-unlocked
 * message. A type not in the switch keeps the sprites and title from the previous opening. OK
 * closes only once per opening, guarded by isClickOk, while escape closes without that guard.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class RewardPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    public tk2dSprite icon;
    public tk2dSprite itemName;

    public tk2dTextMesh titleName;
    public tk2dTextMesh desc;

    /// <summary>
    /// Set by the first OK tap so later taps before the close do nothing; OnEnterPopup resets it.
    /// </summary>
    private bool isClickOk = false;

	void Awake()
	{
		Director.InspectPublicField(this);
	}

	#region IHandlerBase Implementations
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd Implementations
	public void OnEnterPopup(object param)
	{
        Debugger.Assert(param is RewardItem, "RewardPopupHandler.OnEnterPopup : Param is wrong.");
        isClickOk = false;

        RewardItem reward = (RewardItem)param;
        // Computed before the switch and used after it to choose the description.
        bool isCoin = (reward.Type == REWARD_ITEM_TYPE.COIN);

        switch (reward.Type) {
            case REWARD_ITEM_TYPE.LINER:
                icon.spriteName = "h_orange";
                itemName.spriteName = "description_lined-fruit";
                titleName.text = "Booster Unlocked!";
                break;
            case REWARD_ITEM_TYPE.RAINBOW:
                icon.spriteName = "rainbow";
                itemName.spriteName = "description_star_fruits";
                titleName.text = "Booster Unlocked!";
                break;
            // MOVE, HAMMER, H_MISSILE and V_MISSILE use "Item Unlocked!", while LINER, RAINBOW,
            // BOMB and COIN use "Booster Unlocked!".
            case REWARD_ITEM_TYPE.MOVE:
                icon.spriteName = "item_move";
                itemName.spriteName = "description_add_5_moves";
                titleName.text = "Item Unlocked!";
                break;
            case REWARD_ITEM_TYPE.HAMMER:
                icon.spriteName = "item_hammer";
                itemName.spriteName = "description_fork";
                titleName.text = "Item Unlocked!";
                break;
            case REWARD_ITEM_TYPE.H_MISSILE:
                icon.spriteName = "item_missle_horizontal";
                itemName.spriteName = "description_red_rotor";
                titleName.text = "Item Unlocked!";
                break;
            case REWARD_ITEM_TYPE.V_MISSILE:
                icon.spriteName = "item_missle_vertical";
                itemName.spriteName = "description_blue_rotor";
                titleName.text = "Item Unlocked!";
                break;
            case REWARD_ITEM_TYPE.BOMB:
                icon.spriteName = "bomb_red";
                itemName.spriteName = "description_wrapped_fruits";
                titleName.text = "Booster Unlocked!";
                break;
            case REWARD_ITEM_TYPE.COIN:
                icon.spriteName = "coins";
                itemName.spriteName = "coins_big";
                titleName.text = "Booster Unlocked!";
                break;
        }

        if (isCoin) {
            desc.text = "Congratulations!";
        }
        else {
            // The \n splits the description across two lines.
            desc.text = "Congratulations! You have\nunlocked a new booster!";
        }

        BMSoundHelper.Play("popup");
	}

	public void OnLeavePopup()
	{
        BMSoundHelper.Play("popdown");
	}
	#endregion

    #region Click Event Handler
    void OnEscape()
    {
		Scene.ClosePopup(null);
    }

    void OnClickOK(tk2dUIItem item)
    {
        if (isClickOk) {
            return;
        }
        isClickOk = true;

        BMSoundHelper.Play("button_click");
		Scene.ClosePopup(null);
    }
    #endregion
}
