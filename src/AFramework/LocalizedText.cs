/*
 * Keeps a UI Text showing the localized string for a key, formatted with arguments when there are
 * any. The key and arguments come from the inspector defaults or from ChangeText. Parse looks the
 * key up through LocalizationManager and writes the result into the Text. While the component is
 * enabled it is subscribed to the manager's language-change event, so the text follows language
 * switches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AFramework
{
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        [SerializeField] public string DefaultKey;
        [SerializeField] public string[] DefaultArgs;

        Text m_text;

        string m_key;
        object[] m_args;

        void Awake()
        {
            // Init may already have run if ChangeText or Parse was called before Awake.
            if (!m_text)
            {
                Init();
            }
        }

        void Init()
        {
            m_text = GetComponent<Text>();
            // A key set through ChangeText before Awake is kept.
            m_key = m_key ?? DefaultKey;
            // Parse assigns its own arguments right after calling Init, so arguments passed before
            // Awake still replace these defaults.
            m_args = DefaultArgs;
        }

        void Start()
        {
            Refresh();
        }

        void OnEnable()
        {
            // Only enabled instances get language updates, so a change made while disabled is
            // shown here.
            LocalizationManager.instance.EventOnLanguageChanged += Refresh;
            Refresh();
        }

        void OnDisable()
        {
            LocalizationManager.instance.EventOnLanguageChanged -= Refresh;
        }

        void Refresh()
        {
            Parse(m_args);
        }

        public void ChangeText(string newKey)
        {
            m_key = newKey;
            // Keeps the stored arguments, so a new key with the same placeholders reuses them.
            Parse(m_args);
        }

        public void ChangeText(string newKey, params object[] newArgs)
        {
            m_key = newKey;
            m_args = newArgs;
            Parse(m_args);
        }

        public void Parse(params object[] args)
        {
            if (!m_text)
            {
                Init();
            }
            // The given arguments replace the stored ones, so later Refresh calls reuse them.
            m_args = args;
            // With no arguments, the value is shown without string.Format, so braces in it stay as
            // written. For example, the value "Level {0}" with arguments {3} shows "Level 3".
            if (args != null && args.Length > 0)
            {
                m_text.text = string.Format(LocalizationManager.instance.GetLocalizedValue(m_key), m_args);
            }
            else
            {
                m_text.text = LocalizationManager.instance.GetLocalizedValue(m_key);
            }
        }

        public Text GetTextComponent()
        {
            return m_text;
        }
    }
}
