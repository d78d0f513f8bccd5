using System;
using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// A popup view that PopUpManager loads once and shows again on each push.
    /// </summary>
    public class PopupBase : MonoBehaviour
    {
        /// <summary>
        /// Called once on the next close, then cleared.
        /// </summary>
        public Action OnPopupClose;

        internal string mPopupName;

        protected virtual void Awake()
        {
        }

        /// <summary>
        /// Runs once per instance, after Awake and before the first Show.
        /// </summary>
        public virtual void Init()
        {
        }

        public virtual void Show(object[] args = null)
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Every way of closing ends here: takes the popup off the stack and hides it.
        /// </summary>
        public virtual void Close()
        {
            PopUpManager.instance.RemoveFromStack(this);
            gameObject.SetActive(false);
            if (OnPopupClose != null)
            {
                Action callback = OnPopupClose;
                OnPopupClose = null;
                callback();
            }
        }

        public virtual void OnButtonClose()
        {
            Close();
        }

        public virtual void OnBackKey()
        {
            OnButtonClose();
        }
    }
}
