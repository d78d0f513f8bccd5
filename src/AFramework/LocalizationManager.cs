/*
 * Keeps one language's table of keys to translated strings, loaded as a ScriptableObject asset
 * from Resources, and looks strings up in it. LoadDefaultText swaps the table and raises
 * EventOnLanguageChanged so that listeners such as LocalizedText re-read their keys.
 * GetLocalizedValue reads from whichever table is currently loaded.
 */
using UnityEngine;
using com.spacepuppy.Collections;
using System;

namespace AFramework
{
    public class LocalizationData : ScriptableObject
    {
        public LocalizationDictionary TextDict = new LocalizationDictionary();

        public void UpdateData(string id, string data)
        {
            TextDict[id] = data;
        }
    }

    /// <summary>
    /// A concrete, non-generic subclass gives Unity's serializer a type it can store in the asset's
    /// field.
    /// </summary>
    [Serializable]
    public class LocalizationDictionary : SerializableDictionaryBase<string, string>
    { }

    public class LocalizationManager : SingletonMono<LocalizationManager>
    {
        public Action EventOnLanguageChanged;

        bool isReady = false;

        LocalizationData localizedText;

        private string mCurrentLanguage = string.Empty;

        private void Awake()
        {
            // DontDestroyOnLoad works only on root objects, so a manager nested under another
            // object stays tied to its scene.
            if (transform.parent == null)
                DontDestroyOnLoad(gameObject);
        }

        public void LoadDefaultText(string languageCode)
        {
            // Asking for the loaded language again does nothing and raises no event. The field
            // starts empty, so the first call with a non-empty code always loads.
            if (mCurrentLanguage == languageCode)
                return;
            mCurrentLanguage = languageCode;

            // For the code "en" this loads Localization/LocalizationData_en from a Resources
            // folder. If no such asset exists, localizedText becomes null and every lookup returns
            // its key.
            localizedText = Resources.Load<LocalizationData>(string.Format("Localization/LocalizationData_{0}", mCurrentLanguage));

            // Set even when the load found no asset.
            isReady = true;

            if (EventOnLanguageChanged != null)
                EventOnLanguageChanged();
        }

        public void AddLocalizedText(string fileName, string languageCode)
        {
            Debug.LogError("TODO");
        }

        /// <summary>
        /// A missing key, or no language loaded, returns the key itself, so untranslated text
        /// shows its key.
        /// </summary>
        public string GetLocalizedValue(string key)
        {
            if (localizedText != null && localizedText.TextDict.ContainsKey(key))
            {
                return localizedText.TextDict[key];
            }

            return key;
        }

        public bool GetIsReady()
        {
            return isReady;
        }
    }
}
