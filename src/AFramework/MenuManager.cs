/*
 * Loads menu prefabs by name from DefaultDataPath through ResourceManager, caches each prefab, and
 * creates instances under UIManager's menu group. BaseMenu is the component expected on a menu
 * prefab's root. Its Init and Show do nothing unless a subclass overrides them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AFramework
{
    public class BaseMenu : MonoBehaviour
    {
        public virtual void Init()
        {

        }

        public virtual void Show(bool _isShow)
        {

        }
    }

    public class MenuManager : SingletonMono<MenuManager>
    {
        public string DefaultDataPath;

        BaseMenu mCurrentMenu;

        Dictionary<string, GameObject> mPreLoad = new Dictionary<string, GameObject>();

        void Awake()
        {
            if (transform.parent == null)
                DontDestroyOnLoad(this);
        }

        public void PreLoad(string menuName)
        {
            // Each name is loaded at most once, and later requests reuse the cached prefab.
            if (mPreLoad.ContainsKey(menuName))
                return;

            // For DefaultDataPath "UI/Menus" and the name "Shop", the path is
            // "UI/Menus/Shop.prefab".
            mPreLoad[menuName] = ResourceManager.Load<GameObject>(string.Format("{0}/{1}.prefab", DefaultDataPath, menuName));
        }

        public BaseMenu InstantiateMenu(string menuName)
        {
            if (!mPreLoad.ContainsKey(menuName))
                PreLoad(menuName);

            GameObject instance = Instantiate(mPreLoad[menuName], UIManager.instance.MenuGroup);

            // Returns null if the prefab's root object has no BaseMenu.
            return instance.GetComponent<BaseMenu>();
        }

        public BaseMenu GetCurrentMenu()
        {
            return mCurrentMenu;
        }
    }
}
