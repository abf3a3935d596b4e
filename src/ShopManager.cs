/*
 * Applies in-app purchase results to the player's data and tracks the diamond subscription. Start
 * waits for InAppManager to initialize; OnIAPInited then reads the subscription state, reverts
 * subscription-only defaults when it is inactive and runs queued SubscribeForLoadData listeners.
 * BuyItem forwards to InAppManager with ParseBuy as the result handler. ParseBuy grants the item,
 * logs analytics for user-started purchases and reports success and cancellation to the caller.
 * RestorePurchases grants restored items and shows a popup.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.Purchasing;

public class ShopManager : Singleton<ShopManager>
{
    public bool IsSubscriptionDiamondActive { get; set; }

    /// <summary>
    /// Compares only the day of the year with the stored value; the setter ignores the assigned
    /// value and stores today's day.
    /// </summary>
    public bool IsSubscriptionRewardGivenForCurrentDay
    {
        get { return DateTime.Now.DayOfYear == PlayerData.SubscriptionDiamondDay; }
        set { PlayerData.SubscriptionDiamondDay = DateTime.Now.DayOfYear; }
    }

    /// <summary>
    /// Caller's handler for the current BuyItem; its arguments are success and whether the user
    /// cancelled.
    /// </summary>
    private Action<bool, bool> purchaseCallback;
    private List<Action> initListeners = new List<Action>();
    /// <summary>
    /// Marks a purchase started from BuyItem so analytics count it; restored results and results
    /// arriving without a click are not counted.
    /// </summary>
    private bool purchaseClicked;

    private void Start()
    {
        if (Singleton<InAppManager>.Instance.IsInitialized)
        {
            OnIAPInited(true);
        }
        else
        {
            Singleton<InAppManager>.Instance.OnInAppsInitialized += OnIAPInited;
        }
    }

    /// <summary>
    /// On failure nothing runs, and queued listeners stay queued for a later successful init.
    /// </summary>
    private void OnIAPInited(bool success)
    {
        if (!success)
        {
            return;
        }

        IsSubscriptionDiamondActive = Singleton<InAppManager>.Instance.IsSubscriptionActive(InAppManager.InAppItem.SubscriptionDiamond);
        
        if (!IsSubscriptionDiamondActive)
        {
            // Without the subscription, the subscription-only player and theme defaults are
            // replaced by free ones.
            if (PlayerData.DefaultPlayerId == "MadChicken")
            {
                PlayerData.DefaultPlayerId = "PurpleBall";
            }

            if (PlayerData.DefaultThemeId == "StarNightTexture")
            {
                PlayerData.DefaultThemeId = "YellowSimple";
            }
        }
        
        foreach (var initListener in initListeners)
        {
            initListener();
        }
        initListeners.Clear();
    }

    /// <summary>
    /// Runs the listener now if the store is ready, otherwise once after a successful init.
    /// </summary>
    public void SubscribeForLoadData(Action listener)
    {
        if (listener == null)
        {
            return;
        }

        if (Singleton<InAppManager>.Instance.IsInitialized)
        {
            listener();
        }
        else
        {
            initListeners.Add(listener);
        }
    }

    public void BuyItem(InAppManager.InAppItem itemToPass, Action<bool, bool> handler = null)
    {
        Singleton<AnalyticsManager>.Instance.RegisterPurchaseClicked( itemToPass.ToString());
        
        purchaseCallback = handler;
        purchaseClicked = true;
        // When the purchase cannot start, the handler gets (false, false) at once.
        if (!Singleton<InAppManager>.Instance.BuyItem(itemToPass, ParseBuy))
        {
            if (purchaseCallback != null)
            {
                purchaseCallback(false, false);
            }
 
            purchaseCallback = null;
            return;
        }
    }

    /// <summary>
    /// Also receives results not started here, through InAppManager's fallback; purchaseCallback is
    /// then usually null and only the grant runs.
    /// </summary>
    public void ParseBuy(bool success, InAppManager.PurchaseResultData result)
    {
        if (success)
        {
            switch (result.Item)
            {
                case InAppManager.InAppItem.RemoveAds:
                    PlayerData.AdsEnabled = false;
                    Singleton<AdsController>.Instance.StopBannerAd();
                    break;
                case InAppManager.InAppItem.PlayerTaxi:
                    PlayerData.SetPlayerPurchased("Taxi");
                    break;
                case InAppManager.InAppItem.PlayerPanda:
                    PlayerData.SetPlayerPurchased("Panda");
                    break;
                case InAppManager.InAppItem.PlayerUFO:
                    PlayerData.SetPlayerPurchased("UFO");
                    break;
                case InAppManager.InAppItem.PlayerMorfer:
                    PlayerData.SetPlayerPurchased("Morfer");
                    break;
                // The subscription only stops the banner here; IsSubscriptionDiamondActive is
                // updated in OnIAPInited.
                case InAppManager.InAppItem.SubscriptionDiamond:
                    Singleton<AdsController>.Instance.StopBannerAd();
                    break;
            }

            if (!result.Restored && purchaseClicked)
            {
                Singleton<AnalyticsManager>.Instance.RegisterPurchaseCompleted(result);
            }
        }

        if (purchaseCallback != null)
        {
            // Cancelled is true only when the store reported UserCancelled; on success it is
            // false.
            purchaseCallback(success, result.FailureReason == PurchaseFailureReason.UserCancelled);
        }
        purchaseCallback = null;

        purchaseClicked = false;
    }

    /// <summary>
    /// The popup reflects whether the restore started; in Apple builds the items arrive later
    /// through the callback. Subscription items have no case here.
    /// </summary>
    public void RestorePurchases()
    {
        var res = Singleton<InAppManager>.Instance.RestorePurchases(item =>
        {
            switch (item)
            {
                case InAppManager.InAppItem.RemoveAds:
                    PlayerData.AdsEnabled = false;
                    Singleton<AdsController>.Instance.StopBannerAd();
                    // Only ad removal refreshes the main screen's purchase buttons.
                    ViewManager.GetScreen<MainScreen>().UpdateIAPButtons();
                    break;
                case InAppManager.InAppItem.PlayerTaxi:
                    PlayerData.SetPlayerPurchased("Taxi");
                    break;
                case InAppManager.InAppItem.PlayerPanda:
                    PlayerData.SetPlayerPurchased("Panda");
                    break;
                case InAppManager.InAppItem.PlayerUFO:
                    PlayerData.SetPlayerPurchased("UFO");
                    break;
                case InAppManager.InAppItem.PlayerMorfer:
                    PlayerData.SetPlayerPurchased("Morfer");
                    break;
            }
        });

        if (res)
        {
            Singleton<ViewManager>.Instance.ShowMessagePopup(LanguageManager.Instance.GetTextValue("util_Success_Title"), LanguageManager.Instance.GetTextValue("util_PurchasesRestored"));
        }
        else
        {
            Singleton<ViewManager>.Instance.ShowMessagePopup(LanguageManager.Instance.GetTextValue("util_Error_Title"), LanguageManager.Instance.GetTextValue("util_Error_Text"));
        }
    }
}
