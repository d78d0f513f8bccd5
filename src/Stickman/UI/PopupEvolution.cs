/*
 * Shows a hero's evolution stages and an evolve button. InitUI plays each stage's animation in its
 * slot and marks the current stage with an arrow. It then handles the button three ways: at max
 * level it hides the button; with enough pieces it enables the button with an evolve-and-close
 * action; otherwise it disables the button and shows collected versus required pieces.
 */
using UnityEngine;
using AFramework;
using UnityEngine.UI;
using Stickman.Game;

namespace Stickman.UI
{
    public class PopupEvolution : PopupBase
    {
        public PopupEvolution_Hero[] Heroes;

        public Button EvolveButton;
        public Text EvolveText;
        public Text EvolButtonPieceRequire;

        public void InitUI(HeroLogic heroLogic)
        {
            CharacterInfo characterInfo = heroLogic.CharacterInfo;
            int evolutionLevel = heroLogic.CharacterStat.EvolutionLevel;
            // Slots are indexed by evolution stage: slot i animates stage i, and only the slot
            // equal to the current level shows its arrow.
            for (int i = 0; i < Heroes.Length; i++)
            {
                if (Heroes[i].HeroImage != null)
                {
                    UIGlobalInfo.UpdateUIHeroAnimation(Heroes[i].HeroImage, characterInfo.Name, i);
                }
                Heroes[i].ArrowImage.gameObject.SetActive(i == evolutionLevel);
            }

            if (evolutionLevel >= HeroLogic.MaxEvolutionLevel)
            {
                EvolveButton.interactable = false;
                EvolveButton.gameObject.SetActive(false);
            }
            else
            {
                bool isEnough = ((HeroStat)heroLogic.CharacterStat).EvolutionPieceCollected >= heroLogic.EvolveCost;

                EvolveButton.gameObject.SetActive(true);
                EvolveButton.interactable = isEnough;

                if (isEnough)
                {
                    EvolveText.gameObject.SetActive(true);
                    EvolButtonPieceRequire.gameObject.SetActive(false);
                    // The listener is replaced on each InitUI call, so the click always evolves
                    // the hero passed in most recently.
                    EvolveButton.onClick.RemoveAllListeners();
                    EvolveButton.onClick.AddListener(() =>
                    {
                        heroLogic.Evolve(null);

                        OnButtonClose();
                    });
                }
                else
                {
                    EvolveText.gameObject.SetActive(false);
                    EvolButtonPieceRequire.gameObject.SetActive(true);
                    // For example, 3 pieces collected against a cost of 10 reads "3/10".
                    EvolButtonPieceRequire.text = string.Format("{0}/{1}", ((HeroStat)heroLogic.CharacterStat).EvolutionPieceCollected, heroLogic.EvolveCost);
                }
            }
        }
    }
}
