/*
 * Holds shared UI assets plus static helpers for connectivity checks and hero portrait animators.
 * HasInternetOrShowPopup returns true when online. Otherwise it pushes an OK popup with the
 * localized no-internet text and returns false. UpdateUIHeroAnimation repositions and rescales a
 * UI animator for particular heroes, then loads that hero's UI controller for the clamped
 * evolution level and starts its idle state.
 */
using AFramework;
using Stickman.Game;
using UnityEngine;
using Spine.Unity;

namespace Stickman.UI
{
    public class UIGlobalInfo : SingletonMono<UIGlobalInfo>
    {
        public Material GreyMaterial;
        public SkeletonAnimation UIHeroAnimation;
        public GameObject LevelupEffect;

        public static bool HasInternetOrShowPopup()
        {
            if (Utility.HasInternet())
            {
                return true;
            }
            PopupYesNo p = SingletonMono<PopUpManager>.instance.PushPopup("PopupOk", null) as PopupYesNo;
            p.Init(SingletonMono<LocalizationManager>.instance.GetLocalizedValue("TXT_NOINTERNET"), null);
            return false;
        }

        public static void UpdateUIHeroAnimation(Animator animator, string heroName, int evol)
        {
            RectTransform rect = animator.GetComponent<RectTransform>();
            Vector3 pos = rect.localPosition;
            // X is reset on every call so an earlier hero's offset does not persist. Beerus is
            // shifted left by 32% of the rect width, e.g. width 500 gives x = -160.
            pos.x = 0;
            if (heroName == "Beerus")
            {
                Vector2 size = rect.sizeDelta;
                pos.x = -0.32f * size.x;
            }

            if(heroName == "Buu" && evol == 1)
            {
                // Only Buu at evolution 1 is shrunk; every other case restores unit scale, undoing
                // any earlier shrink.
                animator.transform.localScale = Vector3.one * 0.8f;
            }
            else
            {
                animator.transform.localScale = Vector3.one;
            }

            rect.localPosition = pos;
            // Evolution is clamped to 0..MaxEvolutionLevel before it goes into the asset path, so
            // out-of-range values load the nearest valid controller.
            animator.runtimeAnimatorController = ResourceManager.Load<RuntimeAnimatorController>(string.Format("Assets/App/Dlc/HD/Hero/{0}/Sprite/{1}/Anim/UI_Animator.controller", heroName, Mathf.Clamp(evol, 0, HeroLogic.MaxEvolutionLevel)));
            animator.Play("idle");
        }

        public static Sprite GetElementSprite(eCharacterElement element)
        {
            if (element == eCharacterElement.ECE_NONE)
            {
                return null;
            }

            return null;
        }
    }
}
