/*
 * Lists one row per achievement config and keeps each row's text, progress and claim button in
 * step with the achievement manager. Start clones the rows in config order, so a row's index
 * doubles as the achievement id for both the manager and the config; each claim button claims that
 * id and redraws only its row. Every redraw shows the tier given by the achievement's
 * ClaimedLevel.
 */
using AFramework;
using static AFramework.CustomDelegate;
using Stickman.Config;
using Stickman.Manager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public	class	PopupAchievement	: PopupBase
    {
        public GameObject AchievementItemPrefab;

        public Transform Content;

        private	List<AchievementInfo>	mAchievementConfigs;
        private		List<PopupAchievement_Item>	mUIAchievements = new List<PopupAchievement_Item>();

        private	void	Start()
        {
            mUIAchievements.Clear();
            mAchievementConfigs = Singleton<Config.ConfigManager>.instance.mConfigAchievement.GetConfigList();
            for (int i = 0; i < mAchievementConfigs.Count; ++i)
            {
                // Copy of the loop counter, so each listener keeps its own id instead of the
                // counter's final value.
                int index = i;
                mUIAchievements.Add(Instantiate(AchievementItemPrefab, Content).GetComponent<PopupAchievement_Item>());

                mUIAchievements[i].ClaimButton.onClick.AddListener(() =>
                {
                    Singleton<AchievementManager>.instance.ClaimAchievementReward(index);
                    UpdateAchievementUISlot(index);
                });
            }

            UpdateAllUI();

            // Hidden only after cloning, so the clones keep the prefab's active state.
            AchievementItemPrefab.SetActive(false);
        }

        private	void	OnEnable()
        {
            // On the first enable this runs before Start and finds no rows; Start then does the
            // first full draw.
            UpdateAllUI();
        }

        private	void	UpdateAllUI()
        {
            for (int i = 0; i < mUIAchievements.Count; ++i)
            {
                UpdateAchievementUISlot(i);
            }
        }

        /// <summary>
        /// Reads requirement, reward count and reward type for the current tier, ClaimedLevel, then
        /// fills the row at index id.
        /// </summary>
        private	void	UpdateAchievementUISlot(int id)
        {
            AchievementData data = Singleton<AchievementManager>.instance.GetAchievementData(id);
            AchievementInfo config = Singleton<Config.ConfigManager>.instance.mConfigAchievement.GetConfig(id);

            long requirement = config.GetRequirement(data.ClaimedLevel);
            long rewardNum = config.GetRewardNum(data.ClaimedLevel);
            eAchievementRewardType rewardType = config.GetRewardType(data.ClaimedLevel);

            Sprite rewardSprite = null;

            switch (rewardType)
            {
                case eAchievementRewardType.Diamond:
                    rewardSprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Diamond.png");
                    break;

                case eAchievementRewardType.WoodenChest:
                    rewardSprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Chest_0.png");
                    break;

                case eAchievementRewardType.RareChest:
                    rewardSprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Chest_1.png");
                    break;

                // Both buff types share the attack icon; a type with no case leaves the sprite
                // null and the row keeps its old image.
                case eAchievementRewardType.CritDmgBuff:
                    rewardSprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Buff_Attack.png");
                    break;

                case eAchievementRewardType.DamageBuff:
                    rewardSprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/Icon/Buff_Attack.png");
                    break;
            }

            // Description is a format string whose {0} receives the tier's requirement.
            mUIAchievements[id].AchievementNameText.text = string.Format(config.Description, requirement);
            // Divides in double and clamps to 1: 30 of 120 points fill 0.25, 150 of 100 fill 1.
            mUIAchievements[id].SetFillAmount(Mathf.Min(1f, (float)((double)data.CurrentPoint / requirement)));
            mUIAchievements[id].ProcessText.text = string.Format("{0}/{1}", data.CurrentPoint, requirement);
            if (rewardType == eAchievementRewardType.CritDmgBuff)
            {
                mUIAchievements[id].RewardText.text = GameDataManager.GetRewardText("CritDamBuff", rewardNum);
            }
            else if (rewardType == eAchievementRewardType.DamageBuff)
            {
                mUIAchievements[id].RewardText.text = GameDataManager.GetRewardText("DamageBuff", rewardNum);
            }
            else
            {
                mUIAchievements[id].RewardText.text = rewardNum.ToString();
            }
            if (rewardSprite != null)
            {
                mUIAchievements[id].RewardImage.sprite = rewardSprite;
            }

            // With every tier claimed the button hides; otherwise it shows and is clickable only
            // once points reach the requirement.
            if (data.ClaimedLevel >= config.MaxLevel)
            {
                mUIAchievements[id].ClaimButton.gameObject.SetActive(false);
            }
            else
            {
                mUIAchievements[id].ClaimButton.gameObject.SetActive(true);
                mUIAchievements[id].ClaimButton.interactable = data.CurrentPoint >= requirement;
            }
        }
    }
}
