/*
 * Shows a fairy buff in the first free HUD slot. Start copies the Inspector array into a static
 * field so that the static ActiveFairyBuff can reach it. A call made before Start has run finds
 * the field null.
 */
using UnityEngine;
using AFramework.UI;
using Stickman.Game;
using UnityEngine.UI;

namespace Stickman.UI
{
    public class BattleHUD_BottomLeft : UIBehaviour
    {
        public BattleHUD_FairyBuff[] FairyBuff;
        private static BattleHUD_FairyBuff[] sFairyBuff;

        void Start()
        {
            sFairyBuff = FairyBuff;
        }

        public static void ActiveFairyBuff(string text, PassiveSkill skill)
        {
            for (int i = 0; i < sFairyBuff.Length; i++)
            {
                // If no slot is free, the buff is not shown.
                if (sFairyBuff[i].Free)
                {
                    sFairyBuff[i].Show(text, skill);
                    break;
                }
            }
        }
    }
}
