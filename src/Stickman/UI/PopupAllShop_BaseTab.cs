/*
 * Common base type that lets PopupAllShop hold every shop tab panel in one array.
 */
using UnityEngine;

using AFramework;
using AFramework.UI;

namespace Stickman.UI
{
	public class PopupAllShop_BaseTab : UIBehaviour
	{

	}
}
