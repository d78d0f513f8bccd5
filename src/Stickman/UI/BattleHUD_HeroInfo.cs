/*
 * Drives one hero's portrait panel in the battle HUD. Start resolves the hero by HeroId: a created
 * hero supplies runtime stats and events, otherwise only config data is shown in a locked look.
 * Hero events and gold updates rerun the Update methods, which swap grey materials, the avatar
 * sprite, leader marks and the upgrade button state. Dying and using a skill start per-frame
 * coroutines that tick the death countdown and the cooldown fill. Update shows element advantage
 * arrows during boss waves, and SpawnLevelUpText floats pooled text that needs InitLevelUpPool to
 * have run first.
 */
using AFramework;
using AFramework.UI;
using DG.Tweening;
using Stickman.Config;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;
using Stickman.Game;

namespace Stickman.UI
{
    public class BattleHUD_HeroInfo : UIBehaviour
    {
        [Header("UI Info")]
        public int HeroId;

        [Header("UI Object")]
        public Button SkillButton;
        public Image SkillCooldown;
        public Image Background;
        public Image Avatar;
        public GameObject LeaderBorder;
        public GameObject LeaderIcon;
        public Image InfoBar;
        public Image ElementIcon;

        public LocalizedText LevelText;
        public LocalizedText UnlockRequirementText;

        public Text DeathCountdown;
        public Button UpgradeButton;
        public Text UpgradePriceText;

        [Header("Element Arrows")]
        public Image[] UpArrows;
        public Image[] DownArrows;

        /// <summary>
        /// Falls back to config data when no runtime hero exists for HeroId.
        /// </summary>
        Stickman.Game.CharacterInfo mHeroInfo;
        /// <summary>
        /// Null when no runtime hero exists for HeroId.
        /// </summary>
        HeroStat mHeroStat;
        HeroLogic mHeroLogic;

        //-------------------------------------------------------------------------------------------------------
        void Start()
        {
            DeathCountdown.text = string.Empty;
            // The runtime hero is resolved first, since every later branch depends on whether it
            // exists.
            mHeroLogic = HeroesManager.instance.GetCreatedHero(HeroId);
            mHeroInfo = mHeroLogic != null ? mHeroLogic.CharacterInfo : ConfigManager.instance.mConfigHeroes.GetConfigHero(HeroId);
            mHeroStat = mHeroLogic != null ? mHeroLogic.CharacterStat as HeroStat : null;

            if (mHeroLogic != null)
            {
                mHeroLogic.EventOnUnlocked	    += UpdateLockStatus;
                mHeroLogic.EventOnDead          += UpdateDeadStatus;
                mHeroLogic.EventOnEvol          += UpdateAvatar;
                mHeroLogic.EventOnLeaderChanged += UpdateLeaderStatus;
                mHeroLogic.EventOnPlaySkill     += UpdateSkill;

                // Gold changes recheck whether the upgrade is affordable.
                GameDataManager.instance.EventOnDelayGoldUpdated += UpdateUpgradeButton;

                // Clearing first leaves this lambda as the only click handler.
                SkillButton.onClick.RemoveAllListeners();
                SkillButton.onClick.AddListener(() => {
                    // An unlocked hero casts only when alive and off cooldown. A click on a locked
                    // hero opens the unlock popup for it instead.
                    if (HeroesManager.instance.IsHeroUnlocked(HeroId))
                    {
                        if (mHeroLogic.IsDead() || mHeroLogic.GetActiveSkillRemainCooldownTime() > 0)
                            return;

                        mHeroLogic.PlaySKill();
                    }
                    else
                    {
                        var popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupUnlockHero") as PopupUnlockHero;
                        popup.ShowHero(mHeroLogic);
                    }
                });
            }

            // Initial sync, since the events above fire only on later changes.
            UpdateAvatar();
            UpdateLockStatus();
            UpdateLeaderStatus();
            UpdateSkill();

            UpgradeButton.onClick.RemoveAllListeners();
            // Levels up, floats the bonus text, then refreshes the price and affordability for the
            // new level.
            UpgradeButton.onClick.AddListener(() => {
                mHeroLogic.LevelUp();
                SpawnLevelUpText();
                UpdateUpgradeButton();
            });

            // With no runtime stats the hero has not been created, so it is labelled coming soon
            // in red.
            if (mHeroStat == null)
            {
                UnlockRequirementText.ChangeText("TXT_COMING_SOON");
                UnlockRequirementText.GetTextComponent().color = Color.red;
            }
            else
            {
                // A negative evolution level selects the watch-to-unlock label. Otherwise the
                // hero's start level is shown in green.
                if (mHeroStat.EvolutionLevel < 0)
                    UnlockRequirementText.ChangeText("TXT_WATCH_TO_UNLOCK");
                else
                {
                    UnlockRequirementText.Parse(mHeroInfo.StartLevel);
                    UnlockRequirementText.GetTextComponent().color = Color.green;
                }
            }

            ElementIcon.sprite = UIGlobalInfo.GetElementSprite(mHeroInfo.CharacterElement);
            // The icon is hidden when the element has no sprite.
            ElementIcon.gameObject.SetActive(ElementIcon.sprite != null);

            // Both arrow groups start hidden, and Update decides each frame which one to show.
            UpArrows[0].transform.parent.gameObject.SetActive(false);
            DownArrows[0].transform.parent.gameObject.SetActive(false);

            // Each group bobs 20 units over 0.4 s and loops forever: the down arrows downward, the
            // up arrows upward.
            DownArrows[0].transform.parent.DOLocalMoveY(DownArrows[0].transform.parent.localPosition.y - 20, 0.4f).SetLoops(-1);
            UpArrows[0].transform.parent.DOLocalMoveY(UpArrows[0].transform.parent.localPosition.y + 20, 0.4f).SetLoops(-1);

            for (int i = 0; i < UpArrows.Length; i++)
            {
                // Alpha rises with the index: 0.5 for the first arrow, 0.9 for the second.
                UpArrows[i].color = new Color(0.1f, 1f, 0.1f, 0.5f + i * 0.4f);
            }

            for (int i = 0; i < DownArrows.Length; i++)
            {
                DownArrows[i].color = new Color(1f, 0.1f, 0.1f, 0.5f + i * 0.4f);
            }
        }

        void OnDestroy()
        {
            // The hero and the data manager outlive the panel.
            if (mHeroLogic != null)
            {
                mHeroLogic.EventOnUnlocked      -= UpdateLockStatus;
                mHeroLogic.EventOnDead          -= UpdateDeadStatus;
                mHeroLogic.EventOnEvol          -= UpdateAvatar;
                mHeroLogic.EventOnLeaderChanged -= UpdateLeaderStatus;
                mHeroLogic.EventOnPlaySkill     -= UpdateSkill;

                GameDataManager.instance.EventOnDelayGoldUpdated -= UpdateUpgradeButton;
            }
        }

        //-------------------------------------------------------------------------------------------------------
        void Update()
        {
            // Outside boss waves both arrow groups stay hidden.
            if (StagesManager.instance.IsBossWave())
            {
                // With no enemy in the list the boss element stays ECE_NONE.
                var enemy = WavesManager.instance.mEnemies.Count > 0 ? WavesManager.instance.mEnemies[0] : null;
                var eBossElement = eCharacterElement.ECE_NONE;
                var eHeroElement = mHeroInfo.CharacterElement;


                if (enemy != null)
                {
                    eBossElement = enemy.CharacterInfo.CharacterElement;
                }

                // The attack multiplier minus one gives the sign. A multiplier of 1.5 yields 0.5
                // and shows the up arrows, 0.8 yields -0.2 and shows the down arrows, and exactly
                // 1 shows neither.
                float totalModifier = CharacterLogic.GetElementAttackPower(eHeroElement, eBossElement) - 1f;
                if (totalModifier == 0)
                {
                    UpArrows[0].transform.parent.gameObject.SetActive(false);
                    DownArrows[0].transform.parent.gameObject.SetActive(false);
                }
                else if (totalModifier > 0)
                {
                    UpArrows[0].transform.parent.gameObject.SetActive(true);
                    DownArrows[0].transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    UpArrows[0].transform.parent.gameObject.SetActive(false);
                    DownArrows[0].transform.parent.gameObject.SetActive(true);
                }
            }
            else
            {
                UpArrows[0].transform.parent.gameObject.SetActive(false);
                DownArrows[0].transform.parent.gameObject.SetActive(false);
            }
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateLockStatus()
        {
            // Chooses one of three looks. An unlocked hero shows info and upgrade controls, a
            // created but locked hero gets a grey avatar, and a hero with no runtime object gets a
            // black avatar and a disabled skill button.
            if (HeroesManager.instance.IsHeroUnlocked(HeroId))
            {
                Avatar.material = null;
                InfoBar.gameObject.SetActive(true);

                if (ElementIcon.sprite != null)
                    ElementIcon.gameObject.SetActive(true);

                UpgradeButton.gameObject.SetActive(true);
                UnlockRequirementText.gameObject.SetActive(false);
                SkillButton.interactable = true;

                // Resets the materials and level first, then greys the panel again if the hero is
                // already dead.
                UpdateAliveStatus();

                if (mHeroLogic.IsDead())
                    UpdateDeadStatus();

                // UpgradeButton was just activated, so this refresh gets past its early return.
                UpdateUpgradeButton();
            }
            else if (mHeroLogic != null)
            {
                Avatar.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
                InfoBar.gameObject.SetActive(false);
                ElementIcon.gameObject.SetActive(false);
                UpgradeButton.gameObject.SetActive(false);
                UnlockRequirementText.gameObject.SetActive(true);
            }
            else
            {
                Avatar.color = Color.black;
                InfoBar.gameObject.SetActive(false);
                ElementIcon.gameObject.SetActive(false);
                UpgradeButton.gameObject.SetActive(false);
                UnlockRequirementText.gameObject.SetActive(true);
                SkillButton.interactable = false;
            }
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateDeadStatus()
        {
            // Greys the portrait parts and starts the respawn countdown that restores them.
            Avatar.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            Background.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            InfoBar.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            ElementIcon.material = SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            StartCoroutine(CRDeadCooldown());
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateAliveStatus()
        {
            Avatar.material = null;
            Background.material = null;
            ElementIcon.material = null;
            InfoBar.material = null;
            // Also rewrites the level label, so a respawn shows the current level.
            LevelText.Parse(mHeroStat.Level);
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateAvatar()
        {
            // Clamped into 0..MaxEvolutionLevel, so a negative level, as used for watch-to-unlock
            // heroes, loads the path ending in 0.png.
            int iEvolLevel = Mathf.Clamp(mHeroStat != null ? mHeroStat.EvolutionLevel : 0, 0, HeroLogic.MaxEvolutionLevel);
            Avatar.sprite = ResourceManager.Load<Sprite>(mHeroInfo.HeroAvatarPath + iEvolLevel + ".png");
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateLeaderStatus()
        {
            LeaderBorder.SetActive(mHeroLogic != null && mHeroLogic.IsLeader());
            // The icon mirrors the border, so both show only when a created hero is the leader.
            LeaderIcon.SetActive(LeaderBorder.activeSelf);
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateUpgradeButton()
        {
            // The button is hidden in both locked branches of UpdateLockStatus, so locked heroes
            // skip the price and notice work.
            if (!UpgradeButton.gameObject.activeSelf)
                return;

            // The upgrade is affordable when current gold is at least the damage upgrade price;
            // otherwise the button is greyed.
            UpgradeButton.interactable = GameDataManager.instance.GetCurrentGold() >= mHeroStat.DamageUpgradePrice;
            UpgradeButton.image.material = UpgradeButton.interactable ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            UpgradePriceText.text = mHeroStat.DamageUpgradePrice.ToDisplayString();

            LevelText.Parse(mHeroStat.Level);

            // Notice entries step by five per HeroId, so hero 2 writes the entry ten past
            // Hero_Upgrade_0.
            Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.Hero_Upgrade_0 + 5 * HeroId).Value = UpgradeButton.interactable;

            // The skill notice lights when the active skill level is below the cap for the current
            // evolution and gold covers the skill price.
            var skillUpgradePrice = mHeroStat.GetCurrentSkillPrice();
            Singleton<NoticeManager>.instance.GetNotice(eNoticeLocation.Hero_Skill_0 + 5 * HeroId).Value = mHeroStat.SkillLevel[0] < HeroLogic.EvolMaxActiveSkill(mHeroStat.EvolutionLevel) &&
                                                                                                           mHeroStat.SkillLevel[0] < HeroLogic.EvolMaxActiveSkill(mHeroStat.EvolutionLevel) &&
                                                                                                           GameDataManager.instance.GetCurrentGold() >= skillUpgradePrice;
        }

        System.Collections.IEnumerator CRDeadCooldown()
        {
            var waitTime = new WaitForEndOfFrame();
            // Runs one frame at a time until the hero revives. The label rounds up, so 3.2 s left
            // reads 4.
            while (mHeroLogic.IsDead())
            {
                DeathCountdown.text = Mathf.Ceil(mHeroLogic.GetDeadRemainTime()).ToString();
                yield return waitTime;
            }

            DeathCountdown.text = string.Empty;
            // Restores the normal materials once the hero is alive.
            UpdateAliveStatus();
        }

        //-------------------------------------------------------------------------------------------------------
        void UpdateSkill()
        {
            // The cooldown overlay starts hidden and is shown only while a cooldown is running.
            SkillCooldown.gameObject.SetActive(false);

            // Locked heroes have the upgrade button hidden, so they get no cooldown display.
            if (!UpgradeButton.gameObject.activeSelf)
                return;

            if (mHeroLogic.GetActiveSkillRemainCooldownTime() > 0)
            {
                StartCoroutine(CRSkillCooldown());
            }
        }

        System.Collections.IEnumerator CRSkillCooldown()
        {
            SkillCooldown.gameObject.SetActive(true);
            var waitTime = new WaitForEndOfFrame();
            while (mHeroLogic.GetActiveSkillRemainCooldownTime() > 0)
            {
                // The fill is the remaining cooldown over the full cooldown: 3 s left of 10 gives
                // 0.3.
                SkillCooldown.fillAmount = Mathf.Clamp01(mHeroLogic.GetActiveSkillRemainCooldownTime() / mHeroLogic.GetActiveSkillFullCooldownTime());
                yield return waitTime;
            }
            SkillCooldown.gameObject.SetActive(false);
        }

        //-------------------------------------------------------------------------------------------------------
        static PooledObject LevelUpTemplate = null;

        /// <summary>
        /// Must run before any SpawnLevelUpText call, because the template stays null until then.
        /// It also pre-creates cacheNum objects in the pool.
        /// </summary>
        public static void InitLevelUpPool(int cacheNum)
        {
            LevelUpTemplate = ResourceManager.Load<GameObject>("Assets/App/Dlc/HD/Common/Prefabs/LevelUpText.prefab").GetComponent<PooledObject>();
            ObjectPool.CachePool(LevelUpTemplate, cacheNum);
        }

        /// <summary>
        /// Shared by every panel, it caps the floating level-up texts on screen at five at once.
        /// </summary>
        static int sLevelUpTextEffectCount = 0;
        void SpawnLevelUpText()
        {
            if (sLevelUpTextEffectCount >= 5)
                return;

            float fDuration = 0.45f;

            var pooledObject = ObjectPool.GetPool(LevelUpTemplate).GetObject();
            // Parented to the panel's grandparent with worldPositionStays false, then moved to the
            // panel's world position.
            pooledObject.transform.SetParent(gameObject.transform.parent.parent, false);
            pooledObject.transform.position = gameObject.transform.position;
            var targetPos = gameObject.transform.position + Vector3.up*100;
            pooledObject.GetComponent<Text>().text = "LV "+mHeroStat.Level + ": +" + mHeroLogic.GetNextLevelBonusDPSDisplay().ToDisplayString();
            ++sLevelUpTextEffectCount;
            // The text rises 100 units over 0.45 s. On completion it returns to the pool and frees
            // its slot under the cap.
            pooledObject.transform.DOMoveY(targetPos.y, fDuration).OnComplete(()=> {
                pooledObject.ReturnToPool();
                --sLevelUpTextEffectCount;
            });
        }
    }
}
