// Stand-in for UnityEngine.JsonUtility with Unity's rules: public and [SerializeField] fields of serializable types, no properties or dictionaries, enums as numbers.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	/// <summary>
	/// ToJson writes an object's serialized fields recursively, calling OnBeforeSerialize first.
	/// FromJson and FromJsonOverwrite require the text to be a JSON object, fill only the fields it
	/// contains, then call OnAfterDeserialize. Object references are written as an instanceID and
	/// left unchanged on reading. Nesting deeper than ten levels is written empty and skipped on
	/// reading. Arrays and lists are rebuilt whole, and numbers with a fraction or exponent are
	/// truncated toward zero for integer fields.
	/// </summary>
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions sCompact = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			Type t = obj.GetType();
			if (t.IsPrimitive || obj is string || Serial.ElementType(t) != null) return "{}";
			return WriteObject(obj, 0).ToJsonString(sCompact);
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			object target = Serial.NewInstance(type);
			ReadObject(Parse(json), target, 0);
			return target;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
			if (string.IsNullOrEmpty(json)) return;
			ReadObject(Parse(json), objectToOverwrite, 0);
		}

		static JsonObject Parse(string json)
		{
			JsonNode node;
			try
			{
				node = JsonNode.Parse(json, null, AssetLoader.JsonOptions);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			if (node is JsonObject o) return o;
			throw new ArgumentException("JSON must represent an object type.");
		}

		// Writing
		static JsonObject WriteObject(object obj, int depth)
		{
			if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
			JsonObject o = new JsonObject();
			foreach (FieldInfo f in Serial.SerializedFields(obj.GetType()))
				o[f.Name] = WriteValue(f.GetValue(obj), f.FieldType, depth);
			return o;
		}

		static JsonNode WriteValue(object v, Type t, int depth)
		{
			if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
			if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			switch (Type.GetTypeCode(t))
			{
				case TypeCode.Boolean: return JsonValue.Create((bool)v);
				case TypeCode.Char: return JsonValue.Create((int)(char)v);
				case TypeCode.Single: return JsonValue.Create((float)v);
				case TypeCode.Double: return JsonValue.Create((double)v);
				case TypeCode.UInt64: return JsonValue.Create((ulong)v);
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
					return JsonValue.Create(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			}
			if (typeof(Object).IsAssignableFrom(t))
				return new JsonObject { ["instanceID"] = v is Object o && o != null ? o.GetInstanceID() : 0 };
			Type elem = Serial.ElementType(t);
			if (elem != null)
			{
				JsonArray a = new JsonArray();
				if (v != null)
					foreach (object item in (IEnumerable)v)
						a.Add(WriteValue(item, elem, depth + 1));
				return a;
			}
			if (depth > 10) return new JsonObject();
			return WriteObject(v ?? Serial.NewInstance(t), depth + 1);
		}

		// Reading
		static void ReadObject(JsonObject json, object target, int depth)
		{
			foreach (FieldInfo f in Serial.SerializedFields(target.GetType()))
			{
				if (!json.TryGetPropertyValue(f.Name, out JsonNode n)) continue;
				f.SetValue(target, ReadValue(n, f.FieldType, f.GetValue(target), depth));
			}
			if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
		}

		static object ReadValue(JsonNode n, Type t, object current, int depth)
		{
			if (typeof(Object).IsAssignableFrom(t)) return current;
			if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : current);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return Scalar(n, t);
			Type elem = Serial.ElementType(t);
			if (elem != null)
			{
				if (!(n is JsonArray arr)) return current;
				IList list = t.IsArray ? Array.CreateInstance(elem, arr.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < arr.Count; i++)
				{
					object item = ReadValue(arr[i], elem, null, depth + 1);
					if (t.IsArray) list[i] = item;
					else list.Add(item);
				}
				return list;
			}
			if (!(n is JsonObject obj) || depth > 10) return current;
			object target = current ?? Serial.NewInstance(t);
			ReadObject(obj, target, depth + 1);
			return target;
		}

		// Converts a JSON scalar to a primitive, enum or string; numbers are parsed from their text so long and double stay exact.
		internal static object Scalar(JsonNode n, Type t)
		{
			JsonValueKind kind = n.GetValueKind();
			string raw = kind == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();
			if (t == typeof(string)) return raw;
			if (t == typeof(bool))
			{
				if (kind == JsonValueKind.True || kind == JsonValueKind.False) return kind == JsonValueKind.True;
				return bool.TryParse(raw, out bool b) ? b : raw != "0";
			}
			if (t.IsEnum)
			{
				if (kind == JsonValueKind.Number) return Enum.ToObject(t, long.Parse(raw, CultureInfo.InvariantCulture));
				return Enum.Parse(t, raw, true);
			}
			if (t == typeof(char)) return kind == JsonValueKind.String ? (raw.Length > 0 ? raw[0] : '\0') : (char)int.Parse(raw, CultureInfo.InvariantCulture);
			if (t == typeof(float)) return float.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
			if (t == typeof(double)) return double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
			if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0)
				return Convert.ChangeType(Math.Truncate(double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture)), t, CultureInfo.InvariantCulture);
			if (t == typeof(ulong)) return ulong.Parse(raw, CultureInfo.InvariantCulture);
			return Convert.ChangeType(long.Parse(raw, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
		}
	}
}
