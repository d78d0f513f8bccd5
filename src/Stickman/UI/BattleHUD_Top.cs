/*
 * Keeps the top battle HUD in step with stage progress. Awake subscribes to map, wave and boss
 * events from the stage and wave managers and wires the fight-boss, leave-boss and progress-bar
 * buttons; OnDestroy drops those subscriptions. The map bar shows a block of ten levels with chest
 * or bot icons. The wave area switches between a wave counter or fight-boss button and a boss
 * panel, and boss updates refresh the HP and timer fills.
 */
using AFramework;
using AFramework.UI;
using Stickman.Game;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class BattleHUD_Top : UIBehaviour
    {
        [Header("Map Status Bar")]
        public Button ProgressBar;
        public Image ProgressLine_On;
        public Image[] LevelRewards;
        public LocalizedText LevelNumText;

        [Header("Boss Info")]
        public GameObject BossInfo;
        public Button LeaveBossButton;
        public Image BossHP_Fill;
        public Image Boss_Element;
        public Image Timer_Slider;
        public Text Timer_Text;

        [Header("Wave Info")]
        public GameObject WaveInfo;
        public Button FightBossButton;
        public LocalizedText WaveText;

        //-------------------------------------------------------------------------------------------------------
        void Awake()
        {
            StagesManager.instance.OnMapChanged += UpdateMapStatusBar;
            StagesManager.instance.OnWaveInfoChange += UpdateLevelInfo;
            WavesManager.instance.OnUpdateBossStatus += UpdateBossStatus;

            FightBossButton.onClick.RemoveAllListeners();
            FightBossButton.onClick.AddListener(() => {
                StagesManager.instance.OnFightBossButton();
            });

            LeaveBossButton.onClick.RemoveAllListeners();
            LeaveBossButton.onClick.AddListener(() => {
                StagesManager.instance.OnLeaveBossButton();
            });

            ProgressBar.onClick.RemoveAllListeners();
            ProgressBar.onClick.AddListener(() =>
            {
                SingletonMono<PopUpManager>.instance.PushPopup("PopupMapProcess");
            });
        }

        void OnDestroy()
        {
            // The stage and wave managers outlive the HUD.
            StagesManager.instance.OnMapChanged -= UpdateMapStatusBar;
            StagesManager.instance.OnWaveInfoChange -= UpdateLevelInfo;
            WavesManager.instance.OnUpdateBossStatus -= UpdateBossStatus;
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateMapStatusBar()
        {
            var iLevelNum = StagesManager.instance.GetCurrentLevel();
            LevelNumText.Parse(iLevelNum);

            // This is the position of the current level within its block of ten. Level 23 gives 2,
            // so the loop covers levels 21 to 30 and the progress line fills 2/9.
            int iBaseStage = (iLevelNum - 1) % 10;
            for (int i = 0; i < 10; i++)
            {
                var iLevel = iLevelNum - iBaseStage + i;
                // Chests sit at levels 10 and 20 and at every fifth level after 20. Levels from
                // the current one onward use the _off icon, and earlier ones use the lit icon.
                bool isChest = iLevel == 10 || iLevel == 20 || (iLevel > 20 && iLevel % 5 == 0);
                LevelRewards[i].sprite = ResourceManager.Load<Sprite>(string.Format(
                    "Assets/App/Dlc/HD/Common/UI/Image/Icon/{0}{1}.png",
                    isChest ? "chest" : "Bot",
                    iBaseStage <= i ? "_off" : string.Empty
                    ));
            }
            // The last level of a block, such as level 10, gives 9/9 and a full line.
            ProgressLine_On.fillAmount = iBaseStage / 9f;
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateLevelInfo()
        {
            if (StagesManager.instance.IsBossWave())
            {
                BossInfo.SetActive(true);
                WaveInfo.SetActive(false);
                // The boss element comes from the first enemy in the wave list.
                Boss_Element.sprite = UIGlobalInfo.GetElementSprite(WavesManager.instance.mEnemies[0].CharacterInfo.CharacterElement);
                Boss_Element.gameObject.SetActive(Boss_Element.sprite != null);
            }
            else
            {
                BossInfo.SetActive(false);
                WaveInfo.SetActive(true);
                // Random waves hide the counter and show the fight-boss button in its place.
                WaveText.gameObject.SetActive(!StagesManager.instance.IsRandomWave());
                // The wave index is zero-based, so index 0 reads 1/10.
                WaveText.Parse((StagesManager.instance.GetCurrentWave() + 1) + "/" + 10);
                FightBossButton.gameObject.SetActive(!WaveText.gameObject.activeSelf);
            }
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateBossStatus()
        {
            BossHP_Fill.fillAmount = WavesManager.instance.GetBossCurrentHPRatio();
            Timer_Slider.fillAmount = WavesManager.instance.GetBossCurrentTimeRatio();
            // The timer text scales the time ratio by 30, so a ratio of 0.5 reads 15.0.
            Timer_Text.text = (Timer_Slider.fillAmount * 30).ToString("0.0");
        }
    }
}
