/*
 * Shows one reel cell. It activates the child object for the reward type, then fills either the
 * amount text or, for rare rewards, a sprite loaded from the path that PopupCasino passes in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupCasino_Item : AFramework.UI.UIBehaviour
    {
        public GameObject[] CasinoReward;
        public Image HeroIcon;
        public Image EquipIcon;
        public Text RewardAmount;

        public void SetData(PopupCasino.eCasinoReward rewardType, string amount)
        {
            // All children are hidden first, so only one shows.
            for (int i = 0; i < CasinoReward.Length; ++i)
            {
                CasinoReward[i].SetActive(false);
            }

            // Children are indexed by the enum value, so CasinoReward must follow the order of
            // eCasinoReward.
            CasinoReward[(int)rewardType].SetActive(true);

            if (rewardType == PopupCasino.eCasinoReward.GOLD ||
                rewardType == PopupCasino.eCasinoReward.DIAMOND)
            {
                RewardAmount.text = amount;
            }
            else if (rewardType == PopupCasino.eCasinoReward.EQUIP)
            {
                // Rare rewards always show a count of one and treat the string as a sprite path.
                RewardAmount.text = "1";
                EquipIcon.sprite = ResourceManager.Load<Sprite>(amount);
            }
            else if (rewardType == PopupCasino.eCasinoReward.PIECE)
            {
                RewardAmount.text = "1";
                HeroIcon.sprite = ResourceManager.Load<Sprite>(amount);
            }
        }
    }
}
