/*
 * Sells in-app packages through OpenIAB on the Google store and grants their rewards. Start runs a
 * coroutine that waits for network access and then calls InitIAP every 10 seconds until an
 * inventory query succeeds. The mOnIniting flag keeps a new init from starting until a billing
 * callback clears it. A billing-supported callback sets IsInited, which PurchaseItem checks, and
 * queries the store for every package. Purchases found in the inventory or reported as succeeded
 * are matched to Packages by SKU, then rewarded through ClaimRewards and consumed. The save data
 * holds only a version number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AFramework;
using Stickman.UI;
using System.Linq;
using System;
using com.spacepuppy.Collections;

namespace Stickman.Manager
{
    public class IAPManager : SingletonMono<IAPManager>, ISaveData
    {
        [Serializable]
        public class IAPPackageInfo
        {
            public string PackageID;

            [HideInInspector]
            public string PackageName;
            public IAPReward[] Rewards;

            [HideInInspector]
            public string LocalPrice;
            [HideInInspector]
            public string LocalCurrency;

            /// <summary>
            /// The 50% first-purchase bonus applies only to packages whose PackageID contains
            /// "diamonds", and only while GameDataManager's NerverPuschase is still true. The flag
            /// is cleared before the reward loop runs, so every diamond reward in this package gets
            /// the bonus, but no later purchase does. The bonus uses integer math: a Quality of 100
            /// grants 100 + 5000/100 = 150, and a Quality of 3 grants 3 + 150/100 = 4.
            /// </summary>
            public void ClaimRewards()
            {
                bool isFirstTime = false;
                if (PackageID.Contains("diamonds") && SingletonMono<GameDataManager>.instance.NerverPuschase)
                {
                    isFirstTime = true;
                    SingletonMono<GameDataManager>.instance.NerverPuschase = false;
                }

                foreach (var item in Rewards)
                {
                    switch (item.Type)
                    {
                        case IAPRewardType.IAPRewardType_Diamond:
                            SingletonMono<GameDataManager>.instance.AddDiamond(item.Quality + (isFirstTime ? item.Quality * 50 / 100 : 0));
                            break;
                        default:
                            // Any non-diamond reward type grants one unit of the package ID
                            // itself, once for each such entry in Rewards.
                            SingletonMono<GameDataManager>.instance.EarnReward(PackageID, (BigInteger)1);
                            break;
                    }
                }
            }
        }

        public enum IAPRewardType
        {
            IAPRewardType_Diamond,
            IAPRewardType_None
        }

        [Serializable]
        public class IAPReward
        {
            public IAPRewardType Type;
            /// <summary>
            /// The amount of the reward. For diamond rewards it is the number of diamonds before
            /// the first-purchase bonus.
            /// </summary>
            public int Quality;
        }

        public IAPPackageInfo[] Packages;

        private bool IsInited;

        /// <summary>
        /// Stored in each new IAPSaveData through its field initializer.
        /// </summary>
        private static int CurrentSaveVersion = 1;
        private OnePF.Inventory mInventory;
        private bool mOnIniting;

        public IAPPackageInfo FindPackage(string packageID)
        {
            return Array.Find(Packages, x => x.PackageID == packageID);
        }

        class IAPSaveData
        {
            public int SaveVersion = CurrentSaveVersion;
        }
        IAPSaveData mSaveData;

        public bool IsItemLoaded { get; private set; }

        public event CustomDelegate.void_None EventOnPurchaseSuccess;
        // Use this for initialization
        void Start()
        {
            IsItemLoaded = false;
            StartCoroutine(CRInitIAP());
        }

        IEnumerator CRInitIAP()
        {
            // Waits only once for the network. Later retries run even if the connection drops.
            yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);
            // IsItemLoaded becomes true only in OnQueryInventorySucceededEvent. When billing is
            // unsupported or the inventory query fails, init runs again after the 10-second wait.
            while (!IsItemLoaded)
            {
                // mOnIniting is cleared only by the billing supported or not-supported callbacks.
                // Until one of them arrives, no new init starts.
                yield return new WaitUntil(() => !mOnIniting);
                InitIAP();
                yield return new WaitForSeconds(10f);
            }
        }

        void InitIAP()
        {
            mOnIniting = true;
			foreach (var item in Packages) {
                // Maps each package ID to the same SKU name on the Google store, so store SKUs and
                // PackageID values match one-to-one.
                OnePF.OpenIAB.mapSku(item.PackageID, OnePF.OpenIAB_Android.STORE_GOOGLE, item.PackageID);

			}
            
            var options = new OnePF.Options
            {
                checkInventoryTimeoutMs = 20000,
                discoveryTimeoutMs = 10000,
                checkInventory = false,
                availableStoreNames = new string[] { OnePF.OpenIAB_Android.STORE_GOOGLE },
                prefferedStoreNames = new string[] { OnePF.OpenIAB_Android.STORE_GOOGLE },
                verifyMode = OnePF.OptionsVerifyMode.VERIFY_SKIP,
                storeSearchStrategy = OnePF.SearchStrategy.INSTALLER_THEN_BEST_FIT,
                storeKeys = new Dictionary<string, string>
                {
                    { OnePF.OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_PUBLIC_KEY" }
                }
            };                              
            OnePF.OpenIAB.init(options);
        }

        #region Event Handling
        void OnEnable()
        {
            // The handlers are added here and removed in OnDisable in the same pairs. This stops
            // callbacks while the object is disabled and avoids adding them twice when it is
            // enabled again.
            OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
        }
        void OnDisable()
        {
            OpenIABEventManager.billingSupportedEvent -= OnBillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumeSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumeFailedEvent;
        }

        void OnBillingSupportedEvent()
        {
            IsInited = true;
            mOnIniting = false;

            Debug.Log(string.Format("IAPManager::OnBillingSupportedEvent"));


            List<string> lstPackageID = new List<string>();
            foreach (var item in Packages)
            {
                lstPackageID.Add(item.PackageID);
            }
            // Triggers OnQueryInventorySucceededEvent or OnQueryInventoryFailedEvent. That result
            // decides whether the init loop stops.
            OnePF.OpenIAB.queryInventory(lstPackageID.ToArray());
        }

        void OnBillingNotSupportedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnBillingNotSupportedEvent {0}", _message));
            mOnIniting = false;
        }

        void OnQueryInventorySucceededEvent(OnePF.Inventory _inventory)
        {
            mInventory = _inventory;
            foreach (var sku in mInventory.GetAllAvailableSkus())
            {
                var info = Array.Find(Packages, x => x.PackageID == sku.Sku);
                // Fills the fields hidden in the Inspector with the store's title, local price and
                // currency code for display.
                info.PackageName = sku.Title;
                info.LocalPrice = sku.PriceValue;
                info.LocalCurrency = sku.CurrencyCode;
            }

            // Purchases still owned when the inventory loads, for example ones not yet consumed in
            // an earlier session, are rewarded and consumed here. Consuming lets the same
            // consumable SKU be bought again. Purchases whose SKU matches no package are left as
            // they are.
            foreach (var p in mInventory.GetAllPurchases())
            {
                var p1 = Array.Find(Packages, x => x.PackageID == p.Sku);
                if (p1 != null)
                {
                    p1.ClaimRewards();
                    OnePF.OpenIAB.consumeProduct(p);
                    
                }
            }

            IsItemLoaded = true;
        }

        void OnQueryInventoryFailedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnQueryInventoryFailedEvent {0}", _message));
        }

        void OnPurchaseSucceededEvent(OnePF.Purchase _purchase)
        {
            // A purchase whose SKU matches no package is not rewarded, consumed, tracked or
            // announced.
            var p1 = Array.Find(Packages, x => x.PackageID == _purchase.Sku);
            if (p1 != null)
            {
                p1.ClaimRewards();
                OnePF.OpenIAB.consumeProduct(_purchase);
                var param = new Dictionary<string, object>();
                param["Time"] = Time.realtimeSinceStartup.ToString();
                param["Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
                // Tracks SHOP_PACK_DONE only after the rewards are granted, unlike the BUY_PACK
                // event in PurchaseItem.
                SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.SHOP_PACK_DONE.ToString(), param);

                ((PopupYesNo)SingletonMono<PopUpManager>.instance.PushPopup("PopupOk")).Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_PURCHASE_SUCCESS"));
                // Subscribers are told only about successful purchases of known packages.
                if (EventOnPurchaseSuccess != null)
                    EventOnPurchaseSuccess();
            }
        }

        void OnPurchaseFailedEvent(int _error, string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnPurchaseFailedEvent {0}", _message));
            ((PopupYesNo)SingletonMono<PopUpManager>.instance.PushPopup("PopupOk")).Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_PURCHASE_FAIL"));
        }

        void OnConsumeSucceededEvent(OnePF.Purchase _purchase)
        {
        }

        void OnConsumeFailedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnConsumeFailedEvent {0}", _message));
        }
        #endregion

        public void PurchaseItem(string _packageName)
        {
            // Requests made before billing is confirmed as supported are dropped silently, with no
            // popup or tracking.
            if(!IsInited)
            {
                return;
            }
            // The argument is used directly as the store SKU, so it must be a PackageID. The empty
            // string is passed as the developer payload.
            OnePF.OpenIAB.purchaseProduct(_packageName, string.Empty);

            var param = new Dictionary<string, object>();
            param["Time"] = Time.realtimeSinceStartup.ToString();
            param["Level"] = Singleton<StagesManager>.instance.GetCurrentLevel().ToString();
            param["Type"] = _packageName;
            param["Day"] = TrackingManager.GetTotalPlayDay();
            param["UDID"] = Utility.GetUDID();
            // BUY_PACK is tracked when the purchase is requested, before its result is known.
            SingletonMono<TrackingManager>.instance.TrackEvent(TrackType.BUY_PACK.ToString(), param);
        }
        #region Save/ Load
        public object GetData()
        {
            return mSaveData;
        }

        public void SetData(string data)
        {
            // Null or empty data starts a fresh save at CurrentSaveVersion.
            if (string.IsNullOrEmpty(data))
                mSaveData = new IAPSaveData();
            else
                mSaveData = JsonUtility.FromJson<IAPSaveData>(data);
        }
        #endregion
        public void RegisterSaveData()
        {
            // Registered as mandatory under the key "iap_save", unlike the game settings, which
            // are optional.
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("iap_save", this);
        }
    }

}
