using UnityEngine;
using AFramework.UI;
using UnityEngine.UI;
using Stickman.Manager;
using AFramework;

namespace Stickman.UI
{
	/// <summary>
	/// References for one daily-reward cell: reward icon, amount text, claimed check mark and
	/// cooldown label.
	/// </summary>
	public	class	PopupDailyReward_Item	: UIBehaviour
	{
		public Image RewardImage;
		public Text NumText;
		public Image CheckIconImage;
		public	Text	CooldownText;
	}
}
