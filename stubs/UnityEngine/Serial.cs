// Stand-in for Unity's serializer rules and Instantiate's deep copy (fields Unity serializes, references remapped to the clones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serial
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> sSerialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> sAll = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly sEngine = typeof(Object).Assembly;

		internal static bool IsEngine(Type t)
		{
			return t.Assembly == sEngine;
		}

		// Types whose own fields are engine bookkeeping, never copied field by field.
		static bool IsBase(Type t)
		{
			return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
				|| t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || typeof(Transform).IsAssignableFrom(t);
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static Type ElementType(Type t)
		{
			return t.IsArray ? t.GetElementType() : (IsList(t) ? t.GetGenericArguments()[0] : null);
		}

		internal static bool IsSerializableClass(Type t)
		{
			return (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && !t.IsAbstract && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(t);
		}

		// Unity's rule for a field type the serializer keeps.
		internal static bool IsSerializableType(Type t, bool allowCollection = true)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			Type e = ElementType(t);
			if (e != null) return allowCollection && (t.IsArray ? t.GetArrayRank() == 1 : true) && IsSerializableType(e, false);
			return IsSerializableClass(t);
		}

		// Public or [SerializeField] instance fields of a serializable type, base class first.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (sSerialized)
			{
				if (sSerialized.TryGetValue(type, out FieldInfo[] found)) return found;
				List<FieldInfo> list = new List<FieldInfo>();
				List<Type> chain = new List<Type>();
				for (Type t = type; t != null && !IsBase(t); t = t.BaseType) chain.Insert(0, t);
				foreach (Type t in chain)
				{
					foreach (FieldInfo f in t.GetFields(Declared))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (!IsSerializableType(f.FieldType)) continue;
						list.Add(f);
					}
				}
				found = list.ToArray();
				sSerialized[type] = found;
				return found;
			}
		}

		// Every instance field below the engine base classes (engine types keep their state in private fields).
		internal static FieldInfo[] AllFields(Type type)
		{
			lock (sAll)
			{
				if (sAll.TryGetValue(type, out FieldInfo[] found)) return found;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && !IsBase(t); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Declared))
						if (!f.IsLiteral) list.Add(f);
				found = list.ToArray();
				sAll[type] = found;
				return found;
			}
		}

		// Fields a clone copies: all for engine-declared fields (except listeners and dictionaries), Unity's serialized ones otherwise.
		static IEnumerable<FieldInfo> CopiedFields(Type type)
		{
			FieldInfo[] serialized = SerializedFields(type);
			foreach (FieldInfo f in AllFields(type))
			{
				if (IsEngine(f.DeclaringType))
				{
					Type ft = f.FieldType;
					Type e = ElementType(ft);
					if (typeof(Delegate).IsAssignableFrom(ft) || (e != null && typeof(Delegate).IsAssignableFrom(e))) continue;
					if (e == null && ft.IsGenericType && typeof(IEnumerable).IsAssignableFrom(ft) && !typeof(IDictionary).IsAssignableFrom(ft)) continue;
					yield return f;
				}
				else if (Array.IndexOf(serialized, f) >= 0)
				{
					yield return f;
				}
			}
		}

		internal static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// Copies a value for a clone: engine objects inside the cloned tree are remapped, collections and serializable classes are copied.
		internal static object Copy(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			if (v == null)
			{
				if (depth < 7 && declared != null && !IsEngine(declared)) return EmptyOf(declared);
				return null;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && IsEngine(t))) return v;
			if (v is Object o) return map != null && map.TryGetValue(o, out object m) ? m : o;
			if (depth > 12) return v;
			if (t.IsArray)
			{
				Array src = (Array)v;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				// Null array and list elements stay null here, because no declared type is passed
				// down. Unity gives a null element of a serializable class a new instance.
				for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), null, map, depth + 1), i);
				return dst;
			}
			if (IsList(t))
			{
				IList src = (IList)v;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object e in src) dst.Add(Copy(e, null, map, depth + 1));
				return dst;
			}
			if (v is IDictionary dict)
			{
				IDictionary dst = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in dict) dst[e.Key] = Copy(e.Value, null, map, depth + 1);
				return dst;
			}
			if (IsSerializableClass(t) || IsEngine(t))
			{
				// The clone takes the runtime type of the value. A derived instance in a field
				// declared as its serializable base class therefore keeps its type and its extra
				// fields. Without SerializeReference, Unity stores such a value as the declared
				// type.
				object dst = NewInstance(t);
				CopyFields(v, dst, map, depth + 1);
				return dst;
			}
			return v;
		}

		// Unity never leaves a serialized class, array or list field null.
		static object EmptyOf(Type t)
		{
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (t.IsClass && IsSerializableClass(t)) return NewInstance(t);
			return null;
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in CopiedFields(src.GetType()))
			{
				bool serialized = !IsEngine(f.DeclaringType);
				f.SetValue(dst, Copy(f.GetValue(src), serialized ? f.FieldType : null, map, depth));
			}
		}

		// Gives every null serialized class/array/list field of a component its empty value, as Unity's loading does.
		internal static void FillEmpty(object target, int depth = 0)
		{
			if (depth >= 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (IsEngine(f.DeclaringType) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
				object v = f.GetValue(target);
				if (v == null)
				{
					v = EmptyOf(f.FieldType);
					if (v == null) continue;
					f.SetValue(target, v);
				}
				if (v.GetType().IsClass && IsSerializableClass(v.GetType())) FillEmpty(v, depth + 1);
			}
		}
	}

	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.mGameObject;
			if (srcGo == null)
			{
				Object copy = (Object)Serial.NewInstance(original.GetType());
				Serial.CopyFields(original, copy, null, 0);
				copy.mName = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CreateTree(srcGo, null, map, pairs);
			foreach (var p in pairs)
			{
				Serial.CopyFields(p.Key, p.Value, map, 0);
				if (p.Key is Behaviour sb) ((Behaviour)p.Value).mEnabled = sb.mEnabled;
			}
			root.mName = srcGo.mName + "(Clone)";
			Transform rt = root.mTransform;
			if (parent != null)
			{
				rt.mParent = parent;
				parent.mChildren.Add(rt);
			}
			if (parent == null || worldStays)
			{
				rt.position = srcGo.mTransform.position;
				rt.rotation = srcGo.mTransform.rotation;
			}
			if (position.HasValue) rt.position = position.Value;
			if (rotation.HasValue) rt.rotation = rotation.Value;
			if (root.activeInHierarchy) EngineLoop.Activate(root);
			if (original is Component c) return (Object)map[c];
			return root;
		}

		static GameObject CreateTree(GameObject s, Transform parentClone, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject g = new GameObject(s.mName, false);
			if (s.mTransform is RectTransform) g.AddComponentInternal(typeof(RectTransform));
			g.mActiveSelf = s.mActiveSelf;
			g.tag = s.tag;
			g.mTransform.CopyFrom(s.mTransform);
			if (parentClone != null)
			{
				g.mTransform.mParent = parentClone;
				parentClone.mChildren.Add(g.mTransform);
			}
			map[s] = g;
			map[s.mTransform] = g.mTransform;
			foreach (Component sc in s.mComponents)
			{
				if (sc is Transform || sc.mDestroyed) continue;
				Component nc = (Component)Activator.CreateInstance(sc.GetType(), true);
				g.Attach(nc);
				map[sc] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(sc, nc));
			}
			foreach (Transform child in s.mTransform.mChildren)
				CreateTree(child.mGameObject, g.mTransform, map, pairs);
			return g;
		}
	}
}
