// Stand-in for Unity's prefab loading: builds a GameObject template from a view file (.prefab JSON, format in DESIGN.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		class Context
		{
			public string Path;
			public GameObject Root;
			public bool Ui;
			public readonly List<KeyValuePair<Component, JsonObject>> Fields = new List<KeyValuePair<Component, JsonObject>>();
			public readonly List<KeyValuePair<Component, HashSet<string>>> Set = new List<KeyValuePair<Component, HashSet<string>>>();
		}

		internal static Type FindType(string fullName)
		{
			lock (sTypes)
			{
				if (sTypes.TryGetValue(fullName, out Type t)) return t;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = a.GetType(fullName, false);
					if (t != null) break;
				}
				if (t != null) sTypes[fullName] = t;
				return t;
			}
		}

		static bool IsUiType(Type t)
		{
			string ns = t.Namespace ?? "";
			return t == typeof(RectTransform) || ns == "UnityEngine.UI" || ns == "UnityEngine.EventSystems" || t.Name.StartsWith("Canvas");
		}

		static bool HasUi(JsonObject node)
		{
			if (node["components"] is JsonObject comps)
				foreach (var kv in comps)
				{
					Type t = FindType(kv.Key);
					if (t != null && IsUiType(t)) return true;
				}
			if (node["children"] is JsonArray children)
				foreach (JsonNode c in children)
					if (c is JsonObject co && HasUi(co)) return true;
			return false;
		}

		internal static GameObject Build(string json, string path)
		{
			JsonObject root = JsonNode.Parse(json, null, AssetLoader.JsonOptions) as JsonObject;
			if (root == null) throw new FormatException("a view must be a JSON object");
			Context ctx = new Context { Path = path, Ui = HasUi(root) };
			ctx.Root = CreateNode(root, null, ctx);
			foreach (var kv in ctx.Fields)
				ctx.Set.Add(new KeyValuePair<Component, HashSet<string>>(kv.Key, SetMembers(kv.Key, kv.Value, ctx)));
			foreach (var kv in ctx.Set)
			{
				if (Serial.IsEngine(kv.Key.GetType())) continue;
				FillBlanks(kv.Key, kv.Value, ctx);
				Serial.FillEmpty(kv.Key);
			}
			return ctx.Root;
		}

		static GameObject CreateNode(JsonObject node, Transform parent, Context ctx)
		{
			GameObject go = new GameObject((string)node["name"] ?? "GameObject", true);
			if (ctx.Ui) go.AddComponentInternal(typeof(RectTransform));
			if (parent != null)
			{
				go.mTransform.mParent = parent;
				parent.mChildren.Add(go.mTransform);
			}
			if (node["active"] != null) go.mActiveSelf = node["active"].GetValue<bool>();
			if (node["components"] is JsonObject comps)
			{
				foreach (var kv in comps)
				{
					Type t = FindType(kv.Key);
					if (t == null || !typeof(Component).IsAssignableFrom(t))
					{
						EngineLoop.Report("View " + ctx.Path + ": unknown component type " + kv.Key);
						continue;
					}
					Component existing = go.GetComponent(t);
					Component c = typeof(Transform).IsAssignableFrom(t) ? go.AddComponentInternal(t) : (existing != null && existing.GetType() == t ? existing : AddWithRequired(go, t));
					if (kv.Value is JsonObject fields) ctx.Fields.Add(new KeyValuePair<Component, JsonObject>(c, fields));
				}
			}
			if (node["children"] is JsonArray children)
				foreach (JsonNode child in children)
					if (child is JsonObject co) CreateNode(co, go.mTransform, ctx);
			return go;
		}

		static Component AddWithRequired(GameObject go, Type t)
		{
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(rc.m_Type0) == null) AddWithRequired(go, rc.m_Type0);
			return go.AddComponentInternal(t);
		}

		// Sets fields (any visibility) or settable properties named in the view; returns the names set.
		static HashSet<string> SetMembers(object target, JsonObject values, Context ctx)
		{
			HashSet<string> names = new HashSet<string>();
			Type type = target.GetType();
			foreach (var kv in values)
			{
				names.Add(kv.Key);
				MemberInfo m = FindMember(type, kv.Key);
				try
				{
					if (m is FieldInfo f) f.SetValue(target, Convert(kv.Value, f.FieldType, f.GetValue(target), ctx));
					else if (m is PropertyInfo p) p.SetValue(target, Convert(kv.Value, p.PropertyType, p.CanRead ? p.GetValue(target) : null, ctx));
					else EngineLoop.Report("View " + ctx.Path + ": " + type.FullName + " has no field " + kv.Key);
				}
				catch (Exception e)
				{
					EngineLoop.Report("View " + ctx.Path + ": cannot set " + type.FullName + "." + kv.Key + ": " + (e.InnerException ?? e).Message);
				}
			}
			return names;
		}

		static MemberInfo FindMember(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Members);
				if (f != null && !f.IsInitOnly && !f.IsLiteral) return f;
				PropertyInfo p = t.GetProperty(name, Members);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static object Convert(JsonNode n, Type t, object current, Context ctx)
		{
			if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return JsonUtility.Scalar(n, t);
			if (typeof(Object).IsAssignableFrom(t)) return Reference(n, t, ctx);
			if (t == typeof(Color) && n.GetValueKind() == JsonValueKind.String)
			{
				string hex = n.GetValue<string>().TrimStart('#');
				uint v = uint.Parse(hex, NumberStyles.HexNumber);
				if (hex.Length <= 6) v = (v << 8) | 0xFF;
				return new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
			}
			Type elem = Serial.ElementType(t);
			if (elem != null)
			{
				JsonArray arr = n as JsonArray ?? new JsonArray(n.DeepClone());
				IList list = t.IsArray ? Array.CreateInstance(elem, arr.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < arr.Count; i++)
				{
					object item = Convert(arr[i], elem, null, ctx);
					if (t.IsArray) list[i] = item;
					else list.Add(item);
				}
				return list;
			}
			if (typeof(IDictionary).IsAssignableFrom(t) && n is JsonObject map)
			{
				IDictionary dict = (IDictionary)(current ?? Activator.CreateInstance(t, true));
				Type[] args = t.IsGenericType ? t.GetGenericArguments() : GenericArgs(t);
				foreach (var kv in map)
					dict[JsonUtility.Scalar(JsonValue.Create(kv.Key), args[0])] = Convert(kv.Value, args[1], null, ctx);
				return dict;
			}
			object target = (t.IsValueType ? current : null) ?? Serial.NewInstance(t);
			if (n is JsonArray values)
			{
				// A struct written as an array: its fields in order, e.g. [x, y, z] or [r, g, b, a].
				FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				for (int i = 0; i < values.Count && i < fields.Length; i++)
					fields[i].SetValue(target, Convert(values[i], fields[i].FieldType, null, ctx));
				return target;
			}
			if (n is JsonObject obj)
			{
				SetMembers(target, obj, ctx);
				if (!Serial.IsEngine(t)) Serial.FillEmpty(target);
				return target;
			}
			return current;
		}

		static Type[] GenericArgs(Type t)
		{
			for (Type b = t; b != null; b = b.BaseType)
				if (b.IsGenericType && b.GetGenericArguments().Length == 2) return b.GetGenericArguments();
			return new[] { typeof(string), typeof(object) };
		}

		// A string for an engine object: an asset path ("Assets/...") or a path inside this view ("" is the root).
		static object Reference(JsonNode n, Type t, Context ctx)
		{
			if (n.GetValueKind() != JsonValueKind.String)
			{
				EngineLoop.Report("View " + ctx.Path + ": a reference must be a path string");
				return null;
			}
			string path = n.GetValue<string>();
			if (path.StartsWith("Assets/", StringComparison.OrdinalIgnoreCase))
			{
				Object asset = AssetLoader.Load(path, t);
				if (asset == null) EngineLoop.Report("View " + ctx.Path + ": missing asset " + path);
				return asset;
			}
			Transform target = path.Length == 0 ? ctx.Root.mTransform : ctx.Root.mTransform.Find(path.Trim('/'));
			if (target == null)
			{
				EngineLoop.Report("View " + ctx.Path + ": no object at " + path);
				return null;
			}
			if (t == typeof(GameObject) || t == typeof(Object)) return target.mGameObject;
			if (t.IsInstanceOfType(target)) return target;
			Component c = target.mGameObject.GetComponent(t);
			// A missing engine component at the path is added here, where Unity would leave the
			// reference null.
			if (c == null && Serial.IsEngine(t) && !t.IsAbstract && typeof(Component).IsAssignableFrom(t))
				c = AddWithRequired(target.mGameObject, t);
			if (c == null) EngineLoop.Report("View " + ctx.Path + ": no " + t.Name + " at " + path);
			return c;
		}

		// An unset scene-object field (GameObject, Transform or engine component) gets a blank child named after the field.
		static void FillBlanks(Component comp, HashSet<string> set, Context ctx)
		{
			foreach (FieldInfo f in Serial.SerializedFields(comp.GetType()))
			{
				Type t = f.FieldType;
				bool blank = t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform)
					|| (typeof(Component).IsAssignableFrom(t) && Serial.IsEngine(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour));
				// Unity leaves an unassigned reference field null. This loader instead gives it a
				// new child named after the field.
				if (!blank || set.Contains(f.Name) || Serial.IsEngine(f.DeclaringType) || f.GetValue(comp) as Object != null) continue;
				GameObject child = new GameObject(f.Name, true);
				if (ctx.Ui || IsUiType(t)) child.AddComponentInternal(typeof(RectTransform));
				child.mTransform.mParent = comp.mGameObject.mTransform;
				comp.mGameObject.mTransform.mChildren.Add(child.mTransform);
				object value;
				if (t == typeof(GameObject)) value = child;
				else if (typeof(Transform).IsAssignableFrom(t)) value = child.mTransform;
				else value = AddWithRequired(child, t);
				f.SetValue(comp, value);
			}
		}
	}
}
