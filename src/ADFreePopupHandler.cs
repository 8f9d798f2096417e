/*
 * Shows an offer to buy ad removal and decides when that offer may appear. Opening the popup
 * stores the local view time in PlayerPrefs and raises the daily and total exposure counters in
 * saved game data. The buy button locks the screen, asks the store for the purchase and, on
 * success, grants the item and tears down the ad manager.
 */
using UnityEngine;
using PriveLio;

public class ADFreePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    private static System.Action<bool> callback;

    void Awake()
    {
        Director.InspectPublicField(this);
    }
    
    public void DoDataExchange()
    {
    }
    
    public void OnEnterPopup(object param)
    {
        var currentTime = System.DateTime.Now;

        // The stored time uses year/month/day and 24-hour time, so any reader must parse this
        // exact pattern.
        PlayerPrefs.SetString("RemoveAdsViewTime", currentTime.ToString("yyyy/MM/dd HH:mm:ss"));
        PlayerPrefs.Save();

        DataContainer<Data.Root>.Data.gameData.record.ADFreeDailyExposeCount++;
        DataContainer<Data.Root>.Data.gameData.record.ADFreeTotalExposeCount++;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }
    
    public void OnLeavePopup()
    {
    }
    
    private void OnClickClose(tk2dUIItem item)
    {
        Scene.ClosePopup(null);
    }
    
    private void OnClickBuy(tk2dUIItem item)
    {
        var shopItem = Context.UncleBill.GetShopItemByID("adfree");

        Scene.LockWithMsg("Loading...");
        // The screen stays locked until the store answers; the unlock runs on both success and
        // failure.
        Store.UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, delegate(bool success)
        {
            Scene.UnlockWithMsg();
            if (success)
            {
                Wallet.Gain("adfree", 1, "iap");
                Wallet.Save();

                BannerAnchor.BannerActive = false;
                Context.BADManager.DestroyAdManager();
                BannerAnchor.BannerActive = false;
            }
        });
    }

    public static bool IsChanceOfADFreePopup()
    {
        if (Wallet.GetItemCount("adfree") > 0)
            return false;

        int impCount = Context.BADManager.TotalImpressionCount;

        // Only the second and fifth ad impressions qualify; a count of 3 returns false.
        if (impCount != 2 && impCount != 5)            return false;

        // Total exposure counts of 0, 1 or 2 still pass this gate.
        if (DataContainer<Data.Root>.Data.gameData.record.ADFreeTotalExposeCount > 2)            return false;

        return true;
    }

    private void OnEscape()
    {
        Scene.ClosePopup(null);
    }
}
