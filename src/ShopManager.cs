/*
 * Runs the in-app shop screen through IAPCross. Start wires the menu and buy buttons, subscribes
 * to the store callbacks and connects with the six product ids. Update then retries connecting or
 * loading the inventory every LOADING_TIMEOUT seconds until an inventory with products arrives.
 * OnInventoryLoadComplete fills the price labels and restores owned remove-ads and chests items.
 * OnPurchaseComplete grants hints or sets the Vars flags. Items that are already owned show their
 * selected texture and have their colliders disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using IAPC.Android.Core;
using IAPC.Android.Util;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// This is the number of seconds Update waits between retries while products have not loaded.
    /// </summary>
    private const float LOADING_TIMEOUT = 10f;

    /// <summary>
    /// These product ids are passed to Connect and Purchase and matched in both callbacks. Renaming
    /// one means changing it in all three places.
    /// </summary>
    public const string HINTS5 = "5_hints";
    public const string HINTS15 = "15_hints";
    public const string HINTS30 = "30_hints";
    public const string HINTS99 = "99_hints";
    public const string NO_ADS = "disable_ads";
    public const string ALL_CHESTS = "unlock_all_chests";
    
    public const string ANDROID_PUBLIC_KEY = "YOUR_ANDROID_PUBLIC_KEY";

    public TouchManager MenuButton;
    public TouchManager RestorePurchaseButton;
    public ShopItem buy5HintsButton;
    public ShopItem buy15HintsButton;
    public ShopItem buy30HintsButton;
    public ShopItem buy99HintsButton;
    public ShopItem removeAdsButton;
    public ShopItem unlockChestsButton;

    /// <summary>
    /// Only OnInventoryLoadComplete sets this, and only when the store returns at least one
    /// product. Until then Update keeps retrying.
    /// </summary>
    private bool productsLoaded;
    /// <summary>
    /// This counts down to the next retry. It starts at 0, so the first Update acts at once and may
    /// call Connect again if Start's connection is still pending.
    /// </summary>
    private float loadingTime;

    /// <summary>
    /// The hint buttons are always wired. Remove-ads and unlock-chests get a click handler only
    /// when the Vars flag shows they are not owned; otherwise they are shown as bought straight
    /// away.
    /// </summary>
    private void Start()
    {
        MenuButton.transform.localScale = Vector3.one * InterfaceManager.BUTTONS_SCALE;
        MenuButton.transform.localPosition = new Vector3(0.43f, -(Vars.ScreenHeight - 0.1f) / 2, -0.1f);

        MenuButton.Click += delegate
        {
            InterfaceManager.Instance.CloseShop();
            SoundEffectsController.Instance.PlayEffect(SoundEffectsTypes.CLICK);
        };
        
        // The restore button is hidden and gets no handler in this class.
        RestorePurchaseButton.gameObject.SetActive(false);

        buy5HintsButton.Click += Buy5HintsClick;
        buy15HintsButton.Click += Buy15HintsClick;
        buy30HintsButton.Click += Buy30HintsClick;
        buy99HintsButton.Click += Buy99HintsClick;

        if (Vars.Ads)
        {
            removeAdsButton.Click += RemoveAdsClick;
        }
        else
        {
            RemoveAds();
        }

        if (!Vars.AllChests)
        {
            unlockChestsButton.Click += UnlockChestsClick;
        }
        else
        {
            UnlockChests();
        }
        
        IAPCross.Instance.IsDebugEnable = false;

        IAPCross.Instance.OnConnectCompleteEvent += OnConnectComplete;
        IAPCross.Instance.OnInventoryLoadCompleteEvent += OnInventoryLoadComplete;
        IAPCross.Instance.OnPurchaseCompleteEvent += OnPurchaseComplete;
        IAPCross.Instance.OnConsumeCompleteEvent += OnConsumeComplete;
        
        if (!IAPCross.Instance.IsConnected)
        {
            IAPCross.Instance.Connect(new string[] {HINTS5, HINTS15, HINTS30, HINTS99, NO_ADS, ALL_CHESTS}, ANDROID_PUBLIC_KEY);
        }
    }
    
    /// <summary>
    /// Example: on the first frame loadingTime is 0, so a connect or inventory request goes out and
    /// the timer resets to 10. About ten seconds of deltaTime later, the next attempt follows. This
    /// stops once productsLoaded is true.
    /// </summary>
    private void Update()
    {
        if (!productsLoaded)
        {
            if (loadingTime <= 0)
            {
                if (!IAPCross.Instance.IsConnected)
                {
                    IAPCross.Instance.Connect(new string[] { HINTS5, HINTS15, HINTS30, HINTS99, NO_ADS, ALL_CHESTS }, ANDROID_PUBLIC_KEY);
                }
                else
                {
                    // Once connected, each retry asks again for the inventory.
                    IAPCross.Instance.LoadInventory();
                }
                
                loadingTime = LOADING_TIMEOUT;
            }
            else
            {
                loadingTime -= Time.deltaTime;
            }
        }
    }
    
    /// <summary>
    /// Each buy handler only starts a purchase for its id. The reward is granted later, in
    /// OnPurchaseComplete.
    /// </summary>
    private void Buy5HintsClick()
    {
        IAPCross.Instance.Purchase(HINTS5, "DEVELOPER_PAYLOAD");
    }

    private void Buy15HintsClick()
    {
        IAPCross.Instance.Purchase(HINTS15, "DEVELOPER_PAYLOAD");
    }

    private void Buy30HintsClick()
    {
        IAPCross.Instance.Purchase(HINTS30, "DEVELOPER_PAYLOAD");
    }

    private void Buy99HintsClick()
    {
        IAPCross.Instance.Purchase(HINTS99, "DEVELOPER_PAYLOAD");
    }

    private void RemoveAdsClick()
    {
        IAPCross.Instance.Purchase(NO_ADS, "DEVELOPER_PAYLOAD");
    }

    private void UnlockChestsClick()
    {
        IAPCross.Instance.Purchase(ALL_CHESTS, "DEVELOPER_PAYLOAD");
    }

    /// <summary>
    /// Shows the selected texture and turns off the collider so the button can't be clicked again.
    /// It leaves Vars.Ads to the caller.
    /// </summary>
    private void RemoveAds()
    {
        removeAdsButton.GetComponent<Renderer>().material.mainTexture = removeAdsButton.selectedTexture;
        removeAdsButton.GetComponent<Collider>().enabled = false;
    }

    private void UnlockChests()
    {
        unlockChestsButton.GetComponent<Renderer>().material.mainTexture = unlockChestsButton.selectedTexture;
        unlockChestsButton.GetComponent<Collider>().enabled = false;
    }
    
    #region IAPCross callbacks

    /// <summary>
    /// The connect result is not used here. Update notices IsConnected and moves on to
    /// LoadInventory.
    /// </summary>
    private void OnConnectComplete(IAPCrossResult result)
    {
    }

    private void OnInventoryLoadComplete(IAPCrossResult result, List<Purchase> purchases, List<SkuDetail> products)
    {
        // This returns before productsLoaded is set, so an empty product list makes Update try
        // again later.
        if (products.Count == 0)
        {
            return;
        }

        foreach (SkuDetail product in products)
        {
            // Price is the store's ready-made price string and goes straight into the label. Ids
            // not listed here are skipped.
            switch (product.ProductId)
            {
                case HINTS5:
                    buy5HintsButton.priceLabel.text = product.Price;
                    break;
                case HINTS15:
                    buy15HintsButton.priceLabel.text = product.Price;
                    break;
                case HINTS30:
                    buy30HintsButton.priceLabel.text = product.Price;
                    break;
                case HINTS99:
                    buy99HintsButton.priceLabel.text = product.Price;
                    break;
                case NO_ADS:
                    removeAdsButton.priceLabel.text = product.Price;
                    break;
                case ALL_CHESTS:
                    unlockChestsButton.priceLabel.text = product.Price;
                    break;
            }
        }
        
        foreach (Purchase purchase in purchases)
        {
            // Ownership is restored from the store's records. A PURCHASED remove-ads or chests
            // item changes its flag and button only when the flag still shows it as not owned.
            switch (purchase.ProductId)
            {
                case NO_ADS:
                    if (purchase.PurchaseState == Purchase.PurchaseStates.PURCHASED && Vars.Ads)
                    {
                        Vars.Ads = false;
                        RemoveAds();
                    }
                    break;
                case ALL_CHESTS:
                    if (purchase.PurchaseState == Purchase.PurchaseStates.PURCHASED && !Vars.AllChests)
                    {
                        Vars.AllChests = true;
                        UnlockChests();
                    }
                    break;
            }
        }

        productsLoaded = true;
    }

    /// <summary>
    /// The reward is applied only when the result is a success and the state is PURCHASED. For
    /// example, buying 15_hints with 3 hints gives Vars.Hints 18. Other product ids are ignored.
    /// </summary>
    private void OnPurchaseComplete(IAPCrossResult result, Purchase purchase)
    {
        if (result.IsSuccess && purchase.PurchaseState == Purchase.PurchaseStates.PURCHASED)
        {
            switch (purchase.ProductId)
            {
                case HINTS5:
                    Vars.Hints += 5;
                    break;
                case HINTS15:
                    Vars.Hints += 15;
                    break;
                case HINTS30:
                    Vars.Hints += 30;
                    break;
                case HINTS99:
                    Vars.Hints += 99;
                    break;
                case NO_ADS:
                    Vars.Ads = false;
                    RemoveAds();
                    break;
                case ALL_CHESTS:
                    Vars.AllChests = true;
                    UnlockChests();
                    break;
            }
        }
    }

    /// <summary>
    /// This class never calls a consume, so the handler does nothing.
    /// </summary>
    private void OnConsumeComplete(IAPCrossResult result, Purchase purchase)
    {
    }

    #endregion
}
