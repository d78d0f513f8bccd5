/*
 * Holds the parts of one achievement row and draws its progress as a row of node images.
 */
using UnityEngine;
using AFramework.UI;
using UnityEngine.UI;
using Stickman.Config;
using Stickman.Manager;
using AFramework;

namespace Stickman.UI
{
	public class PopupAchievement_Item : UIBehaviour
	{
		public Text	AchievementNameText;
		public	Text ProcessText;
        public Image[] SliderNodes;
        public	Button	ClaimButton;
        public Image RewardImage;
        public	Text	RewardText;

        /// <summary>
        /// Lights every node up to index RoundToInt(f * count) inclusive: with 10 nodes, f = 0.34
        /// gives goal 3 and lights nodes 0 to 3; even f = 0 lights node 0.
        /// </summary>
        public	void	SetFillAmount(float f)
        {
            int goal = Mathf.RoundToInt(f * SliderNodes.Length);

            for (int i = 0; i < SliderNodes.Length; ++i)
            {
                if (i <= goal)
                {
                    SliderNodes[i].sprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/MenuData/Achievement/unitAchievement.png");
                }
                else
                {
                    SliderNodes[i].sprite = ResourceManager.Load<Sprite>("Assets/App/Dlc/HD/Common/UI/Image/MenuData/Achievement/unitAchievement_BG.png");
                }
            }
        }
	}
}
