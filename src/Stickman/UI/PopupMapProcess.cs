/*
 * Map progress popup plus the chapter reward check. Show refreshes the chapter notes before
 * calling the base Show. Each note gets its chapter number, its reward text and, for the current
 * and later chapters, the grey material. TryEarnReward walks the chapter reward list from a static
 * position kept between calls and grants each reached chapter's reward through GameDataManager.
 */
using Stickman.Config;
using Stickman.Manager;
using AFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Stickman.Game;
using Stickman.UI;

namespace Stickman.UI
{
    public class PopupMapProcess : PopupBase
    {
        public Button CloseButton;

        public PopupMap_ChapterNote[] ChapterNotes;

        // Use this for initialization
        void Start()
        {
            CloseButton.onClick.RemoveAllListeners();
            CloseButton.onClick.AddListener(OnButtonClose);
        }

        public override void Show(object[] args = null)
        {
            // UpdateUI runs first, so the notes are refreshed before base.Show.
            UpdateUI();
            base.Show(args);
        }

        private void UpdateUI()
        {
            int currentLevel = StagesManager.instance.GetCurrentLevel();
            int currentChapter = ConfigManager.instance.mConfigChapterReward.GetConfigByStage(currentLevel).Chapter;
            // Notes show a page of ChapterNotes.Length chapters; with 5 notes, chapter 7 gives
            // (7-1)/5*5+1 = 6, so chapters 6 to 10, and chapter 5 gives chapters 1 to 5.
            int firstNoted = (currentChapter - 1) / ChapterNotes.Length * ChapterNotes.Length + 1;

            for(int i = 0; i < ChapterNotes.Length; ++i)
            {
                // Note i shows chapter firstNoted + i, so each of those chapters needs a reward
                // config entry.
                ChapterRewardData rewardData = ConfigManager.instance.mConfigChapterReward.GetConfig(firstNoted + i);
                ChapterNotes[i].ChapterText.Parse(new object[] { firstNoted + i }); 
                ChapterNotes[i].RewardText.ChangeText(GameDataManager.GetRewardText(rewardData.RewardType,rewardData.RewardValue));
                // Chapters at or past the current one are greyed: at chapter 7, with notes for
                // chapters 6 to 10, only chapter 6 is drawn normally.
                ChapterNotes[i].NoteImage.material = (firstNoted + i >= currentChapter) ? UIGlobalInfo.instance.GreyMaterial : null;
            }
        }

        /// <summary>
        /// Index of the next reward entry to check. It is static, so every instance shares it and
        /// it persists between calls, which means each entry is checked once.
        /// </summary>
        private static int s_lastRewardIndex = 0;
        public static void TryEarnReward(bool hasPopup)
        {
            int currentLevel = StagesManager.instance.GetCurrentLevel();
            List<ChapterRewardData> rewardDatas = ConfigManager.instance.mConfigChapterReward.GetConfigList();
            Dictionary<string, int> rewards = new Dictionary<string, int>();
            eCharacterElement element = eCharacterElement.ECE_NONE;

            while (s_lastRewardIndex < rewardDatas.Count)
            {
                ChapterRewardData rewardData = rewardDatas[s_lastRewardIndex];
                
                // An entry is reached once the level is at least RequireStage + NumberStage; for
                // example, 10 + 5 needs level 15. The loop stops at the first unreached entry, so
                // later entries wait for it.
                if (currentLevel >= rewardData.RequireStage + rewardData.NumberStage)
                {
                    // Rewards of the same type are summed. The index advances even when
                    // EarnMapProgresss returns false, so that entry is not retried.
                    if (GameDataManager.instance.EarnMapProgresss(rewardData.Chapter))
                    {
                        if (!rewards.ContainsKey(rewardData.RewardType))
                        {
                            rewards[rewardData.RewardType] = 0;
                        }

                        rewards[rewardData.RewardType] += rewardData.RewardValue;
                    }

                    ++s_lastRewardIndex;
                }
                else
                {
                    break;
                }
            }

            if (s_lastRewardIndex < rewardDatas.Count)
            {
                element = rewardDatas[s_lastRewardIndex].MainBossElement;
            }

            if (hasPopup)
            {
                if (rewards.Count > 0)
                {
                    Debug.LogError("TODO");
                }
            }
        }

        
    }
}
