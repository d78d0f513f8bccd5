/*
 * Holds the UI references for one evolution stage slot; PopupEvolution drives its animator and
 * toggles its arrow.
 */
using UnityEngine;
using AFramework;
using AFramework.UI;

using UnityEngine.UI;
using Stickman.Game;

namespace Stickman.UI
{
    public class PopupEvolution_Hero : UIBehaviour
    {
        public Animator     HeroImage;
        public Text         StatText;
        public Text         ActiveSkillText;
        public Text         LeaderSkillText;
        
        public Image ArrowImage;
    }    
}
