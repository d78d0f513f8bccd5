/*
 * Popup that shows a hero's animation and name with a message on how to unlock it. It shows the
 * unlock price when that is positive, otherwise the evolution pieces still missing. ShowHero must
 * be called first; UpdateUI does nothing until a hero is set.
 */
using UnityEngine;

using UnityEngine.UI;

using AFramework;

using Stickman.Game;

namespace Stickman.UI
{
	public class PopupUnlockHero : PopupBase
	{
		public Animator HeroImage;
		public Text HeroNameText;
		public LocalizedText UnlockText;
		
		HeroLogic mHero;
		
		public void ShowHero(HeroLogic hero)
		{
			mHero = hero;
			
			UIGlobalInfo.UpdateUIHeroAnimation(HeroImage, mHero.CharacterInfo.Name, mHero.CharacterStat.EvolutionLevel);
			HeroNameText.text = mHero.CharacterInfo.Name;
			UpdateUI();
		}
		
		void OnAdsAvailable(bool available)
		{
			UpdateUI();
		}
		
		void UpdateUI()
		{
			if (mHero == null)
				return;
			if (mHero.CharacterInfo.UnlockPrice > 0)
				UnlockText.ChangeText("TXT_UNLOCK_HERO", mHero.CharacterInfo.UnlockPrice);
			else
			{
				var evolveCost = mHero.EvolveCost;
				// The cast throws InvalidCastException if CharacterStat isn't a HeroStat.
				var pieceCollected = ((HeroStat)mHero.CharacterStat).EvolutionPieceCollected;
				// Example: EvolveCost 10 with 4 pieces collected shows 6.
				UnlockText.ChangeText("TXT_COLLECT_HERO", evolveCost - pieceCollected);
			}
		}
	}
}
