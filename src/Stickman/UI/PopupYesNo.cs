/*
 * Generic two-button confirmation. Init sets the text and the optional callback; Yes closes and
 * reports true, while No or the back key closes and reports false.
 */
using UnityEngine;

using UnityEngine.UI;

using AFramework;

namespace Stickman.UI
{
	public class PopupYesNo : PopupBase 
	{
		public Button YesButton, NoButton;
		public Text ContentText;

		System.Action<bool> mCallback;

		void Start()
		{
			// Either button may be left unassigned, so a single-button popup can use this class
			// too.
			if (YesButton != null)
            {
                YesButton.onClick.RemoveAllListeners();
                YesButton.onClick.AddListener(OnYesButton);
            }
			
            if (NoButton)
            {
                NoButton.onClick.RemoveAllListeners();
                // No is routed through OnBackKey so the button and the back key behave the same.
                NoButton.onClick.AddListener(OnBackKey);
            }
		}

		public void Init(string text, System.Action<bool> callback = null)
		{
			ContentText.text = text;
			mCallback = callback;
		}

		public void OnYesButton()
		{
			// Closes before the callback so the callback can open another popup.
			OnButtonClose();

			if (mCallback != null)
				mCallback(true);
		}
		
		public override void OnBackKey()
		{
			OnButtonClose();

			if (mCallback != null)
				mCallback(false);
		}
	}
}
