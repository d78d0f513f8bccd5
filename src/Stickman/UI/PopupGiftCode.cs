/*
 * Redeems a gift code typed by the player. The claim button normalises the text and rejects codes
 * that are too short or already claimed. It then disables itself and sends a web request whose
 * JSON reply goes to OnClaimResult. mGiftId carries the code from the request to the reply, so the
 * code can be recorded as claimed on success. OnClaimResult either grants gold multiplier and gems
 * or shows an error with the server's code, and it re-enables the button in both cases.
 */
using UnityEngine;
using AFramework;
using System;
using Stickman.Game;
using Stickman.Manager;
using Stickman.Config;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupGiftCode : PopupBase
    {
        public Text InputText;
        public Button ClaimButton;
        public Button FacebookButton;
        private string mGiftId;

        protected override void Awake()
        {
            base.Awake();
            // These listeners are added in Awake, once per popup instance.
            FacebookButton.onClick.AddListener(() =>
            {
                SingletonMono<SettingManager>.instance.GoToFacebookPage();
            });
            ClaimButton.onClick.AddListener(() =>
            {
                if (!UIGlobalInfo.HasInternetOrShowPopup())
                {
                    return;
                }
                // Trimming and upper-casing turn " abc " and "ABC" into the same code, both for
                // the claimed check and for the request.
                string txt = InputText.text.Trim().ToUpper();
                // Codes shorter than two characters are ignored without any message.
                if (txt.Length < 2)
                {
                    return;
                }
                if (SingletonMono<GameDataManager>.instance.IsGiftClaimed(txt))
                {
                    PopupYesNo popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk") as PopupYesNo;
                    popup.Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_ALREADY_CLAIM"), null);
                    return;
                }
                // The button stays disabled until OnClaimResult runs, which blocks a second
                // request while one is pending.
                ClaimButton.interactable = false;
                mGiftId = txt;
                WebRequest webRequest = new WebRequest();
                webRequest.SetUrl("http://gift.example:8080/gift/?GiftId=" + txt);
                webRequest.SetCallback(OnClaimResult);
                StartCoroutine(webRequest.StartRequest());
            });
        }

        private void OnClaimResult(string result)
        {
            // An error value of 0 means success; any other value is inserted into the error
            // message shown to the player.
            var reward = JsonUtility.FromJson<GiftRequest>(result);
            if (reward.error == 0)
            {
                if (reward.data.GoldBoss > 0)
                {
                    // Each reward is granted only when its amount is positive, and each plays its
                    // own collect effect starting from the claim button.
                    SingletonMono<GameDataManager>.instance.EarnReward("gold_multiplier", (BigInteger)reward.data.GoldBoss);
                    ManualSingletonMono<CurrencyBar>.instance.AddDiamondGoldCollectEffect(5, ClaimButton.transform.position, 1f, false);
                }
                if (reward.data.Diamond > 0)
                {
                    SingletonMono<GameDataManager>.instance.EarnReward("gem", (BigInteger)reward.data.Diamond);
                    ManualSingletonMono<CurrencyBar>.instance.AddDiamondGoldCollectEffect(5, ClaimButton.transform.position, 1f, true);
                }
                //claimed
                SingletonMono<GameDataManager>.instance.ClaimGift(mGiftId);
                // Cleared once the code is recorded as claimed.
                mGiftId = string.Empty;
            }
            else
            {
                PopupYesNo popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk") as PopupYesNo;
                popup.Init(string.Format(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_ERROR_GIFT"), reward.error), null);
            }
            ClaimButton.interactable = true;
        }

        [Serializable]
        public class GiftRequest
        {
            public int error;
            public GiftData data;
        }

        [Serializable]
        public class GiftData
        {
            public int GoldBoss;
            public int Diamond;
            /// <summary>
            /// The private constructor starts both amounts at zero.
            /// </summary>
            private GiftData()
            {
                this.GoldBoss = 0;
                this.Diamond = 0;
            }
        }
    }
}
