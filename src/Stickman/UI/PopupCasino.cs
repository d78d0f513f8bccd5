/*
 * Runs a three-reel casino popup. A spin is paid with diamonds, taken from a daily free spin, or
 * earned by watching a rewarded video. Each spin picks one weighted slot per reel and tweens that
 * reel's two stacked strip copies down by whole turns plus an offset, so the chosen slot comes to
 * rest in view. The rewards are then granted, optionally doubled after a second video. Start wires
 * the buttons and places the reels, OnEnable refreshes the cells and buttons, and mIsSpinning
 * blocks every button until the first tween completion runs DoneSpin. A hero and an equipment
 * piece for the rare rewards are rolled once per UTC day of year and rolled again after being won.
 */
using System;
using System.Collections;
using DG.Tweening;
using Stickman.Ads;
using AFramework;
using Stickman.Config;
using Stickman.Item;
using Stickman.Manager;
using Stickman.UI;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

namespace Stickman.UI
{
    public class PopupCasino : PopupBase
    {
        // Definitions
        public enum eCasinoReward
        {
            GOLD,
            DIAMOND,
            EQUIP,
            PIECE,
            /// <summary>
            /// Sentinel after the real reward types; GetRewardData returns null for it.
            /// </summary>
            NUM,
        }

        // Members
        private eCasinoReward[] mRewardList = new eCasinoReward[]
        {
            eCasinoReward.GOLD,
            eCasinoReward.PIECE,
            eCasinoReward.GOLD,
            eCasinoReward.DIAMOND,
            eCasinoReward.GOLD,
            eCasinoReward.DIAMOND,
        };
        /// <summary>
        /// Cumulative weights out of 10000 for the matching slot of mRewardList, so slot 0 wins
        /// 57%, slot 1 wins 1%, slot 2 wins 27%, slot 3 wins 3%, slot 4 wins 5% and slot 5 wins 7%;
        /// the last entry must stay 10000 so that every roll ends in a slot.
        /// </summary>
        private readonly int[] mRate = new int[]
        {
            5700,
            5800,
            8500,
            8800,
            9300,
            10000,
        };
        /// <summary>
        /// Amount per slot, doubled when the ad bonus is accepted: for GOLD it is the multiplier
        /// passed to gold_multiplier, for DIAMOND it is the gem count, and PIECE ignores it and
        /// grants one relic.
        /// </summary>
        private readonly int[] mRewardMultiplier = new int[]
        {
            35,
            1,
            70,
            17,
            200,
            7,
        };
        /// <summary>
        /// Two strip copies per reel, with reel i using entries 2i and 2i+1, stacked one strip
        /// length apart so that one copy can wrap while the other fills the view.
        /// </summary>
        public RectTransform[] ScrollObject;
        /// <summary>
        /// Cells are filled from mRewardList by index modulo its length, so each run of six cells
        /// repeats the strip.
        /// </summary>
        public PopupCasino_Item[] RewardObject;
        public Button CloseButton;
        public Button AdsButton;
        public Button FreeButton;
        public Button BuyButton;
        public Text PriceText;
        public LocalizedText FreeCountDown;
        /// <summary>
        /// Spin length is a whole number of full strip lengths drawn from [Scroll_Min, Scroll_Max),
        /// so 7 to 9 turns.
        /// </summary>
        public const int Scroll_Min = 7;
        public const int Scroll_Max = 10;
        /// <summary>
        /// Replaced in Start by the measured height of the first cell; every reel rest position is
        /// mOffsetY plus a multiple of this height.
        /// </summary>
        private float mObjectHeight = 170;
        /// <summary>
        /// Half a cell, so the slot at index n rests at mOffsetY + n * mObjectHeight, modulo the
        /// strip length.
        /// </summary>
        private float mOffsetY;
        /// <summary>
        /// One full strip of six cells, for example 1020 for 170-high cells.
        /// </summary>
        private float mTotalLengthY;
        /// <summary>
        /// True for the whole spin; it gates every button and lets only the first tween completion
        /// through DoneSpin.
        /// </summary>
        private bool mIsSpinning;
        /// <summary>
        /// UTC day of year of the last rare-reward roll; -1 forces a new roll.
        /// </summary>
        private int mCurrentDay = -1;
        private int mRandomHero;
        private EquipmentData mRandomEquip;
        /// <summary>
        /// Slot each reel rests on, updated only when the reward is claimed.
        /// </summary>
        private int[] mLastRewardIndex = new int[3];
        /// <summary>
        /// Slots chosen for the running spin.
        /// </summary>
        private int[] mNextRewardIndex = new int[3];
        /// <summary>
        /// Running countdown coroutine, or null, so that UpdateButtons starts at most one.
        /// </summary>
        private IEnumerator mFreeCountdownTask;

        // Methods
        void OnEnable()
        {
            // Paired with the unregister in OnDisable.
            AdsManager.instance.RegisterAdsVideoAvaiable(OnAdAvailable);

            UpdateFullUI();
        }

        void Start()
        {
            // Listeners are cleared before each add so every button holds exactly one handler.
            CloseButton.onClick.RemoveAllListeners();
            CloseButton.onClick.AddListener(() => {
                if (mIsSpinning) return;

                OnButtonClose();
            });

            BuyButton.onClick.RemoveAllListeners();
            BuyButton.onClick.AddListener(() => {
                if (mIsSpinning) return;

                // Only a true result from UseDiamond starts the spin and the tracking.
                if (GameDataManager.instance.UseDiamond(GameDefaultConfig.CasinoPrice))
                {
                    RequestSpin();

                    TrackingManager.instance.TrackEvent("Diamond_Spin");
                    TrackingManager.instance.TrackEvent(TrackType.USE_DIAMOND.ToString(), "Type", "Casino");
                }

                UpdateButtons();
            });

            FreeButton.onClick.RemoveAllListeners();
            FreeButton.onClick.AddListener(() => {
                if (mIsSpinning) return;

                if (GameDataManager.instance.HasFreeCasino())
                {
                    // The free spin is consumed before spinning; UpdateButtons below then greys
                    // the button and may start the countdown.
                    GameDataManager.instance.UseFreeCasino();

                    RequestSpin();

                    TrackingManager.instance.TrackEvent("Free_Spin");
                }

                UpdateButtons();
            });

            AdsButton.onClick.RemoveAllListeners();
            AdsButton.onClick.AddListener(() => {
                if (mIsSpinning) return;

                if (AdsManager.instance.IsVideoAvaiable())
                {
                    // The spin starts in OnAdsVideoEnd, and only if the video ends without error.
                    AdsManager.instance.ShowVideo(OnAdsVideoEnd);
                }

                UpdateButtons();
            });

            // The strip geometry comes from the first cell, so all cells must share its height.
            mObjectHeight = RewardObject[0].GetComponent<RectTransform>().sizeDelta.y;
            mTotalLengthY = mObjectHeight * mRewardList.Length;
            mOffsetY = mObjectHeight / 2;

            // Init scroll objects position
            for (int i = 0; i < mLastRewardIndex.Length; ++i)
            {
                // Each reel starts on a random slot, which is kept as the origin for the first
                // spin's distance.
                mLastRewardIndex[i] = UnityEngine.Random.Range(0, mRewardList.Length);

                for (int j = 0; j < 2; ++j)
                {
                    int k = i * 2 + j;
                    Vector3 pos = ScrollObject[k].localPosition;
                    // Copy 0 sits one strip below copy 1. With 170-high cells and slot 2, copy 0
                    // starts at 85 + 340 - 1020 = -595 and copy 1 at 425; normalizing then lifts
                    // copy 0 to 1445, keeping the copies 1020 apart.
                    pos.y = mOffsetY + mTotalLengthY * j + mObjectHeight * mLastRewardIndex[i] - mTotalLengthY;
                    ScrollObject[k].localPosition = pos;
                    NormalizeScrollObject(ScrollObject[k]);
                }
            }

            PriceText.text = GameDefaultConfig.CasinoPrice.ToString();
        }

        private void OnDisable()
        {
            // Stopping the countdown and clearing the handle lets UpdateButtons start a fresh
            // countdown when the popup is enabled again.
            if (mFreeCountdownTask != null)
            {
                StopCoroutine(mFreeCountdownTask);
                mFreeCountdownTask = null;
            }

            AdsManager.instance.UnregisterAdsVideoAvaiable(OnAdAvailable);
        }

        private void NormalizeScrollObject(RectTransform obj)
        {
            Vector3 pos = obj.localPosition;
            float y = mOffsetY - mObjectHeight * 2;

            // Anything at or below two cells under the first rest position is lifted by two strip
            // lengths, the span of both copies.
            if (pos.y <= y)
            {
                // C# % keeps the sign of the dividend, so the result lands in (y, y + 2 * strip];
                // with 170-high cells y is -255, and -595 becomes -340 - 255 + 2040 = 1445.
                pos.y = (pos.y - y) % (mTotalLengthY * 2) + y + mTotalLengthY * 2;
            }

            obj.localPosition = pos;
        }

        private void RequestSpin()
        {
            mIsSpinning = true;

            for (int i = 0; i < mNextRewardIndex.Length; ++i)
            {
                // Each reel rolls its own weighted slot.
                mNextRewardIndex[i] = GenerateSpinReward();

                // Whole turns leave a reel on the same slot, and each cell of forward distance
                // from the last slot to the new one is taken off. For last slot 2, next slot 5 and
                // 8 turns with 170-high cells, this gives 8 * 1020 - 3 * 170 = 7650.
                float scrollDistance = UnityEngine.Random.Range(Scroll_Min, Scroll_Max) * mTotalLengthY - ((mNextRewardIndex[i] - mLastRewardIndex[i] + mRewardList.Length) % mRewardList.Length) * mObjectHeight;

                int index = i * 2;

                // Start and end values are captured per reel, so each tween interpolates from a
                // fixed origin while the setter wraps the visible position on every update.
                float[] originPos = new float[2]
                {
                    ScrollObject[index].localPosition.y,
                    ScrollObject[index + 1].localPosition.y
                };

                float[] destPos = new float[2]
                {
                    ScrollObject[index].localPosition.y - scrollDistance,
                    ScrollObject[index + 1].localPosition.y - scrollDistance
                };

                // Both copies move the same distance over five seconds, which keeps their
                // one-strip spacing.
                DOTween.To(() => originPos[0], (x) =>
                {
                    Vector3 pos = ScrollObject[index].localPosition;
                    pos.y = x;
                    ScrollObject[index].localPosition = pos;
                    NormalizeScrollObject(ScrollObject[index]);
                }, destPos[0], 5);

                // DoneSpin is attached to every reel's second tween, so it fires three times; its
                // mIsSpinning check lets only the first call through.
                DOTween.To(() => originPos[1], (x) =>
                {
                    Vector3 pos = ScrollObject[index + 1].localPosition;
                    pos.y = x;
                    ScrollObject[index + 1].localPosition = pos;
                    NormalizeScrollObject(ScrollObject[index + 1]);
                }, destPos[1], 5).OnComplete(DoneSpin);
            }
        }

        private void DoneSpin()
        {
            // Later completions from the other reels stop here.
            if (!mIsSpinning) return;

            mIsSpinning = false;

            // When a video is ready, the first reel whose reward is not EQUIP opens the
            // double-reward prompt and ends the method, so the prompt's answer alone decides the
            // claim.
            if (AdsManager.instance.IsVideoAvaiable())
            {
                for (int i = 0; i < mNextRewardIndex.Length; ++i)
                {
                    if (mRewardList[mNextRewardIndex[i]] != eCasinoReward.EQUIP)
                    {
                        (PopUpManager.instance.PushPopup("PopupYesNo") as PopupYesNo).
                            Init(LocalizationManager.instance.GetLocalizedValue("TXT_ADS_DOUBLE_REWARD"), (bool result) => {
                                if (result)
                                {
                                    AdsManager.instance.ShowVideo((AdsManager.AdsVideoEndError adsResult) =>
                                    {
                                        // The reward is doubled only when the video ends with no
                                        // error; any other ending still claims the normal amount.
                                        ClaimReward(adsResult == AdsManager.AdsVideoEndError.None);
                                    });
                                }
                                else
                                {
                                    ClaimReward(false);
                                }
                            });

                        return;
                    }
                }
            }

            // Reached with no video ready or with only EQUIP rewards, and claims the normal
            // amounts.
            ClaimReward(false);
        }

        private void ClaimReward(bool doubleReward)
        {
            for (int i = 0; i < mNextRewardIndex.Length; ++i)
            {
                // Storing the landed slot lets the next spin's distance start from here.
                mLastRewardIndex[i] = mNextRewardIndex[i];

                ClaimRewardData(mRewardList[mNextRewardIndex[i]],
                    mRewardMultiplier[mNextRewardIndex[i]] * (doubleReward ? 2 : 1));

                if (ManualSingletonMono<CurrencyBar>.instance != null)
                {
                    if (mRewardList[mNextRewardIndex[i]] == eCasinoReward.GOLD ||
                        mRewardList[mNextRewardIndex[i]] == eCasinoReward.DIAMOND)
                    {
                        // The effect starts at the reel's parent position, and the last argument
                        // selects diamond over gold.
                        ManualSingletonMono<CurrencyBar>.instance.AddDiamondGoldCollectEffect(5,
                            ScrollObject[i * 2].parent.position, 1, mRewardList[mNextRewardIndex[i]] == eCasinoReward.DIAMOND);
                    }
                }
            }
        }

        private void UpdateFullUI()
        {
            // The rare reward is rolled before the cells are filled, so PIECE cells show the
            // current hero.
            RandomRareReward();

            for (int i = 0; i < RewardObject.Length; ++i)
            {
                int j = i % mRewardList.Length;
                RewardObject[i].SetData(mRewardList[j], GetRewardData(mRewardList[j], mRewardMultiplier[j]));
            }

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            // The grey material marks a disabled button; null restores the default material.
            FreeButton.interactable = GameDataManager.instance.HasFreeCasino();
            FreeButton.image.material = FreeButton.interactable ? null : UIGlobalInfo.instance.GreyMaterial;

            AdsButton.interactable = AdsManager.instance.IsVideoAvaiable();
            AdsButton.image.material = AdsButton.interactable ? null : UIGlobalInfo.instance.GreyMaterial;

            // The countdown runs only while no free spin is left and server time is available, and
            // a countdown that is already running is not restarted.
            if (!GameDataManager.instance.HasFreeCasino() && TimeServer.instance.IsServerTime)
            {
                if (mFreeCountdownTask == null)
                {
                    mFreeCountdownTask = CRFreeCountdown();
                    StartCoroutine(mFreeCountdownTask);
                }
            }
            else
            {
                FreeCountDown.gameObject.SetActive(false);
            }
        }

        private IEnumerator CRFreeCountdown()
        {
            FreeCountDown.gameObject.SetActive(true);
            // Parsing uses the invariant culture, so the stored string must be in a
            // culture-neutral format.
            DateTime nextTime = DateTime.Parse(GameDataManager.instance.NextFreeCasino, CultureInfo.InvariantCulture);
            var waitTime = new WaitForEndOfFrame();

            // Update Countdown info
            if (TimeServer.instance.IsServerTime)
            {
                double second;

                do
                {
                    second = (nextTime - TimeServer.instance.CurrentDateTime).TotalSeconds;
                    // Hours, minutes and seconds come from the remaining seconds; for 3725.4 they
                    // are 1, 2 and 5.4.
                    FreeCountDown.Parse(Mathf.FloorToInt((float)(second / 3600)), Mathf.FloorToInt((float)(second % 3600) / 60), second % 60);
                    // Redrawn once per frame, at its end, while seconds remain non-negative and
                    // HasFreeCasino stays true.
                    yield return waitTime;
                } while (second >= 0 && GameDataManager.instance.HasFreeCasino());
            }
            else
            {
                // Without server time, the countdown waits one frame and ends.
                yield return waitTime;
            }

            FreeCountDown.gameObject.SetActive(false);
            // The handle is cleared before UpdateButtons, which can then start a new countdown
            // while the free spin stays unavailable.
            mFreeCountdownTask = null;

            UpdateButtons();
        }

        private int GenerateSpinReward()
        {
            int result = 0;
            int rand = UnityEngine.Random.Range(0, 10000);

            for (int i = 0; i < mRate.Length; ++i)
            {
                result = i;
                // The roll lands in the first slot whose cumulative threshold exceeds it; 8600
                // passes 5700, 5800 and 8500 and stops at 8800, which is slot 3.
                if (rand < mRate[i]) break;
            }

            return result;
        }

        private bool RandomRareReward()
        {
            // Random new Item once a day
            int currentDay = DateTime.UtcNow.DayOfYear;

            // Rolls only when the UTC day of year differs from the stored one, and returns true
            // when it rolled.
            if (mCurrentDay != currentDay)
            {
                mCurrentDay = currentDay;

                // Repeats until the picked hero's unlock price is not negative.
                do
                {
                    int rand = UnityEngine.Random.Range(0,
                        Singleton<HeroesManager>.instance.Heroes.Count);

                    // Takes the key at position rand in the dictionary's enumeration order; with
                    // four heroes and rand 2, this is the third key.
                    foreach (int key in Singleton<HeroesManager>.instance.Heroes.Keys)
                    {
                        if (rand == 0)
                        {
                            mRandomHero = key;
                        }

                        rand--;
                    }
                } while (Singleton<HeroesManager>.instance.GetHero(mRandomHero).
                     CharacterInfo.UnlockPrice < 0);

                mRandomEquip = InventoryManager.instance.GenerateEquipment(-1, -1);

                return true;
            }

            return false;
        }

        // Return Reward data in string
        private string GetRewardData(eCasinoReward type, int multiplier)
        {
            switch (type)
            {
                case eCasinoReward.GOLD:
                    // Gold shows the amount GetReward computes for the multiplier, not the raw
                    // multiplier.
                    return GameDataManager.GetReward("gold_multiplier", multiplier).ToDisplayString();
                case eCasinoReward.DIAMOND:
                    return multiplier.ToString();
                case eCasinoReward.EQUIP:
                    // Rare types return a sprite path for PopupCasino_Item to load instead of an
                    // amount.
                    return Singleton<ConfigManager>.instance.mConfigEquipmentTemplate.GetConfig(mRandomEquip.TemplateId).ImagePath;
                case eCasinoReward.PIECE:
                    return Singleton<ConfigManager>.instance.mConfigHeroes.GetConfigHero(mRandomHero).HeroAvatarPath + "0_Round.png";
            }

            return null;
        }

        private void ClaimRewardData(eCasinoReward type, int multiplier)
        {
            switch (type)
            {
                case eCasinoReward.GOLD:
                    GameDataManager.instance.EarnReward("gold_multiplier", multiplier);
                    break;
                case eCasinoReward.DIAMOND:
                    GameDataManager.instance.EarnReward("gem", multiplier);
                    break;
                case eCasinoReward.EQUIP:
                    InventoryManager.instance.AddEquipment(mRandomEquip);
                    // Clearing mCurrentDay makes RandomRareReward roll a new rare reward at once;
                    // UpdateFullUI's own roll then does nothing for the same day, and the call
                    // just redraws the cells.
                    mCurrentDay = -1;
                    RandomRareReward();
                    UpdateFullUI();
                    break;
                case eCasinoReward.PIECE:
                    // Gives one relic whatever the multiplier.
                    Singleton<HeroesManager>.instance.GetHero(mRandomHero).GainRelic(1);
                    mCurrentDay = -1;
                    RandomRareReward();
                    UpdateFullUI();
                    break;
                default:
                    Debug.LogError("Unknow reward");
                    break;
            }
        }

        private void OnAdAvailable(bool avalable)
        {
            // Any change in video availability re-evaluates the buttons.
            UpdateButtons();
        }

        private void OnAdsVideoEnd(AdsManager.AdsVideoEndError error)
        {
            if (error == AdsManager.AdsVideoEndError.None)
            {
                // Only an error-free video grants the spin.
                RequestSpin();

                TrackingManager.instance.TrackEvent("Video_Spin");
            }

            UpdateButtons();
        }
    }
}
