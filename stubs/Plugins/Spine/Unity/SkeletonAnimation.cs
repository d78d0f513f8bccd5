// Stands in for the Spine Unity runtime (namespace Spine.Unity): a SkeletonAnimation component that draws nothing
// and ticks its AnimationState by Time.deltaTime * timeScale; the animation named in _animationName starts on
// Awake. Its length comes from the SkeletonDataAsset's Spine JSON when there is one, else it lasts 1 second.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace Spine.Unity
{
	/// <summary>
	/// Initialize builds the skeleton and state once, on Awake or at the first read of Skeleton or
	/// state. The animation name, loop flag and data asset are read only at that point.
	/// </summary>
	public class SkeletonAnimation : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		[SerializeField]
		private string _animationName;
		public bool loop;
		public float timeScale = 1f;

		private Skeleton mSkeleton;
		private AnimationState mState;

		public Skeleton Skeleton
		{
			get
			{
				Initialize();
				return mSkeleton;
			}
		}

		public AnimationState state
		{
			get
			{
				Initialize();
				return mState;
			}
		}

		private void Initialize()
		{
			if (mState != null)
			{
				return;
			}
			mSkeleton = new Skeleton();
			mState = new AnimationState();
			float duration = skeletonDataAsset != null ? skeletonDataAsset.GetDuration(_animationName) : SkeletonDataAsset.DefaultDuration;
			mState.SetAnimation(_animationName, loop, duration);
		}

		private void Awake()
		{
			Initialize();
		}

		private void Update()
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}

	public class SkeletonDataAsset : ScriptableObject
	{
		internal const float DefaultDuration = 1f;

		public TextAsset skeletonJSON;

		private Dictionary<string, float> mDurations;

		// The duration of an animation is the latest key "time" in its timelines.
		internal float GetDuration(string animationName)
		{
			if (mDurations == null)
			{
				mDurations = new Dictionary<string, float>();
				if (skeletonJSON != null && !string.IsNullOrEmpty(skeletonJSON.text))
				{
					JsonData root = JsonMapper.ToObject(skeletonJSON.text);
					if (root.IsObject && root.ContainsKey("animations") && root["animations"].IsObject)
					{
						foreach (string name in root["animations"].Keys)
						{
							mDurations[name] = LatestTime(root["animations"][name]);
						}
					}
				}
			}
			float duration;
			return animationName != null && mDurations.TryGetValue(animationName, out duration) && duration > 0f ? duration : DefaultDuration;
		}

		private static float LatestTime(JsonData data)
		{
			float latest = 0f;
			if (data.IsObject)
			{
				foreach (string key in data.Keys)
				{
					JsonData value = data[key];
					if (key == "time" && (value.IsDouble || value.IsInt || value.IsLong))
					{
						latest = Math.Max(latest, value.IsDouble ? (float)(double)value : value.IsInt ? (int)value : (float)(long)value);
					}
					else
					{
						latest = Math.Max(latest, LatestTime(value));
					}
				}
			}
			else if (data.IsArray)
			{
				for (int i = 0; i < data.Count; i++)
				{
					latest = Math.Max(latest, LatestTime(data[i]));
				}
			}
			return latest;
		}
	}

	public class MeshGenerator
	{
	}

	public static class SkeletonExtensions
	{
		public static Color GetColor(this Skeleton skeleton)
		{
			return new Color(skeleton.R, skeleton.G, skeleton.B, skeleton.A);
		}

		public static void SetColor(this Skeleton skeleton, Color color)
		{
			skeleton.R = color.r;
			skeleton.G = color.g;
			skeleton.B = color.b;
			skeleton.A = color.a;
		}
	}
}
