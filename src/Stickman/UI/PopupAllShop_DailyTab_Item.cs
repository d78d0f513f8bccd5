/*
 * Holds the UI parts of one daily-tab slot, filled and wired by PopupAllShop_DailyTab.
 */
using UnityEngine;

using UnityEngine.UI;

using AFramework;
using AFramework.UI;

namespace Stickman.UI
{
	public class PopupAllShop_DailyTab_Item : UIBehaviour
	{
		public Text ItemName;
		public Image ItemImage;
		public Button ItemButton;
		public Text ItemButtonText;
		public Text RemainText;

	}
}
