/*
 * Lets the player slide the battle HUD's lower bar down out of view and back with one button. It
 * also forces the bar back up when the tutorial raises one particular event. The shown state lives
 * in mIsShowUpgradeButtons, and the icon's vertical scale is flipped to match it. The button is
 * disabled while a move tween runs and is re-enabled when the tween completes.
 */
using AFramework;
using AFramework.UI;
using DG.Tweening;
using UnityEngine;

namespace Stickman.UI
{
    public class BattleHUD_Bottom : UIBehaviour
    {
        public GameObject LowerBar;
        public UnityEngine.UI.Button HideBottomBarButton;
        public GameObject HideBottomBarIcon;

        private Vector3 mLowerBarOriginPosition;
        /// <summary>
        /// Starts true because the bar begins at its original position.
        /// </summary>
        private bool mIsShowUpgradeButtons = true;

        void Start()
        {
            // Only tutorial id 3 with the OPEN_POPUP trigger forces the bar back into view.
            SingletonMono<AFramework.TutorialManager>.instance.OnTutorialEvent += (id, trigger) => {
                if (trigger == AFramework.TutorialManager.ETutorialEventTrigger.OPEN_POPUP && id == 3)
                {
                    ForceShowUpgradeButtons();
                }
            };

            // Captured once, before any tween moves the bar. Both show moves target this position,
            // and the hide target is it minus 77 units on y.
            mLowerBarOriginPosition = LowerBar.transform.localPosition;

            HideBottomBarButton.onClick.RemoveAllListeners();
            HideBottomBarButton.onClick.AddListener(() =>
            {
                // Keeping the button disabled until the tween completes stops repeated clicks from
                // starting overlapping 0.2 s moves.
                HideBottomBarButton.interactable = false;
                mIsShowUpgradeButtons = !mIsShowUpgradeButtons;
                Vector3 localScale = HideBottomBarIcon.transform.localScale;
                localScale.y = mIsShowUpgradeButtons ? 1 : -1;
                HideBottomBarIcon.transform.localScale = localScale;
                if (mIsShowUpgradeButtons)
                {
                    LowerBar.transform.DOLocalMove(mLowerBarOriginPosition, 0.2f).OnComplete(() =>
                    {
                        HideBottomBarButton.interactable = true;
                    });
                }
                else
                {
                    LowerBar.transform.DOLocalMove(mLowerBarOriginPosition - new Vector3(0, 77f), 0.2f).OnComplete(() =>
                    {
                        HideBottomBarButton.interactable = true;
                    });
                }
            });
        }

        private void ForceShowUpgradeButtons()
        {
            // If the bar is already shown there is nothing to do, and the button's state is left
            // alone.
            if (mIsShowUpgradeButtons)
                return;

            mIsShowUpgradeButtons = true;
            var scale = HideBottomBarIcon.transform.localScale;
            scale.y = mIsShowUpgradeButtons ? 1 : -1;
            HideBottomBarIcon.transform.localScale = scale;
            // A hide still running would otherwise finish last and leave the bar hidden.
            LowerBar.transform.DOKill();
            // Killing a running hide tween also discards its completion callback, so this shorter
            // 0.1 s move has to re-enable the button itself.
            LowerBar.transform.DOLocalMove(mLowerBarOriginPosition, 0.1f).OnComplete(() =>
            {
                HideBottomBarButton.interactable = true;
            });
        }
    }
}
