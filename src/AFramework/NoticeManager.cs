/*
 * Holds one Notice per location, made on first request, and a list of badge components per
 * location. A notice's Value is worked out on each read from its own flag and its children, so
 * nothing is cached; instead every change to a flag or a link calls Changed, which refreshes the
 * badges at that location and then climbs through every parent, so each ancestor's badges read
 * their Value again. Badges add and remove themselves through Register and Unregister.
 */
using System.Collections.Generic;

namespace AFramework
{
    /// <summary>
    /// One on/off notice per location. A notice linked to children is on while it is set or any
    /// child is on; every change refreshes the badges of the notice and of its parents.
    /// </summary>
    public class NoticeManager : Singleton<NoticeManager>
    {
        public class Notice
        {
            private eNoticeLocation mLocation;
            private bool mValue;
            private List<Notice> mChildren = new List<Notice>();
            private List<Notice> mParents = new List<Notice>();

            internal Notice(eNoticeLocation location)
            {
                mLocation = location;
            }

            public bool Value
            {
                // Recurses down through the children, so links must not form a cycle; e.g. own
                // flag off but one grandchild set gives true.
                get { return mValue || mChildren.Exists(child => child.Value); }
                set
                {
                    // Compares only the own flag, so setting an unchanged flag refreshes nothing.
                    if (mValue == value)
                        return;
                    mValue = value;
                    Changed();
                }
            }

            public void AddLink(Notice child)
            {
                if (child == this || mChildren.Contains(child))
                    return;
                mChildren.Add(child);
                // The back-link lets the child's Changed reach this notice and its ancestors.
                child.mParents.Add(this);
                Changed();
            }

            /// <summary>
            /// Drops only the children; the links to this notice's own parents stay.
            /// </summary>
            public void RemoveAllLink()
            {
                foreach (Notice child in mChildren)
                    child.mParents.Remove(this);
                mChildren.Clear();
                Changed();
            }

            private void Changed()
            {
                NoticeManager.instance.Refresh(mLocation);
                foreach (Notice parent in mParents)
                    parent.Changed();
            }
        }

        private Dictionary<eNoticeLocation, Notice> mNotices = new Dictionary<eNoticeLocation, Notice>();
        private Dictionary<eNoticeLocation, List<NoticeObject>> mObjects = new Dictionary<eNoticeLocation, List<NoticeObject>>();

        /// <summary>
        /// Starts every notice afresh: off and unlinked.
        /// </summary>
        public void Init()
        {
            mNotices.Clear();
        }

        public Notice GetNotice(eNoticeLocation location)
        {
            Notice notice;
            // Reading a location that was never set creates its notice, off and unlinked.
            if (!mNotices.TryGetValue(location, out notice))
            {
                notice = new Notice(location);
                mNotices[location] = notice;
            }
            return notice;
        }

        /// <summary>
        /// The badge last registered for the location that still exists, or null.
        /// </summary>
        public NoticeObject GetObject(eNoticeLocation location)
        {
            List<NoticeObject> list;
            if (!mObjects.TryGetValue(location, out list))
                return null;
            // Destroyed badges compare equal to null and are pruned here; of the rest the last
            // registered wins, e.g. A then B gives B.
            list.RemoveAll(badge => badge == null);
            return list.Count > 0 ? list[list.Count - 1] : null;
        }

        internal void Register(NoticeObject badge)
        {
            List<NoticeObject> list;
            if (!mObjects.TryGetValue(badge.Location, out list))
            {
                list = new List<NoticeObject>();
                mObjects[badge.Location] = list;
            }
            list.Add(badge);
        }

        internal void Unregister(NoticeObject badge)
        {
            List<NoticeObject> list;
            if (mObjects.TryGetValue(badge.Location, out list))
                list.Remove(badge);
        }

        private void Refresh(eNoticeLocation location)
        {
            List<NoticeObject> list;
            if (!mObjects.TryGetValue(location, out list))
                return;
            list.RemoveAll(badge => badge == null);
            // Loops over a copy so a badge that registers or unregisters during OnValueChanged
            // cannot break the enumeration.
            foreach (NoticeObject badge in list.ToArray())
                badge.OnValueChanged();
        }
    }
}
