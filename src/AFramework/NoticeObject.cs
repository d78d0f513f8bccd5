using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// A badge: its object is shown while the notice of Location is on, unless SetEnable(false)
    /// holds it hidden. It registers when it wakes, so its object must start active.
    /// </summary>
    public class NoticeObject : MonoBehaviour
    {
        public eNoticeLocation Location;

        private bool mEnable = true;

        void Awake()
        {
            NoticeManager.instance.Register(this);
            OnValueChanged();
        }

        void OnDestroy()
        {
            NoticeManager.instance.Unregister(this);
        }

        public void SetEnable(bool enable)
        {
            mEnable = enable;
            OnValueChanged();
        }

        public void OnValueChanged()
        {
            gameObject.SetActive(mEnable && NoticeManager.instance.GetNotice(Location).Value);
        }
    }
}
