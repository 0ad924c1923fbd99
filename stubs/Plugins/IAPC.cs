// Stand-in for the IAPC Android billing plug-in (billing service, not rebuilt). It answers unpaid: Connect
// marks it connected and answers success; LoadInventory answers with no purchases and one SkuDetail, with a
// price, per connected id; Purchase answers not successful and not purchased. Its events are public
// delegate fields. It lives on a kept object, so a new world starts disconnected.
using System.Collections.Generic;
using IAPC.Android.Util;
using UnityEngine;

namespace IAPC.Android.Util
{
    public class Purchase
    {
        public enum PurchaseStates { PURCHASED, CANCELED, REFUNDED }

        public string ProductId;
        public PurchaseStates PurchaseState;
    }

    public class SkuDetail
    {
        public string ProductId;
        public string Price;
    }
}

namespace IAPC.Android.Core
{
    public class IAPCrossResult
    {
        public bool IsSuccess;
        public string Message;
    }

    public delegate void ConnectCompleteHandler(IAPCrossResult result);
    public delegate void InventoryLoadCompleteHandler(IAPCrossResult result, List<Purchase> purchases, List<SkuDetail> products);
    public delegate void PurchaseCompleteHandler(IAPCrossResult result, Purchase purchase);

    public class IAPCross : MonoBehaviour
    {
        private static IAPCross instance;
        private string[] ids = new string[0];

        public bool IsDebugEnable;
        public bool IsConnected;
        public ConnectCompleteHandler OnConnectCompleteEvent;
        public InventoryLoadCompleteHandler OnInventoryLoadCompleteEvent;
        public PurchaseCompleteHandler OnPurchaseCompleteEvent;
        public PurchaseCompleteHandler OnConsumeCompleteEvent;

        public static IAPCross Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("IAPCross");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<IAPCross>();
                }
                return instance;
            }
        }

        public void Connect(string[] productIds, string publicKey)
        {
            Debug.Log("Billing: Connect");
            ids = productIds;
            IsConnected = true;
            if (OnConnectCompleteEvent != null) OnConnectCompleteEvent(new IAPCrossResult { IsSuccess = true });
        }

        public void LoadInventory()
        {
            Debug.Log("Billing: LoadInventory");
            List<SkuDetail> products = new List<SkuDetail>();
            foreach (string id in ids) products.Add(new SkuDetail { ProductId = id, Price = "$0.99" });
            if (OnInventoryLoadCompleteEvent != null)
                OnInventoryLoadCompleteEvent(new IAPCrossResult { IsSuccess = true }, new List<IAPC.Android.Util.Purchase>(), products);
        }

        public void Purchase(string productId, string developerPayload)
        {
            Debug.Log("Billing: Purchase " + productId + " (unpaid)");
            if (OnPurchaseCompleteEvent != null)
                OnPurchaseCompleteEvent(new IAPCrossResult { IsSuccess = false, Message = "not paid" },
                    new IAPC.Android.Util.Purchase { ProductId = productId, PurchaseState = IAPC.Android.Util.Purchase.PurchaseStates.CANCELED });
        }
    }
}
