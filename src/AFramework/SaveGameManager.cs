using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// A holder of one saved part: GetData gives the object to save, SetData gets its saved JSON
    /// ("" when there is none) and RegisterSaveData hands itself to the SaveGameManager.
    /// </summary>
    public interface ISaveData
    {
        object GetData();
        void SetData(string data);
        void RegisterSaveData();
    }

    /// <summary>
    /// Keeps each registered part in its own file, "key.json" under the save folder. Mandatory and
    /// optional parts are loaded and saved as two groups.
    /// </summary>
    public class SaveGameManager : Singleton<SaveGameManager>
    {
        private Dictionary<string, ISaveData> mMandatory = new Dictionary<string, ISaveData>();
        private Dictionary<string, ISaveData> mOptional = new Dictionary<string, ISaveData>();
        /// <summary>
        /// Set by DeleteAll until the next Load, so the save on quit cannot write the old data back.
        /// </summary>
        private bool mDeleted;

        public void RegisterMandatoryData(string key, ISaveData data)
        {
            mMandatory[key] = data;
        }

        public void RegisterOptionalData(string key, ISaveData data)
        {
            mOptional[key] = data;
        }

        public void Load(bool mandatory, bool optional)
        {
            mDeleted = false;
            if (mandatory)
                LoadGroup(mMandatory);
            if (optional)
                LoadGroup(mOptional);
        }

        /// <summary>
        /// A part whose data is still null (not loaded yet) is skipped, so it keeps its file.
        /// </summary>
        public void Save(bool mandatory, bool optional)
        {
            if (mDeleted)
                return;
            if (mandatory)
                SaveGroup(mMandatory);
            if (optional)
                SaveGroup(mOptional);
        }

        public void DeleteAll()
        {
            foreach (string key in mMandatory.Keys)
                File.Delete(GetFilePath(key));
            foreach (string key in mOptional.Keys)
                File.Delete(GetFilePath(key));
            mDeleted = true;
        }

        private void LoadGroup(Dictionary<string, ISaveData> group)
        {
            foreach (var item in group)
            {
                string path = GetFilePath(item.Key);
                item.Value.SetData(File.Exists(path) ? File.ReadAllText(path) : string.Empty);
            }
        }

        private void SaveGroup(Dictionary<string, ISaveData> group)
        {
            foreach (var item in group)
            {
                object data = item.Value.GetData();
                if (data != null)
                    File.WriteAllText(GetFilePath(item.Key), JsonUtility.ToJson(data));
            }
        }

        private static string GetFilePath(string key)
        {
            return Path.Combine(Utility.GetSavePath(), key + ".json");
        }
    }
}
