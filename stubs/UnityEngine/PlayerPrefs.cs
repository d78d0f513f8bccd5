// Stand-in for UnityEngine.PlayerPrefs: values read from playerprefs.json (a JSON object) under persistentDataPath.
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary>
	/// The file is parsed once and cached until Reload.
	/// </summary>
	public static class PlayerPrefs
	{
		static JsonObject sValues;

		static JsonObject Values
		{
			get
			{
				if (sValues == null)
				{
					string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
					sValues = (File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null) ?? new JsonObject();
				}
				return sValues;
			}
		}

		internal static void Reload()
		{
			sValues = null;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values[key] is JsonValue v && v.TryGetValue(out int i) ? i : defaultValue;
		}
	}
}
