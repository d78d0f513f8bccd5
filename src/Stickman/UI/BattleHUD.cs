/*
 * Battle HUD menu that adds no members of its own to BaseMenu.
 */
using UnityEngine;
using AFramework;

namespace Stickman.UI
{
    public class BattleHUD : BaseMenu
    {

    }
}
