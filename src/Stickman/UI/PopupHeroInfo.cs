/*
 * Runs a hero details popup. A row of hero buttons picks one hero. The left panel (name, element,
 * evolution stars, equipped slots, animation) and a tabbed right panel (level and leader, active
 * skill, equipment pages) are then redrawn for that hero. Start wires every button and subscribes
 * to gold, inventory and per-hero events, and OnDestroy removes those subscriptions.
 * OnHeroSelected moves the shared notice-badge links to the chosen hero, switches panels on or
 * off, then calls each Update method in turn. Most Update methods return early while the area they
 * fill is inactive, so which areas OnHeroSelected turns on decides what gets redrawn.
 */
using AFramework;
using System.Collections.Generic;
using Stickman.Config;
using UnityEngine;
using UnityEngine.UI;
using Stickman.Manager;
using Stickman.Item;
using Stickman.Game;

namespace Stickman.UI
{
    /// <summary>
    /// mLastHeroSelected is the single piece of selection state; every button handler and Update
    /// method reads the hero from it at call time.
    /// </summary>
    public class PopupHeroInfo : PopupBase
    {
        #region Fields
        public Button CloseButton;
        /// <summary>
        /// Each entry carries the button, HeroId, HeroInfo, HeroStat and HeroLogic read throughout.
        /// Its array position is the id passed to OnHeroSelected, and a negative HeroId takes the
        /// coming-soon branch there.
        /// </summary>
        public PopupHeroInfo_HeroButton[] HeroButton;
        public GameObject RightArea;
        public GameObject UnlockInfo;
        public LocalizedText UnlockInfoText;
        public GameObject CommingSoonInfo;
        public GameObject ElementHelpInfo;
        public PopupHeroInfo_StatHelp StatHelpInfo;
        public PopupHeroInfo_PassiveSkillHelp PassiveSkillHelpInfo;
        [Header("Left Info")]
        public Text LeftDPSText;
        public Button ElementHelpButton;
        public Button EvolButton;
        public Text EvolButtonPieceRequire;
        public GameObject EvolButtonEnoughPiece;
        public Text HeroName;
        public Image ElementIcon;
        public Image[] EvolStar;
        public PopupHeroInfo_LeftEquip[] EquippedButton;
        public GameObject EquippedButtonHolder;
        public Animator HeroAnimation;
        public Image CommingSoonHeroImage;
        [Header("RightInfo")]
        public Button[] TabButton;
        /// <summary>
        /// Filled in Start from each tab button's children and indexed in step with TabButton and
        /// TabHolderObject, so those arrays are expected to line up.
        /// </summary>
        private Outline[] TabButtonOutline;
        public GameObject[] TabHolderObject;

        [Header("RightInfo-Level")]
        public LocalizedText LevelNumText;
        public Text AttackNumText;
        public Text HpNumText;
        public LocalizedText LevelUpAttackBonus;
        public LocalizedText LevelUpHpBonus;
        public Text LevelUpPrice;
        public Button LevelUpButton;
        public Image LeaderSkillImage;
        public Text LeaderSkillBonus;
        public Button SetLeaderButton;
        public LocalizedText LeaderSkillStateText;
        public PopupHeroInfo_PassiveSkill[] PassiveSkillObject;
        public Image PassiveUnlockProgress;
        public Button StatHelpButton;
        [Header("RightInfo-Skill")]
        public Text ActiveSkillName;
        public Image ActiveSkillImage;
        public LocalizedText ActiveSkillLevel;
        public Text ActiveSkillUpPrice;
        public Button UpgradeSkillButton;
        public LocalizedText UpgradeSkillButtonText;
        public LocalizedText ActiveSkillDescription;

        [Header("RightInfo-Equipment")]
        public PopupHeroInfo_RightEquip[] EquipButton;
        public Text EquipmentPageText;
        public Button PreviosEquipPageButton;
        public Button NextEquipPageButton;

        /// <summary>
        /// Stays null until Start runs, which is why OnEnable checks it before reselecting.
        /// </summary>
        private PopupHeroInfo_HeroButton mLastHeroSelected;

        private int mLastTabIndex;
        /// <summary>
        /// Zero-based page index; UpdateEquipment pulls it back to the last page when it points
        /// past the hero's items.
        /// </summary>
        private int mCurrentEquipPage;
        /// <summary>
        /// Recomputed by every UpdateEquipment call and never below 1; the page buttons compare
        /// against the value from the last recompute.
        /// </summary>
        private int mMaxEquipPage = 1;
        #endregion
        #region Default
        private void Start()
        {
            ElementHelpInfo.SetActive(false);
            StatHelpInfo.gameObject.SetActive(false);

            // Subscriptions are made once here in Start and removed in OnDestroy.
            GameDataManager.instance.EventOnDelayGoldUpdated += OnGoldUpdated;
            InventoryManager.instance.EventOnEquipmentUpdated += UpdateEquipment;
            InventoryManager.instance.EventOnEquipmentUpdated += UpdateEquippedItem;



            // Copying i into selectId gives each lambda its own index; capturing the loop variable
            // itself would make every button report the final value of i.
            for (int i = 0; i < HeroButton.Length; ++i)
            {
                int selectId = i;
                // Clearing first means a click runs only this handler, even if listeners were set
                // on the button elsewhere.
                HeroButton[i].HeroButton.onClick.RemoveAllListeners();
                HeroButton[i].HeroButton.onClick.AddListener(() => OnHeroSelected(selectId));

                // Buttons without HeroLogic are skipped here, and OnDestroy repeats the same check
                // so subscriptions and removals stay paired.
                if (HeroButton[i].HeroLogic != null)
                {
                    HeroButton[i].HeroLogic.EventOnLeaderChanged += UpdateLeader;
                    HeroButton[i].HeroLogic.EventOnLevelUp += OnLevelUp;
                    HeroButton[i].HeroLogic.EventOnSkillUp += OnSkillUp;
                    // Both the inventory and each hero raise equipment updates, and each source
                    // refreshes both the right-hand inventory pages and the left-hand equipped
                    // slots.
                    HeroButton[i].HeroLogic.EventOnEquipmentUpdated += UpdateEquipment;
                    HeroButton[i].HeroLogic.EventOnEquipmentUpdated += UpdateEquippedItem;
                    HeroButton[i].HeroLogic.EventOnEvol += UpdateHeroAnimation;
                    HeroButton[i].HeroLogic.EventOnEvol += UpdateEvol;
                }
            }

            // Allocated before the loop fills it, and it must exist before OnTabSelected(0) at the
            // end of Start reads it.
            TabButtonOutline = new Outline[TabButton.Length];
            for (int i = 0; i < TabButton.Length; ++i)
            {
                var index = i;
                TabButtonOutline[i] = TabButton[i].GetComponentInChildren<Outline>();
                TabButton[i].onClick.RemoveAllListeners();
                TabButton[i].onClick.AddListener(() => OnTabSelected(index));
            }

            for (int i = 0; i < PassiveSkillObject.Length; ++i)
            {
                var index = i;
                PassiveSkillObject[index].PassiveSkillButton.onClick.RemoveAllListeners();
                PassiveSkillObject[index].PassiveSkillButton.onClick.AddListener(() => {
                    // Positions the help panel at the clicked icon's x and shows the SkilData that
                    // UpdatePassiveSkill last stored on that icon.
                    PassiveSkillHelpInfo.Show(PassiveSkillObject[index].transform.position.x, PassiveSkillObject[index].SkilData);
                });
            }

            // Button Actions
            #region button actions
            CloseButton.onClick.RemoveAllListeners();
            CloseButton.onClick.AddListener(OnButtonClose);
            ElementHelpButton.onClick.RemoveAllListeners();
            ElementHelpButton.onClick.AddListener(() =>
            {
                ElementHelpInfo.gameObject.SetActive(true);
            });
            StatHelpButton.onClick.RemoveAllListeners();
            StatHelpButton.onClick.AddListener(() =>
            {
                // Reads mLastHeroSelected when clicked, not when wired, so each action follows
                // whichever hero is currently shown.
                StatHelpInfo.Show(mLastHeroSelected.HeroLogic);
            });
            LevelUpButton.onClick.RemoveAllListeners();
            LevelUpButton.onClick.AddListener(() =>
            {
                // The popup is not redrawn here; it relies on the hero events subscribed above
                // (OnLevelUp, OnSkillUp, UpdateLeader) to refresh after the action.
                mLastHeroSelected.HeroLogic.LevelUp();
            });
            SetLeaderButton.onClick.RemoveAllListeners();
            SetLeaderButton.onClick.AddListener(() =>
            {
                HeroesManager.instance.SetLeaderHero(mLastHeroSelected.HeroId);
            });
            UpgradeSkillButton.onClick.RemoveAllListeners();
            UpgradeSkillButton.onClick.AddListener(() =>
            {
                mLastHeroSelected.HeroLogic.SkillUp();
            });

            PreviosEquipPageButton.onClick.RemoveAllListeners();
            PreviosEquipPageButton.onClick.AddListener(() =>
            {
                // The page stays at 0 at the lower bound, but UpdateEquipment still runs and
                // redraws the same page.
                if (mCurrentEquipPage > 0)
                    --mCurrentEquipPage;
                UpdateEquipment();
            });
            NextEquipPageButton.onClick.RemoveAllListeners();
            NextEquipPageButton.onClick.AddListener(() =>
            {
                // Bounded by mMaxEquipPage from the last UpdateEquipment, so a page only exists
                // once that method has counted the items.
                if (mCurrentEquipPage + 1 < mMaxEquipPage)
                    ++mCurrentEquipPage;
                UpdateEquipment();
            });

            EvolButton.onClick.RemoveAllListeners();
            EvolButton.onClick.AddListener(OnEvolButtonPressed);
            #endregion
            // OnHeroSelected starts by resetting the previous selection's button and badge, so a
            // previous hero must be set before the first call or it would dereference null.
            mLastHeroSelected = HeroButton[0];
            OnHeroSelected(0);
            // Called after the hero is drawn, so the first tab starts selected and its tab badge
            // is hidden.
            OnTabSelected(0);
        }

        /// <summary>
        /// Reselecting the current hero redraws everything, because the Update methods skip their
        /// work while the popup is inactive. On the first enable, OnEnable runs before Start and
        /// the field is still null, so Start does the first draw.
        /// </summary>
        private void OnEnable()
        {
            if (mLastHeroSelected != null)
                OnHeroSelected(System.Array.IndexOf(HeroButton, mLastHeroSelected));
        }

        private void OnDisable()
        {
        }

        /// <summary>
        /// Each removal mirrors an addition made in Start, behind the same HeroLogic null check.
        /// </summary>
        private void OnDestroy()
        {
            // The managers and the heroes outlive the popup.
            GameDataManager.instance.EventOnDelayGoldUpdated -= OnGoldUpdated;
            InventoryManager.instance.EventOnEquipmentUpdated -= UpdateEquipment;
            InventoryManager.instance.EventOnEquipmentUpdated -= UpdateEquippedItem;
            for (int i = 0; i < HeroButton.Length; ++i)
            {
                if (HeroButton[i].HeroLogic != null)
                {
                    HeroButton[i].HeroLogic.EventOnLeaderChanged -= UpdateLeader;
                    HeroButton[i].HeroLogic.EventOnLevelUp -= OnLevelUp;
                    HeroButton[i].HeroLogic.EventOnSkillUp -= OnSkillUp;
                    HeroButton[i].HeroLogic.EventOnEquipmentUpdated -= UpdateEquipment;
                    HeroButton[i].HeroLogic.EventOnEquipmentUpdated -= UpdateEquippedItem;
                    HeroButton[i].HeroLogic.EventOnEvol -= UpdateHeroAnimation;
                    HeroButton[i].HeroLogic.EventOnEvol -= UpdateEvol;
                }
            }
        }
        #endregion
        #region Logic
        /// <summary>
        /// Takes an index into HeroButton, not a HeroId. It moves the notice links and the
        /// selected-button state from the previous hero to this one, chooses one of three layouts,
        /// then refreshes every panel.
        /// </summary>
        private void OnHeroSelected(int id)
        {
            // Index first comes from the hero selected before this call, for the enable below, and
            // then from the new hero, for the links added further down. Each hero owns five
            // consecutive notice slots, so hero 2 starts at Base + 10. Abs keeps a negative
            // coming-soon id from stepping below the base.
            int index = Mathf.Abs(mLastHeroSelected.HeroId);
            // The old button becomes clickable again, while the new one is disabled below so the
            // shown hero cannot be picked twice.
            mLastHeroSelected.HeroButton.interactable = true;
            //Remove all notices
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_TabLevelUp).RemoveAllLink();
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_TabSkillUp).RemoveAllLink();
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_TabEquipment).RemoveAllLink();

            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_LevelUp).RemoveAllLink();
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_SkillUp).RemoveAllLink();

            // The previous hero's badge object is switched back on before the selection moves. The
            // new hero's slot is switched off at the end of this method.
            NoticeManager.instance.GetObject((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_Base + 5 * index)).SetEnable(true);


            mLastHeroSelected = HeroButton[id];
            index = Mathf.Abs(mLastHeroSelected.HeroId);
            mLastHeroSelected.HeroButton.interactable = false;
            // Clears the "new" badge for this slot once it has been viewed. That badge is offset
            // by the array index id, unlike the other badges, which use the HeroId.
            NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_HeroNew_Base + id)).Value = false;
            //adding notice to specific hero notice
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_EvolUp).AddLink(NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_Evol + 5 * index)));
            NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_EvolUp).OnValueChanged();

            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_TabLevelUp).AddLink(NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_TabLevel + 5 * index)));
            NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_TabLevelUp).OnValueChanged();
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_LevelUp).AddLink(NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_TabLevel + 5 * index)));
            // The LevelUp and SkillUp badge objects are null-checked before refreshing, while the
            // tab badge objects are used directly.
            if (NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_LevelUp) != null)
                NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_LevelUp).OnValueChanged();

            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_TabSkillUp).AddLink(NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_TabSkill + 5 * index)));
            NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_TabSkillUp).OnValueChanged();
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_SkillUp).AddLink(NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_TabSkill + 5 * index)));
            if (NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_SkillUp) != null)
                NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_SkillUp).OnValueChanged();
            // The equipment tab badge links to the slot one past TabSkill within the same
            // five-slot block of this hero.
            NoticeManager.instance.GetNotice(eNoticeLocation.PopupHeroInfo_Hero_TabEquipment).AddLink(NoticeManager.instance.GetNotice((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_TabSkill + 1 + 5 * index)));
            NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_TabEquipment).OnValueChanged();

            // Hides the selected hero's own list badge while it is shown; the enable near the top
            // of the next call restores it.
            NoticeManager.instance.GetObject((eNoticeLocation)((int)eNoticeLocation.PopupHeroInfo_Hero_Base + 5 * index)).SetEnable(false);

            // Three layouts: a negative HeroId shows the coming-soon art; an unlocked hero shows
            // the full panels; a locked hero shows the animation and unlock info only. These
            // activations must come before the Update calls below, because those calls test
            // activeSelf.
            if (mLastHeroSelected.HeroId < 0)
            {
                EquippedButtonHolder.SetActive(false);
                RightArea.SetActive(false);
                UnlockInfo.SetActive(false);
                CommingSoonInfo.gameObject.SetActive(true);
                HeroAnimation.gameObject.SetActive(false);
                CommingSoonHeroImage.gameObject.SetActive(true);
            }
            else if (HeroesManager.instance.IsHeroUnlocked(mLastHeroSelected.HeroId))
            {
                EquippedButtonHolder.SetActive(true);
                RightArea.SetActive(true);
                UnlockInfo.SetActive(false);
                CommingSoonInfo.gameObject.SetActive(false);
                HeroAnimation.gameObject.SetActive(true);
                CommingSoonHeroImage.gameObject.SetActive(false);
            }
            else
            {
                EquippedButtonHolder.SetActive(false);
                RightArea.SetActive(false);
                UnlockInfo.SetActive(true);
                CommingSoonInfo.gameObject.SetActive(false);
                HeroAnimation.gameObject.SetActive(true);
                CommingSoonHeroImage.gameObject.SetActive(false);

                // Called after UnlockInfo is switched on, since UpdateUnlockInfo returns at once
                // while it is inactive.
                UpdateUnlockInfo();
            }

            HeroName.text = mLastHeroSelected.HeroInfo.Name;
            ElementIcon.sprite = UIGlobalInfo.GetElementSprite(mLastHeroSelected.HeroInfo.CharacterElement);
            // Hides the element icon when no sprite is found for the element.
            ElementIcon.gameObject.SetActive(ElementIcon.sprite != null);
            UpdateDamage();
            UpdateEvol();
            UpdateLeader();
            // true reloads skill sprites, which only change when the hero changes; event-driven
            // refreshes pass false.
            UpdatePassiveSkill(true);
            UpdateActiveSkill(true);
            // Called directly so prices and button states match the new hero without waiting for a
            // gold change.
            OnGoldUpdated();
            
            UpdateEquipment();
            UpdateEquippedItem();
            UpdateHeroAnimation();
        }
        /// <summary>
        /// The chosen tab is made non-interactable and its content shown. Its outline uses the
        /// highlight color and its badge is hidden. Tab i maps to the notice value i steps after
        /// PopupHeroInfo_Hero_TabLevelUp, so the tab order must follow that enum order.
        /// </summary>
        private void OnTabSelected(int index)
        {
            mLastTabIndex = index;
            for (int i = 0; i < TabButton.Length; ++i)
            {
                TabButton[i].interactable = mLastTabIndex == i ? false : true;
                TabHolderObject[i].SetActive(!TabButton[i].interactable);
                TabButtonOutline[i].effectColor = TabButton[i].interactable ? GameDefaultConfig.TabTextNormalColor : GameDefaultConfig.TabTextHighlightColor;
                NoticeManager.instance.GetObject(eNoticeLocation.PopupHeroInfo_Hero_TabLevelUp + i).SetEnable(TabButton[i].interactable);
            }
        }
        #endregion
        #region Update
        /// <summary>
        /// Returns while the popup is inactive. Without HeroStat it only clears the DPS text,
        /// leaving the other stat texts as they were.
        /// </summary>
        private void UpdateDamage()
        {
            if (!gameObject.activeSelf)
                return;

            if (mLastHeroSelected.HeroStat == null)
            {
                LeftDPSText.text = string.Empty;
                return;
            }

            LevelNumText.Parse(mLastHeroSelected.HeroStat.Level);
            LeftDPSText.text = "DPS " + mLastHeroSelected.HeroLogic.GetCurrentDPS().ToDisplayString();
            AttackNumText.text = mLastHeroSelected.HeroStat.Damage.ToShortDisplayString();
            HpNumText.text = mLastHeroSelected.HeroStat.Hp.ToShortDisplayString();

            // Bonus is the gap to the next level: Damage 100 and NextLevelDamage 120 show 20 in
            // short display form.
            LevelUpAttackBonus.Parse((mLastHeroSelected.HeroStat.NextLevelDamage - mLastHeroSelected.HeroStat.Damage).ToShortDisplayString());
            LevelUpHpBonus.Parse((mLastHeroSelected.HeroStat.NextLevelHp - mLastHeroSelected.HeroStat.Hp).ToShortDisplayString());
        }
        /// <summary>
        /// The leader skill is always the first passive of evolution level 0. Its description gets
        /// the skill damage rounded up, so 12.3 becomes 13.
        /// </summary>
        private void UpdateLeader()
        {
            if (!RightArea.activeSelf)
                return;

            var passiveSkill = mLastHeroSelected.HeroInfo.EvolutionLevelInfos[0].PassiveSkills[0];
            LeaderSkillImage.sprite = ResourceManager.Load<Sprite>(passiveSkill.AvatarPath);
            LeaderSkillBonus.text = string.Format(passiveSkill.Description, Mathf.CeilToInt(passiveSkill.Damage.ToFloat()));
            // Once the hero is leader, the button is disabled and greyed, and the state text turns
            // green "active".
            SetLeaderButton.interactable = !mLastHeroSelected.HeroStat.IsLeader;
            SetLeaderButton.targetGraphic.material = SetLeaderButton.interactable ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            LeaderSkillStateText.ChangeText(mLastHeroSelected.HeroStat.IsLeader ? "TXT_ACTIVE" : "TXT_INACTIVE");
            LeaderSkillStateText.GetTextComponent().color = mLastHeroSelected.HeroStat.IsLeader ? Color.green : Color.red;
        }
        /// <summary>
        /// Passive entry 0 is the leader skill, so list entries from 1 map to PassiveSkillObject[i
        /// - 1]. An entry is unlocked once the hero's level reaches its LevelUnlock.
        /// </summary>
        private void UpdatePassiveSkill(bool fullUpdate = false)
        {
            if (!RightArea.activeSelf)
                return;

            List<SkillStat> passiveSkills = mLastHeroSelected.HeroInfo.EvolutionLevelInfos[0].PassiveSkills;
            int passiveSkillCount = passiveSkills.Count - 1;
            bool isUnlocked;
            int maxUnlockedLevel = 0;
            for (int i = 1; i < passiveSkills.Count; ++i)
            {
                int realId = i - 1;
                if (fullUpdate)
                    PassiveSkillObject[realId].PassiveSkillImage.sprite = ResourceManager.Load<Sprite>(passiveSkills[i].AvatarPath);

                isUnlocked = mLastHeroSelected.HeroStat.Level >= passiveSkills[i].LevelUnlock;
                PassiveSkillObject[realId].SkilData = passiveSkills[i];
                PassiveSkillObject[realId].PassiveSkillImage.material = isUnlocked ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
                PassiveSkillObject[realId].PassiveSkillButton.image.material = isUnlocked ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
                PassiveSkillObject[realId].PassiveSkillImage.color = isUnlocked ? Color.white : Color.grey;
                PassiveSkillObject[realId].PassiveSkillButton.image.color = isUnlocked ? Color.white : Color.grey;
                PassiveSkillObject[realId].LockIcon.gameObject.SetActive(!isUnlocked);

                // maxUnlockedLevel keeps the last unlocked list index in loop order, not a count
                // of unlocked skills.
                if (isUnlocked)
                    maxUnlockedLevel = i;
            }

            // Example: 5 entries give passiveSkillCount 4. With entries 1 and 2 unlocked, fill is
            // (2 - 1) * (1 / 3) ≈ 0.33. With none unlocked the result is negative and clamps to 0.
            PassiveUnlockProgress.fillAmount = Mathf.Clamp01((maxUnlockedLevel - 1) * (1.0f / (passiveSkillCount - 1)));
        }
        /// <summary>
        /// The active skill comes from EvolutionLevelInfos at the hero's current evolution level.
        /// Name and sprite load only on a full update; level, description and button text refresh
        /// every call.
        /// </summary>
        private void UpdateActiveSkill(bool fullUpdate = false)
        {
            if (!RightArea.activeSelf)
                return;

            if (fullUpdate)
            {
                ActiveSkillName.text = mLastHeroSelected.HeroInfo.EvolutionLevelInfos[mLastHeroSelected.HeroStat.EvolutionLevel].ActiveSkill.Name;
                ActiveSkillImage.sprite = ResourceManager.Load<Sprite>(mLastHeroSelected.HeroInfo.EvolutionLevelInfos[mLastHeroSelected.HeroStat.EvolutionLevel].ActiveSkill.AvatarPath);
            }

            // Shows the max-level text once SkillLevel[0] reaches the cap for the current
            // evolution level; OnGoldUpdated applies the same comparison to enable the button.
            UpgradeSkillButtonText.ChangeText(mLastHeroSelected.HeroStat.SkillLevel[0] < HeroLogic.EvolMaxActiveSkill(mLastHeroSelected.HeroStat.EvolutionLevel) ? "TXT_UPGRADE" : "TXT_MAX_LEVEL");
            ActiveSkillDescription.ChangeText(mLastHeroSelected.HeroInfo.EvolutionLevelInfos[mLastHeroSelected.HeroStat.EvolutionLevel].ActiveSkill.Description, mLastHeroSelected.HeroInfo.EvolutionLevelInfos[mLastHeroSelected.HeroStat.EvolutionLevel].ActiveSkill.Damage.ToDisplayString());
            ActiveSkillLevel.Parse(mLastHeroSelected.HeroStat.SkillLevel[0]);
        }
        private void UpdateEvol()
        {
            if (!gameObject.activeSelf)
                return;

            // -1 stands for no stats, which greys every star.
            int evol = mLastHeroSelected.HeroStat != null ? mLastHeroSelected.HeroStat.EvolutionLevel : -1;

            // Star i is lit when evol >= i, so evolution level 0 lights one star and level 2
            // lights stars 0 to 2.
            for (int i = 0; i < EvolStar.Length; ++i)
                EvolStar[i].material = evol >= i ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;
            if (mLastHeroSelected.HeroStat == null)
            {
                EvolButton.gameObject.SetActive(false);
                return;
            }
            // Shown only for an unlocked hero below HeroLogic.MaxEvolutionLevel whose EvolveCost
            // is positive.
            EvolButton.gameObject.SetActive(HeroesManager.instance.IsHeroUnlocked(mLastHeroSelected.HeroId)
                                    &&
                                    mLastHeroSelected.HeroStat.EvolutionLevel < HeroLogic.MaxEvolutionLevel
                                    &&
                                    mLastHeroSelected.HeroLogic.EvolveCost > 0);

            if (EvolButton.gameObject.activeSelf)
            {
                var price = mLastHeroSelected.HeroLogic.EvolveCost;
                // With enough pieces only the ready marker shows; otherwise the label reads
                // collected/required, such as "3/10".
                if (price <= mLastHeroSelected.HeroStat.EvolutionPieceCollected)
                {
                    EvolButtonPieceRequire.gameObject.SetActive(false);
                    EvolButtonEnoughPiece.gameObject.SetActive(true);
                }
                else
                {
                    EvolButtonPieceRequire.gameObject.SetActive(true);
                    EvolButtonEnoughPiece.gameObject.SetActive(false);
                    EvolButtonPieceRequire.text = string.Format("{0}/{1}", mLastHeroSelected.HeroStat.EvolutionPieceCollected, price);
                }
            }
        }

        /// <summary>
        /// Refreshes stats and passive lock state without reloading passive sprites.
        /// </summary>
        private void OnLevelUp()
        {
            UpdateDamage();
            UpdatePassiveSkill();
        }
        private void OnSkillUp()
        {
            UpdateActiveSkill();
        }

        /// <summary>
        /// Skips coming-soon and locked heroes, whose RightArea is hidden, as well as an inactive
        /// popup.
        /// </summary>
        private void OnGoldUpdated()
        {
            if (!gameObject.activeSelf || !RightArea.activeSelf)
                return;

            LevelUpPrice.text = mLastHeroSelected.HeroStat.DamageUpgradePrice.ToShortDisplayString();
            LevelUpButton.interactable = GameDataManager.instance.GetCurrentGold() >= mLastHeroSelected.HeroStat.DamageUpgradePrice;
            LevelUpButton.image.material = LevelUpButton.interactable ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;

            // The skill price is computed once and used for both the label and the gold
            // comparison.
            BigInteger price = mLastHeroSelected.HeroStat.GetCurrentSkillPrice();
            ActiveSkillUpPrice.text = price.ToShortDisplayString();
            // The skill button needs both a level below the evolution cap and enough gold; failing
            // either greys it.
            UpgradeSkillButton.interactable = mLastHeroSelected.HeroStat.SkillLevel[0] < HeroLogic.EvolMaxActiveSkill(mLastHeroSelected.HeroStat.EvolutionLevel) && GameDataManager.instance.GetCurrentGold() >= price;
            UpgradeSkillButton.image.material = UpgradeSkillButton.interactable ? null : SingletonMono<UIGlobalInfo>.instance.GreyMaterial;

        }

        /// <summary>
        /// Pages the hero's inventory with EquipButton.Length items per page. The page count is a
        /// ceiling division with a floor of 1: 7 items at 4 per page give 1 + 1 = 2 pages, and 0
        /// items give 1.
        /// </summary>
        private void UpdateEquipment()
        {
            if (!gameObject.activeSelf || !RightArea.activeSelf)
                return;

            List<EquipmentData> totalEquipment = InventoryManager.instance.GetHeroEquipments(mLastHeroSelected.HeroId);
            int perPageEquipment = EquipButton.Length;
            mMaxEquipPage = Mathf.Max(totalEquipment.Count / perPageEquipment + (totalEquipment.Count % perPageEquipment > 0 ? 1 : 0), 1);
            int startId = perPageEquipment * mCurrentEquipPage;
            // When the current page starts past the item count (for example after items were
            // removed), it jumps to the last page. With 0 items that is page 0.
            if (startId >= totalEquipment.Count)
            {
                mCurrentEquipPage = mMaxEquipPage - 1;
                startId = perPageEquipment * mCurrentEquipPage;
            }

            int realId;
            for (int i = 0; i < perPageEquipment; ++i)
            {
                realId = startId + i;
                // Slots past the last item show the default background with every icon hidden.
                if (realId >= totalEquipment.Count)
                {
                    EquipButton[i].OpenPopupButton.image.sprite =ResourceManager.Load<Sprite>(GameDefaultConfig.EquipmentBackgroundDefault);
                    EquipButton[i].EquipmentIcon.gameObject.SetActive(false);
                    EquipButton[i].EquipedIcon.gameObject.SetActive(false);
                    EquipButton[i].NoticeIcon.gameObject.SetActive(false);
                }
                else
                {
                    EquipmentData data = totalEquipment[realId];
                    EquipButton[i].ItemId = data.ItemId;
                    EquipButton[i].EquipmentIcon.gameObject.SetActive(true);
                    // The equipped mark shows when this hero wears the item, and the notice icon
                    // while the item is unviewed. The background is chosen by indexing
                    // EquipmentBackgroundRarity with template.Type.
                    EquipButton[i].EquipedIcon.gameObject.SetActive(mLastHeroSelected.HeroStat.IsEquiped(data.ItemId));
                    EquipButton[i].NoticeIcon.gameObject.SetActive(!data.IsViewed);
                    EquipmentTemplate template = ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(data.TemplateId);
                    EquipButton[i].EquipmentIcon.sprite = ResourceManager.Load<Sprite>(template.ImagePath);
                    EquipButton[i].OpenPopupButton.image.sprite = ResourceManager.Load<Sprite>(GameDefaultConfig.EquipmentBackgroundRarity[template.Type]);
                }
            }

            // The label is one-based: page index 1 of 2 displays "2/2".
            EquipmentPageText.text = string.Format("{0}/{1}", mCurrentEquipPage + 1, mMaxEquipPage);
            PreviosEquipPageButton.gameObject.SetActive(mCurrentEquipPage > 0);
            NextEquipPageButton.gameObject.SetActive(mCurrentEquipPage + 1 < mMaxEquipPage);
        }

        /// <summary>
        /// Fills the five left-hand slots, so EquippedButton needs at least five entries. Slots at
        /// or past EquipSlot are locked; unlocked slots take EquipedItems in order. Example:
        /// EquipSlot 3 with two items gives slots 0 and 1 filled, 2 empty, and 3 and 4 locked.
        /// </summary>
        private void UpdateEquippedItem()
        {
            if (!EquippedButtonHolder.activeSelf)
                return;

            List<int> equippedId = mLastHeroSelected.HeroStat.EquipedItems;
            for (int i = 0; i < 5; ++i)
            {
                // The HeroId is written to every slot, locked ones included, before the slot's
                // state is decided.
                EquippedButton[i].HeroId = mLastHeroSelected.HeroId;
                if (i >= mLastHeroSelected.HeroStat.EquipSlot)
                {
                    EquippedButton[i].EquipmentIcon.gameObject.SetActive(false);
                    EquippedButton[i].LockIcon.gameObject.SetActive(true);
                    EquippedButton[i].OpenPopupButton.image.sprite = ResourceManager.Load<Sprite>(GameDefaultConfig.EquipmentBackgroundDefault);
                }
                else
                {
                    EquippedButton[i].LockIcon.gameObject.SetActive(false);
                    if (i >= equippedId.Count)
                    {
                        EquippedButton[i].EquipmentIcon.gameObject.SetActive(false);
                        EquippedButton[i].OpenPopupButton.image.sprite = ResourceManager.Load<Sprite>(GameDefaultConfig.EquipmentBackgroundDefault);
                    }
                    else
                    {
                        EquippedButton[i].EquipmentIcon.gameObject.SetActive(true);
                        EquipmentData data = InventoryManager.instance.GetEquipemt(equippedId[i]);
                        EquipmentTemplate template = ConfigManager.instance.mConfigEquipmentTemplate.GetConfig(data.TemplateId);
                        EquippedButton[i].ItemId = data.ItemId;
                        EquippedButton[i].EquipmentIcon.sprite = ResourceManager.Load<Sprite>(template.ImagePath);
                        EquippedButton[i].OpenPopupButton.image.sprite = ResourceManager.Load<Sprite>(GameDefaultConfig.EquipmentBackgroundRarity[template.Type]);
                    }
                }
            }

        }
        /// <summary>
        /// Skipped for coming-soon heroes, whose animation object is hidden; otherwise the
        /// animation is picked by hero name and evolution level.
        /// </summary>
        private void UpdateHeroAnimation()
        {
            if (!HeroAnimation.gameObject.activeSelf)
                return;
            UIGlobalInfo.UpdateUIHeroAnimation(HeroAnimation, mLastHeroSelected.HeroInfo.Name, mLastHeroSelected.HeroStat.EvolutionLevel);
        }
        /// <summary>
        /// Opens the evolution popup through the popup manager by name and hands it the current
        /// hero's logic. Any redraw afterwards comes from the hero's EventOnEvol subscriptions.
        /// </summary>
        private void OnEvolButtonPressed()
        {
            HeroLogic heroLogic = mLastHeroSelected.HeroLogic;
            PopupEvolution popup = SingletonMono<PopUpManager>.instance.PushPopup("PopupEvolution") as PopupEvolution;
            popup.InitUI(heroLogic);
        }

        /// <summary>
        /// An UnlockPrice of zero or less means the hero is unlocked by collecting pieces, and the
        /// text shows the pieces still needed: EvolveCost 30 with 12 collected shows 18. Otherwise
        /// the text gets the hero's StartLevel.
        /// </summary>
        private void UpdateUnlockInfo()
        {
            if (!UnlockInfo.activeSelf)
                return;

            if (mLastHeroSelected.HeroInfo.UnlockPrice <= 0)
            {
                int totalRequire = mLastHeroSelected.HeroLogic.EvolveCost;
                int total = mLastHeroSelected.HeroStat.EvolutionPieceCollected;
                UnlockInfoText.ChangeText("TXT_COLLECT_HERO", totalRequire - total);
            }
            else
            {
                UnlockInfoText.ChangeText("TXT_UNLOCK_HERO", mLastHeroSelected.HeroInfo.StartLevel);
            }
        }
        #endregion
    }
}
