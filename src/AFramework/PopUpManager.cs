using System.Collections.Generic;
using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// Opens popups by name from PopupPath, one instance per name, kept under
    /// UIManager.PopupGroup and reused on later pushes. The last pushed open popup is current.
    /// </summary>
    public class PopUpManager : SingletonMono<PopUpManager>
    {
        private const string PopupPath = "Assets/App/Dlc/HD/UI/PopupPrefabs/";

        private Dictionary<string, PopupBase> mPopups = new Dictionary<string, PopupBase>();
        private List<PopupBase> mStack = new List<PopupBase>();

        /// <summary>
        /// Loads and sets up the popup on its first push (Init once), puts it on top of the stack
        /// and shows it with args. A popup already open just moves to the top.
        /// </summary>
        public PopupBase PushPopup(string name, object[] args = null)
        {
            PopupBase popup;
            if (!mPopups.TryGetValue(name, out popup) || popup == null)
            {
                GameObject prefab = ResourceManager.Load<GameObject>(PopupPath + name + ".prefab");
                if (prefab == null)
                {
                    Debug.LogError("Popup not found: " + name);
                    return null;
                }
                GameObject instance = Instantiate(prefab, UIManager.instance.PopupGroup);
                instance.name = name;
                popup = instance.GetComponent<PopupBase>();
                popup.mPopupName = name;
                mPopups[name] = popup;
                popup.Init();
            }
            mStack.Remove(popup);
            mStack.Add(popup);
            popup.transform.SetAsLastSibling();
            popup.Show(args);
            return popup;
        }

        /// <summary>
        /// Closes the current popup; with backKey it gets the back key instead, as a Cancel.
        /// </summary>
        public void PopPopup(bool backKey)
        {
            PopupBase popup = GetCurrentPopup();
            if (popup == null)
                return;
            if (backKey)
                popup.OnBackKey();
            else
                popup.Close();
        }

        /// <summary>
        /// Pops every open popup, top first.
        /// </summary>
        public void PopAllPopup(bool backKey)
        {
            PopupBase[] open = mStack.ToArray();
            for (int i = open.Length - 1; i >= 0; i--)
            {
                if (open[i] == null)
                    continue;
                if (backKey)
                    open[i].OnBackKey();
                else
                    open[i].Close();
            }
        }

        /// <summary>
        /// The top open popup, or null.
        /// </summary>
        public PopupBase GetCurrentPopup()
        {
            mStack.RemoveAll(popup => popup == null);
            return mStack.Count > 0 ? mStack[mStack.Count - 1] : null;
        }

        /// <summary>
        /// Whether the popup of this name is open, on top or under others.
        /// </summary>
        public bool OnStackPopup(string name)
        {
            return mStack.Exists(popup => popup != null && popup.mPopupName == name);
        }

        internal void RemoveFromStack(PopupBase popup)
        {
            mStack.Remove(popup);
        }
    }
}
