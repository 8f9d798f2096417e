/*
 * Shows one of two gift layouts, chosen by the GIFT_TYPE in the open parameter. A promotion gift
 * carries a PromotionPlanner plan. A push gift's message supplies the description, item name and
 * amount shown in text meshes. Opening plays a reward sound, turns on coloredPaper and hides the
 * OK button until a 0.7 second coroutine shows it again. Getting a promotion gift stores a
 * PlayerPrefs flag for the plan and closes with null, while a push gift closes with true.
 */
using UnityEngine;
using System.Collections;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;

public class GiftPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

    public tk2dTextMesh pushGiftDescription;
    public tk2dTextMesh pushGiftItemCount;
    public tk2dTextMesh pushGiftItemName;
    
	public GameObject pushGift;
    public GameObject promotionGift;

    public GameObject coloredPaper;
    public GameObject btnOk;

    private PromotionPlanner.Plan plan;
    private ControlCenter.Msg pushMessage;
    private GIFT_TYPE giftType;

    void Awake() {
        Director.InspectPublicField(this);
    }

	#region IHandlerBase Implementations
	public void DoDataExchange() {
	}
	#endregion

	#region IPopupWnd Implementations
	public void OnEnterPopup(object param) {
        // The parameter must be an object array: element 0 is the gift type as a boxed int, and
        // element 1 is the plan or message matching that type.
        Debugger.Assert(param is object[] && param != null, "GiftPopupHandler.OnEnterPopup : Param is wrong.");
        object[] pp = (object[])param;
        // The value is unboxed as int first, because a boxed int can only be unboxed to int, and
        // is then cast to the enum.
        giftType = (GIFT_TYPE)(int)pp[0];

        if (giftType == GIFT_TYPE.PROMOTION_GIFT) {
            plan = (PromotionPlanner.Plan)pp[1];

            pushGift.SetActive(false);
            promotionGift.SetActive(true);

		} else if (giftType == GIFT_TYPE.PUSH_GIFT) {
            pushMessage = (ControlCenter.Msg)pp[1];

            // The description arrives URL-escaped and is decoded for display, e.g. "Free%20gift"
            // becomes "Free gift".
            pushGiftDescription.text = WWW.UnEscapeURL(pushMessage.desc);
            int count = System.Convert.ToInt32(pushMessage.amount);

            pushGiftItemName.text = pushMessage.item;
            pushGiftItemCount.text = count.ToString();

            pushGift.SetActive(true);
            promotionGift.SetActive(false);
        }
        
        BMSoundHelper.Play("giftbox_reward");
        coloredPaper.SetActive(true);
        btnOk.SetActive(false);
        StartCoroutine(CoDelayButton());
    }

	public void OnLeavePopup() {
        BMSoundHelper.Play("popdown");
	}
	#endregion
	
    private IEnumerator CoDelayButton() {
        yield return new WaitForSeconds(0.7f);
        btnOk.SetActive(true);
    }

    public void DeliverGift() {
        // The key is "PromotionPlanner." plus the plan name, so a plan named "A" stores 1 under
        // "PromotionPlanner.A".
        PlayerPrefs.SetInt("PromotionPlanner." + plan.name, 1);
    }

    #region Click Event Handler
    void Get() {
        BMSoundHelper.Play("button_click");

        if (giftType == GIFT_TYPE.PROMOTION_GIFT)
        {
            // With no plan set, the button does nothing and the popup stays open.
            if (null == plan) {
                return;
            }
            DeliverGift();
            Scene.ClosePopup(null);
        }
        else if (giftType == GIFT_TYPE.PUSH_GIFT)
        {            
            // Push gifts close with true, which lets the caller tell them apart from the null
            // returned by escape and close.
            Scene.ClosePopup(true);
        }
    }

	void OnEscape() {
		Scene.ClosePopup(null);
	}

	void Close() {
        BMSoundHelper.Play("button_click");
        
        Scene.ClosePopup(null);
	}
	#endregion
}
