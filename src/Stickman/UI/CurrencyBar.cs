/*
 * Drives the gold and diamond counters. When the data manager reports a change, it refreshes their
 * text and pulses the matching icon if the amount has grown. It also flies reward icons from a
 * screen point to the counter. Each flying icon refreshes its counter when it lands, so the number
 * can also update on arrival, not only on the data event. The shop button opens the shop popup on
 * its diamond tab.
 */
using AFramework;
using DG.Tweening;
using Stickman.Game;
using Stickman.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class CurrencyBar : ManualSingletonMono<CurrencyBar>
    {
        public GameObject GoldIcon;
        public GameObject DiamondIcon;

        public Text GoldNumText;
        public Text DiamondNumText;

        public Button ShopButton;

        /// <summary>
        /// These hold the last values shown. An update pulses the icon only when the new amount is
        /// higher, then overwrites the stored value either way.
        /// </summary>
        BigInteger mLastGold = 0;
        bool mIsGoldInScale = false;

        int mLastDiamond = 0;
        bool mIsDiamondInScale = false;

        GameObject DiamondPrefab;
        GameObject GoldPrefab;

        protected override void Awake()
        {
            base.Awake();

            SingletonMono<GameDataManager>.instance.EventOnDelayGoldUpdated += OnGoldUpdated;
            SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated += OnDiamondUpdated;

            ShopButton.onClick.RemoveAllListeners();
            ShopButton.onClick.AddListener(() =>
            {
                GotoShop(true);
            });

            // Prefab templates for the flying icons, loaded once here and instantiated per effect.
            GoldPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/UI/PopupPrefabs/Child/CoinReward.prefab");
            DiamondPrefab = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/UI/PopupPrefabs/Child/DiamondReward.prefab");
        }

        void OnDestroy()
        {
            // The data manager outlives the bar.
            SingletonMono<GameDataManager>.instance.EventOnDelayGoldUpdated -= OnGoldUpdated;
            SingletonMono<GameDataManager>.instance.EventOnDiamondUpdated -= OnDiamondUpdated;
        }

        void OnGoldUpdated()
        {
            BigInteger cGold = SingletonMono<GameDataManager>.instance.GetCurrentGold();
            GoldNumText.text = cGold.ToShortDisplayString();

            // The in-scale flag blocks a second pulse from starting mid-pulse. Without it, the
            // enlarged scale would be read as the origin and the icon would grow each time. The
            // scale goes to 1.2x over 0.2 s and back over 0.2 s, then the flag clears.
            if (mLastGold < cGold && !mIsGoldInScale)
            {
                mIsGoldInScale = true;
                Vector3 originScale = GoldIcon.gameObject.transform.localScale;
                GoldIcon.gameObject.transform.DOScale(originScale * 1.2f, 0.2f).OnComplete(() =>
                    GoldIcon.gameObject.transform.DOScale(originScale, 0.2f).OnComplete(() => mIsGoldInScale = false)
                );
            }

            mLastGold = cGold;
        }

        void OnDiamondUpdated()
        {
            int cDiamond = SingletonMono<GameDataManager>.instance.GetCurrentDiamond();
            DiamondNumText.text = cDiamond.ToString();

            // Same pulse rule as gold: the icon grows only when the count rises and no pulse is
            // running, so 10 to 12 pulses but 12 to 8 does not.
            if (mLastDiamond < cDiamond && !mIsDiamondInScale)
            {
                mIsDiamondInScale = true;
                Vector3 originScale = DiamondIcon.gameObject.transform.localScale;
                DiamondIcon.gameObject.transform.DOScale(originScale * 1.2f, 0.2f).OnComplete(() =>
                    DiamondIcon.gameObject.transform.DOScale(originScale, 0.2f).OnComplete(() => mIsDiamondInScale = false)
                );
            }

            mLastDiamond = cDiamond;
        }

        public void AddDiamondGoldCollectEffect(int numObj, Vector3 startPos, float duration, bool isDiamond)
        {
            // The loop runs numObj + 1 times, so numObj 4 starts 5 flying icons.
            for(int i = 0; i <= numObj; i++)
            {
                StartCoroutine(CRAddDiamondGoldCollectEffect(startPos, duration, isDiamond));
            }
        }

        IEnumerator CRAddDiamondGoldCollectEffect(Vector3 startPos, float duration, bool isDiamond)
        {
            // A random start delay of 0 to 0.4 s spreads the icons out.
            yield return new WaitForSeconds(Random.Range(0f, 0.4f));

            Vector3 endPos = GoldIcon.transform.position;
            // A control point up to 100 units off on x and y bends each CatmullRom path
            // differently on its way from startPos to the counter icon.
            Vector3 mediatePos = startPos + new Vector3(Random.Range(-100f, 100f), Random.Range(-100f, 100f), 0);
            if (isDiamond)
            {
                endPos = DiamondIcon.transform.position;
            }

            Vector3[] path = { startPos, mediatePos, endPos };

            var go = Instantiate<GameObject>(isDiamond ? DiamondPrefab : GoldPrefab);
            // The icon is parented with its world position kept, then placed at startPos and
            // scaled to 1.1 times the bar's local scale.
            go.transform.SetParent(this.gameObject.transform, true);
            go.transform.position = startPos;
            go.transform.localScale = this.gameObject.transform.localScale * 1.1f;

            // Flight time is duration times a random 1 to 1.2, so with duration 1 an icon takes 1
            // to 1.2 s. On landing the matching counter refreshes and the icon is destroyed.
            go.transform.DOPath(path, duration * Random.Range(1f, 1.2f), PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(()=> {
                if (isDiamond)
                {
                    OnDiamondUpdated();
                }
                else
                {
                    OnGoldUpdated();
                }

                Destroy(go);
            });
        }

        public void GotoShop(bool result)
        {
            if (result)
            {
                // The popup is cast with 'as', so the OnTabSelected call needs PushPopup to return
                // a PopupAllShop.
                var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupAllShop", null) as PopupAllShop;
                popup.OnTabSelected(PopupAllShop.eShopType.Diamond);
            }
        }
    }
}
