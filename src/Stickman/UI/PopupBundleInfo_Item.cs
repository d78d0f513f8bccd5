/*
 * Holds the hero animator, evolution stars and amount label that PopupBundleInfo fills.
 */
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Stickman.UI
{
	public class PopupBundleInfo_Item : UIBehaviour
	{
		public Animator HeroAnimation;

		public Image[] EvolStar;

		public Text AmountText;
	}
}
