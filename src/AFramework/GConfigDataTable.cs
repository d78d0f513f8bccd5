using System;
using System.Collections.Generic;
using System.Reflection;

namespace AFramework
{
    internal interface IConfigDataTable
    {
        void SetRecords(string json);
    }

    /// <summary>
    /// A config table: the records of one JSON file and indexes over their fields. Subclasses
    /// build their indexes in OnDataLoaded.
    /// </summary>
    public class GConfigDataTable<T> : IConfigDataTable where T : class
    {
        public List<T> records = new List<T>();

        private string mTableName;
        /// <summary>
        /// Field name to a Dictionary of key to the records having it.
        /// </summary>
        private Dictionary<string, object> mIndexes = new Dictionary<string, object>();

        public GConfigDataTable(string tableName)
        {
            mTableName = tableName;
        }

        void IConfigDataTable.SetRecords(string json)
        {
            records = ConfigLoader.ReadRecords<T>(json);
            mIndexes.Clear();
            OnDataLoaded();
        }

        protected virtual void OnDataLoaded()
        {
        }

        /// <summary>
        /// Indexes the records by a public field or property; K must be that member's type.
        /// Records whose value is null are left out.
        /// </summary>
        protected void RebuildIndexField<K>(string field)
        {
            Func<T, object> read = GetReader(field);
            Dictionary<K, List<T>> index = new Dictionary<K, List<T>>();
            foreach (T record in records)
            {
                object value = read(record);
                if (value == null)
                    continue;
                K key = (K)value;
                List<T> list;
                if (!index.TryGetValue(key, out list))
                {
                    list = new List<T>();
                    index[key] = list;
                }
                list.Add(record);
            }
            mIndexes[field] = index;
        }

        /// <summary>
        /// The first record with this key, or null.
        /// </summary>
        protected T FindRecordByIndex<K>(string field, K key)
        {
            List<T> list = FindList(field, key);
            return list != null ? list[0] : null;
        }

        /// <summary>
        /// Every record with this key, in file order; empty when none.
        /// </summary>
        protected List<T> FindRecordsByIndex<K>(string field, K key)
        {
            return FindList(field, key) ?? new List<T>();
        }

        private List<T> FindList<K>(string field, K key)
        {
            object index;
            if (!mIndexes.TryGetValue(field, out index))
            {
                throw new InvalidOperationException(mTableName + " has no index on " + field);
            }
            List<T> list;
            return ((Dictionary<K, List<T>>)index).TryGetValue(key, out list) ? list : null;
        }

        private static Func<T, object> GetReader(string name)
        {
            FieldInfo field = typeof(T).GetField(name);
            if (field != null)
                return record => field.GetValue(record);
            PropertyInfo property = typeof(T).GetProperty(name);
            if (property != null)
                return record => property.GetValue(record, null);
            throw new ArgumentException(typeof(T).Name + " has no field " + name);
        }
    }
}
