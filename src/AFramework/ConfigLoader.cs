using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace AFramework
{
    /// <summary>
    /// Fills config tables from JSON files: a file is an array of records, [ {field: value, ...} ],
    /// mapped by LitJson onto the record type's public fields and properties. A number fits any
    /// number field (int, long, short, float, double) and a string field; enums are numbers;
    /// nested objects, arrays and lists map onto nested [Serializable] classes, arrays and lists.
    /// A BigInteger field takes a number or a decimal string such as "1.5E+40".
    /// </summary>
    public static class ConfigLoader
    {
        private static bool sImportersAdded;

        /// <summary>
        /// Creates the table when it is null, replaces its records with the file's and calls its
        /// OnDataLoaded. A missing file is logged and leaves the records empty.
        /// </summary>
        public static void LoadDataConfig<T>(ref T table, string assetPath) where T : class, new()
        {
            TextAsset file = ResourceManager.Load<TextAsset>(assetPath);
            if (file == null)
            {
                Debug.LogError("Config file not found: " + assetPath);
            }
            LoadDataConfigFromString(ref table, file != null ? file.text : "[]");
        }

        public static void LoadDataConfigFromString<T>(ref T table, string content) where T : class, new()
        {
            if (table == null)
            {
                table = new T();
            }
            ((IConfigDataTable)table).SetRecords(content);
        }

        internal static List<R> ReadRecords<R>(string json)
        {
            AddImporters();
            return JsonMapper.ToObject<List<R>>(json) ?? new List<R>();
        }

        /// <summary>
        /// LitJson alone reads a whole number only into int and long fields and a decimal only into
        /// double and float ones; these let any JSON number fill any number or string field.
        /// </summary>
        private static void AddImporters()
        {
            if (sImportersAdded)
                return;
            sImportersAdded = true;
            JsonMapper.RegisterImporter<int, string>(value => value.ToString(CultureInfo.InvariantCulture));
            JsonMapper.RegisterImporter<long, string>(value => value.ToString(CultureInfo.InvariantCulture));
            JsonMapper.RegisterImporter<double, string>(value => value.ToString("R", CultureInfo.InvariantCulture));
            JsonMapper.RegisterImporter<long, float>(value => value);
            JsonMapper.RegisterImporter<long, double>(value => value);
            JsonMapper.RegisterImporter<double, int>(value => (int)value);
            JsonMapper.RegisterImporter<double, long>(value => (long)value);
            JsonMapper.RegisterImporter<double, short>(value => (short)value);
        }
    }
}
