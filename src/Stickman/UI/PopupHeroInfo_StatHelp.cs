/*
 * Help panel listing a hero's damage, crit rate, crit damage and attack speed. Show activates the
 * panel and builds four lines. Each line prints a value and, when the gap to its reference is
 * positive, a green rich-text bonus; otherwise it prints only the value. The close button wired in
 * Start hides the panel.
 */
using AFramework;
using AFramework.UI;
using Stickman.Game;
using Stickman.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class PopupHeroInfo_StatHelp : UIBehaviour
    {
        public Button HelpInfoCloseButton;

        public Text HelpInfoText;

        // Use this for initialization
        void Start()
        {
            HelpInfoCloseButton.onClick.RemoveAllListeners();
            HelpInfoCloseButton.onClick.AddListener(() => gameObject.SetActive(false));
        }

        public void Show(HeroLogic heroLogic)
        {
            gameObject.SetActive(true);

            BigInteger currentDmg = heroLogic.CurrentDamage;
            BigInteger maxDmg = heroLogic.GetNormalDamage().GetValue();
            // This is the gap between the normal damage and the current damage. It is shown as a
            // green +bonus only when the normal damage is higher.
            BigInteger upgradeDmg = maxDmg - currentDmg;
            string dmgString;

            if (upgradeDmg > 0)
            {
                dmgString = string.Format("Dmg: {0}<color=#00FF00>+{1}</color>", currentDmg.ToShortDisplayString(), upgradeDmg.ToShortDisplayString());
            }
            else
            {
                dmgString = string.Format("Dmg: {0}", currentDmg.ToShortDisplayString());
            }

            // Rates are scaled by 100 into percent, and the line shows the base rate plus the
            // bonus. For example, CritChange 0.05 and GetCritRate 0.08 give 5 and 8, a bonus of
            // about 3, printed as "Crit Rate: 5%+3%".
            float baseCritRate = heroLogic.CharacterInfo.CritChange * 100;
            float currentCritRate = heroLogic.GetCritRate() * 100;
            float upgradeCritRate = Utility.NormalizeFloat(currentCritRate - baseCritRate, 1);
            string critRateString;

            if (upgradeCritRate > 0)
            {
                critRateString = string.Format("Crit Rate: {0}%<color=#00FF00>+{1}%</color>", Utility.NormalizeFloat(baseCritRate, 1), upgradeCritRate);
            }
            else
            {
                critRateString = string.Format("Crit Rate: {0}%", Utility.NormalizeFloat(baseCritRate, 1));
            }

            // Same pattern as crit rate, with CharacterInfo.CritDamage as the base and
            // GetCritDMGRate as the current value.
            float baseCritDmg = heroLogic.CharacterInfo.CritDamage * 100;
            float currentCritDmg = heroLogic.GetCritDMGRate() * 100;
            float upgradeCritDmg = Utility.NormalizeFloat(currentCritDmg - baseCritDmg, 1);
            string critDmgString;

            if (upgradeCritDmg > 0)
            {
                critDmgString = string.Format("Crit Dmg: {0}%<color=#00FF00>+{1}%</color>", Utility.NormalizeFloat(baseCritDmg, 1), upgradeCritDmg);
            }
            else
            {
                critDmgString = string.Format("Crit Dmg: {0}%", Utility.NormalizeFloat(baseCritDmg, 1));
            }

            float currentAttackSpeed = heroLogic.CharacterStat.AttackSpeed;
            // The reference is 0.9 times GetNormalAttackSpeed. Unlike the crit lines, this line
            // prints the current speed and shows the gap as "- x". With a current speed of 1.0 and
            // a normal speed of 1.0, the reference is 0.9 and the gap is 0.1.
            float baseAttackSpeed = heroLogic.GetNormalAttackSpeed(currentAttackSpeed) * 0.9f;
            float upgradeAttackSpeed = Utility.NormalizeFloat(currentAttackSpeed - baseAttackSpeed, 2);
            string attackSpeedString;

            if (upgradeAttackSpeed > 0)
            {
                attackSpeedString = string.Format("Atk Speed: {0} <color=#00FF00>- {1}</color>", Utility.NormalizeFloat(currentAttackSpeed, 2), upgradeAttackSpeed);
            }
            else
            {
                attackSpeedString = string.Format("Atk Speed: {0}", Utility.NormalizeFloat(currentAttackSpeed, 2));
            }


            // The four lines are joined with newlines in a fixed order.
            HelpInfoText.text = string.Format("{0}\n{1}\n{2}\n{3}",
                                                    dmgString,
                                                    critRateString,
                                                    critDmgString,
                                                    attackSpeedString);
        }
    }
}
