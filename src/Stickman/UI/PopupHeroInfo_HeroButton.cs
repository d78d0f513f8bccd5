/*
 * Shows one hero's round avatar button, taken from the created hero when HeroesManager has one and
 * from the hero's config otherwise. Awake resolves the hero, sets the starting avatar and
 * subscribes to leader, unlock and evolution events, which OnDestroy removes again. Whenever those
 * events fire, the leader badge, avatar sprite and grey material are refreshed.
 */
using AFramework.UI;
using Stickman.Config;
using Stickman.Game;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupHeroInfo_HeroButton : UIBehaviour
    {
        public int HeroId;
        public Button HeroButton;
        public Image HeroImage;
        public Image NoticeImage;
        public Image NewImage;
        public Image LeaderImage;

        public CharacterInfo HeroInfo;
        public HeroStat HeroStat;
        public HeroLogic HeroLogic;

        // Use this for initialization
        void Awake()
        {
            HeroLogic = HeroesManager.instance.GetCreatedHero(HeroId);
            // Without a created hero, HeroInfo comes from config and HeroStat stays null, so the
            // later null checks cover that case.
            HeroInfo = HeroLogic != null ? HeroLogic.CharacterInfo : ConfigManager.instance.mConfigHeroes.GetConfigHero(HeroId);
            HeroStat = HeroLogic != null ? HeroLogic.CharacterStat as HeroStat : null;

            HeroImage.sprite = ResourceManager.Load<Sprite>(HeroInfo.HeroAvatarPath + "0_Round.png");

            if (HeroLogic != null)
            {
                HeroLogic.EventOnLeaderChanged += UpdateLeaderStatus;
                HeroLogic.EventOnUnlocked += UpdateLockStatus;
                HeroLogic.EventOnEvol += UpdateLockStatus;

                // Called only in this branch because UpdateLockStatus reads
                // HeroLogic.MaxEvolutionLevel and needs a created hero.
                UpdateLockStatus();
            }
            else
            {
                // An uncreated hero keeps the evolution 0 avatar, tinted black, and gets no event
                // updates.
                HeroImage.color = Color.black;;
            }

            UpdateLeaderStatus();
        }

        void OnDestroy()
        {
            // The hero outlives the button.
            if (HeroLogic != null)
            {
                HeroLogic.EventOnLeaderChanged -= UpdateLeaderStatus;
                HeroLogic.EventOnUnlocked -= UpdateLockStatus;
                HeroLogic.EventOnEvol -= UpdateLockStatus;
            }
        }

        private void UpdateLeaderStatus()
        {
            LeaderImage.gameObject.SetActive(HeroLogic != null && HeroLogic.IsLeader());
        }

        private void UpdateLockStatus()
        {
            // The evolution level is clamped to 0..MaxEvolutionLevel and picks the sprite file, so
            // level 2 loads HeroAvatarPath + "2_Round.png". Locked heroes get the shared grey
            // material.
            int evolLevel = Mathf.Clamp(HeroStat != null ? HeroStat.EvolutionLevel : 0, 0, HeroLogic.MaxEvolutionLevel);
            HeroImage.sprite = ResourceManager.Load<Sprite>(HeroInfo.HeroAvatarPath + evolLevel + "_Round.png");
            HeroImage.material = HeroesManager.instance.IsHeroUnlocked(HeroId) ? null : UIGlobalInfo.instance.GreyMaterial;
        }
    }
}
