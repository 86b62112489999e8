/*
 * Spawns objects on an interval and moves each along a smoothed path built from listPoints, with
 * speed, scale and color that change with its progress. Spawn either reactivates a finished object
 * made from the same original or creates a new one: from an original, or a plain sphere when none
 * is set. UpdatePositions then moves every active object by path distance rather than by raw
 * parameter. Three keyed timelines, kept ordered from 0 to 1 by FixValues, supply speed, scale and
 * color. Update drives UpdateInternal in play mode, PreWarm runs it ahead in 0.02 s steps, and
 * ClearAll empties the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Lorsavo.LorveVio.Experience
{
	[ExecuteInEditMode]
		public class SpawningPathFollower : MonoBehaviour
	{
		[HideInInspector]
		public bool pathIsLocal = true;

		[HideInInspector]
		public Vector3[] listPoints = new Vector3[] { new Vector3(0,1,1),new Vector3(0,2,2)};

		/// <summary>
		/// When this has entries, each spawn picks one at random and pooled objects are matched by
		/// that index; spawnOriginal is used only when this is empty.
		/// </summary>
		public OriginalItem[] spawnOriginals = new OriginalItem[0];

		public GameObject spawnOriginal;
		public bool orienttopath;

		public float deferedStartTime;
		public float spawnInterval = 1;
		public bool clearOnEnable = true;
		public bool playInEditor;
		public float prewarmTime;
		/// <summary>
		/// Accumulated simulated time, compared against deferedStartTime and timeLastSpawned;
		/// ClearAll sets it back to zero.
		/// </summary>
		float animationTime;
		const int pathCheckPoints = 100;
		const string itemName = "SpawningPathItem";

		/// <summary>
		/// Every spawned object, active or not; inactive entries are handed back out by GetNext
		/// instead of instantiating again.
		/// </summary>
		List<AnimationItem> itsListSpawned = new List<AnimationItem>();
		float timeLastSpawned;

		const float prewarmInterval = 0.02f;

		/// <summary>
		/// Each timeline must start at time 0, end at time 1 and never decrease in between;
		/// FixValues enforces this and the Get...AtTime lookups depend on it.
		/// </summary>
		[HideInInspector]
		public ColorChangeItem[] colorTimeLine = new ColorChangeItem[2];
		[HideInInspector]
		public SpeedChangeItem[] speedTimeLine = new SpeedChangeItem[2];
		[HideInInspector]
		public ScaleChangeItem[] scaleTimeLine = new ScaleChangeItem[2];

		[System.Serializable]
		public class OriginalItem
		{
			public GameObject go;
		}

		/// <summary>
		/// Returns the first inactive pooled item created from the given original index, or null so
		/// Spawn instantiates a fresh object.
		/// </summary>
		private AnimationItem GetNext(int index)
		{
			for (int i = 0; i < itsListSpawned.Count; i++)
			{
				if (!itsListSpawned[i].go.activeSelf && itsListSpawned[i].OriginalsIndex == index)
				{
					return itsListSpawned[i];
				}

			}
			return null;
		}

		/// <summary>
		/// Runs the simulation ahead in fixed steps so the path starts already populated;
		/// prewarmTime 1 means about 50 calls to UpdateInternal with 0.02.
		/// </summary>
		void PreWarm()
		{

			if (prewarmTime <= 0) return;

			for (float t = 0; t < prewarmTime; t += prewarmInterval)
			{
				UpdateInternal(prewarmInterval);
			}

		}

		void Spawn()
		{
			// ClearAll sets timeLastSpawned to float.MinValue, so the first call after a reset
			// spawns at once; after that at most one object spawns per call, even when the
			// interval is shorter than the frame time.
			if (animationTime > timeLastSpawned + spawnInterval)
			{
				timeLastSpawned = animationTime;

				// With an empty spawnOriginals the range is (0, 0), for which Unity returns 0, so
				// all fallback objects share pool index 0.
				int i = UnityEngine.Random.Range(0, spawnOriginals.Length);
				AnimationItem reusableItem = GetNext(i);
				if (reusableItem != null)
				{
					reusableItem.go.SetActive(true);
				}
				else
				{
					GameObject go = null;

					if (spawnOriginals.Length > 0)
					{
						go = GameObject.Instantiate(spawnOriginals[i].go);
					}
					else
						if (spawnOriginal != null)
					{
						go = GameObject.Instantiate(spawnOriginal);
					}
					else
					{
						// The fallback sphere gets a SpawningPathItem so it can take colors, and
						// loses its collider; DestroyImmediate is used outside play mode because
						// Destroy is not allowed there.
						go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
						go.AddComponent<SpawningPathItem>();

						if (Application.isPlaying)
							GameObject.Destroy(go.GetComponent<Collider>());
						else
							GameObject.DestroyImmediate(go.GetComponent<Collider>());
					}

					// DontSave keeps these runtime objects out of the saved scene, and the fixed
					// name is how ClearAll finds them again among the children.
					go.hideFlags = HideFlags.DontSave;
					AnimationItem item = new AnimationItem(go, i);
					go.name = itemName;
					go.transform.parent = transform;
					go.transform.localEulerAngles = Vector3.zero;

					itsListSpawned.Add(item);
				}
			}
		}

		void PathFinished(GameObject theGo)
		{
			theGo.SetActive(false);
		}

		class AnimationItem
		{
			public float time;
			public readonly UnityEngine.GameObject go;
			public readonly SpawningPathItem script;
			public readonly int OriginalsIndex;

			public AnimationItem(GameObject go, int index)
			{
				time = 0;
				this.go = go;
				OriginalsIndex = index;
				script = go.GetComponent<SpawningPathItem>();
			}
		}

		/// <summary>
		/// Sampled path positions: rebuilt on every call outside play mode so editor changes show
		/// at once, but computed only once in play mode.
		/// </summary>
		Vector3[] listPointsInternal;


		void UpdatePositions(float deltaTime)
		{
			if (!Application.isPlaying) listPointsInternal = GetPointsInterpolatedParameterized().ToArray();
			if (listPointsInternal == null) listPointsInternal = GetPointsInterpolatedParameterized().ToArray();

			AnimationItem itemAnimation = null;
			for (int i = 0; i < itsListSpawned.Count; i++)
			{
				if (!itsListSpawned[i].go.activeSelf) continue;

				itemAnimation = itsListSpawned[i];
				float pathLength = 0;
				Vector3 old;
				Vector3 val = Interpolation.GetValueAtTime(listPointsInternal, itemAnimation.time);
				float theSpeed = GetSpeedAtTime(itemAnimation.time);

				// Steps forward by 1/(100 × sample count) in parameter and sums chord lengths
				// until the distance reaches speed × deltaTime or the path ends; for example,
				// speed 2 at 0.02 s needs 0.04 units. The do-while always takes at least one step.
				do
				{
					old = val;
					itemAnimation.time += 1f / (pathCheckPoints * listPointsInternal.Length);
					val = Interpolation.GetValueAtTime(listPointsInternal, itemAnimation.time);
					pathLength += Vector3.Distance(old, val);
				}
				while (itemAnimation.time < 1 && pathLength < theSpeed * deltaTime);

				if (orienttopath)
				{
					// Points the object along its last step, with both ends converted to world
					// space through this transform.
					itemAnimation.go.transform.forward = transform.localToWorldMatrix.MultiplyPoint3x4(val) - transform.localToWorldMatrix.MultiplyPoint3x4(old);
				}

				// Passing the end resets the item's parameter to 0 and deactivates it for reuse,
				// without placing it this frame.
				if (itemAnimation.time > 1)
				{
					itemAnimation.time = 0;
					PathFinished(itemAnimation.go);
				}
				else
					if (float.IsNaN(old.x))
				{
					return;
				}
				else
				{
					// With pathIsLocal the sampled points are treated as local to this object;
					// otherwise they are used directly as world positions.
					if (pathIsLocal)
						itemAnimation.go.transform.localPosition = val;
					else
					{
						itemAnimation.go.transform.position = val;
					}

					itemAnimation.go.transform.localScale = GetScaleAtTime(itemAnimation.time);
					if (itemAnimation.script != null)
						itemAnimation.script.SetColor(GetColorAtTime(itemAnimation.time));
				}
			}
		}

		/// <summary>
		/// Builds the dense point list from listPoints with the centripetal Catmull-Rom helper;
		/// both UpdatePositions and the gizmos read it.
		/// </summary>
		List<Vector3> GetPointsInterpolatedParameterized()
		{
			return Interpolation.InterpolateCatmullParameterized(listPoints, 20, Interpolation.CatmullRomType.Centripetal);
		}

		public class TimeLineItem
		{
			[Range(0, 1)]
			public float time;

		}

		[System.Serializable]
		public class ColorChangeItem : TimeLineItem
		{
			public Color color = Color.white;

			public ColorChangeItem()
			{
			}

			public ColorChangeItem(ColorChangeItem other)
			{
				color = other.color;
				time = other.time;
			}
		}

		[System.Serializable]
		public class SpeedChangeItem : TimeLineItem
		{
			public float speed = 1;

			public SpeedChangeItem()
			{
			}

			public SpeedChangeItem(SpeedChangeItem other)
			{
				speed = other.speed;
				time = other.time;
			}
		}

		[System.Serializable]
		public class ScaleChangeItem : TimeLineItem
		{
			public Vector3 scale = Vector3.one;

			public ScaleChangeItem()
			{
			}
			public ScaleChangeItem(ScaleChangeItem other)
			{
				scale = other.scale;
				time = other.time;
			}
		}

		/// <summary>
		/// Finds the first key whose time exceeds theTime, stopping at the last key, then blends it
		/// with the key before. With keys at 0, 0.5 and 1 and theTime 0.25, the result is i = 1
		/// with factor 0.5. Once key 0 sits at time 0, the clamp keeps i at 1 or more.
		/// </summary>
		Color GetColorAtTime(float theTime)
		{
			theTime = Mathf.Clamp01(theTime);

			int i = 0;
			for (; colorTimeLine[i].time <= theTime; i++)
			{
				if (i + 1 >= colorTimeLine.Length)
					break;
			}

			float t = Mathf.InverseLerp(colorTimeLine[i - 1].time, colorTimeLine[i].time, theTime);
			return Color.Lerp(colorTimeLine[i - 1].color, colorTimeLine[i].color, t);
		}

		/// <summary>
		/// Same key search as GetColorAtTime; the result is a distance per second that
		/// UpdatePositions multiplies by deltaTime.
		/// </summary>
		float GetSpeedAtTime(float theTime)
		{
			theTime = Mathf.Clamp01(theTime);

			int i = 0;
			for (; speedTimeLine[i].time <= theTime; i++)
			{
				if (i + 1 >= speedTimeLine.Length)
					break;
			}

			float t = Mathf.InverseLerp(speedTimeLine[i - 1].time, speedTimeLine[i].time, theTime);
			return Mathf.Lerp(speedTimeLine[i - 1].speed, speedTimeLine[i].speed, t);
		}

		/// <summary>
		/// Same key search again, blending scale vectors.
		/// </summary>
		Vector3 GetScaleAtTime(float theTime)
		{
			theTime = Mathf.Clamp01(theTime);

			int i = 0;
			for (; scaleTimeLine[i].time <= theTime; i++)
			{
				if (i + 1 >= scaleTimeLine.Length)
					break;
			}

			float t = Mathf.InverseLerp(scaleTimeLine[i - 1].time, scaleTimeLine[i].time, theTime);
			return Vector3.Lerp(scaleTimeLine[i - 1].scale, scaleTimeLine[i].scale, t);
		}

		/// <summary>
		/// Ensures at least two non-null keys, pins the first to 0 and the last to 1, then clamps
		/// each middle key between its neighbours in one left-to-right pass. Returns whether
		/// anything changed; for example, times 0, 0.7, 0.4, 1 become 0, 0.4, 0.4, 1.
		/// </summary>
		bool FixTimeLine<T>(ref T[] timeLine) where T : TimeLineItem, new()
		{
			bool hasFixed = false;

			if (timeLine.Length < 2)
			{
				timeLine = new T[2];
				timeLine[0] = new T();
				timeLine[1] = new T();
				hasFixed = true;
			}
			else
			{
				for (int i = 0; i < timeLine.Length; i++)
				{
					if (timeLine[i] == null)
					{
						timeLine[i] = new T();
						hasFixed = true;
					}
				}
			}

			if (timeLine[0].time != 0)
			{
				hasFixed = true;
				timeLine[0].time = 0;
			}

			if (timeLine[timeLine.Length - 1].time != 1)
			{
				hasFixed = true;
				timeLine[timeLine.Length - 1].time = 1;
			}

			for (int i = 1; i < timeLine.Length - 1; i++)
			{
				if (timeLine[i].time < timeLine[i - 1].time)
				{
					timeLine[i].time = timeLine[i - 1].time;
					hasFixed = true;
				}

				if (timeLine[i].time > timeLine[i + 1].time)
				{
					timeLine[i].time = timeLine[i + 1].time;
					hasFixed = true;
				}

			}

			return hasFixed;
		}

		/// <summary>
		/// Destroys only children carrying the spawn name, looping backward because
		/// DestroyImmediate removes children during the loop; it also restarts the clock so the
		/// next Spawn fires at once.
		/// </summary>
		public void ClearAll()
		{
			itsListSpawned.Clear();
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				GameObject go = transform.GetChild(i).gameObject;
				if (go.name == itemName)
				{
					if (Application.isPlaying)
						GameObject.Destroy(go);
					else
						GameObject.DestroyImmediate(go);
				}
			}

			animationTime = 0;
			timeLastSpawned = float.MinValue;
		}

		/// <summary>
		/// Keeps spawnInterval at 0.001 or more and repairs all three timelines; the result reports
		/// whether any field changed.
		/// </summary>
		public bool FixValues()
		{
			bool hasFixed = false;

			if (spawnInterval < 0.001f)
			{
				hasFixed = true;
				spawnInterval = 0.001f;
			}

			if (FixTimeLine(ref colorTimeLine))
				hasFixed = true;
			if (FixTimeLine(ref speedTimeLine))
				hasFixed = true;
			if (FixTimeLine(ref scaleTimeLine))
				hasFixed = true;

			return hasFixed;
		}

		/// <summary>
		/// Restarts and prewarms like Reset, but without running FixValues first.
		/// </summary>
		public void EditorStart()
		{
			ClearAll();
			PreWarm();
		}


		/// <summary>
		/// Once deferedStartTime has passed, spawning happens before moving, so a new object is
		/// placed in the same call.
		/// </summary>
		public void UpdateInternal(float deltaTime)
		{
			animationTime += deltaTime;

			if (animationTime < deferedStartTime) return;

			Spawn();
			UpdatePositions(deltaTime);
		}

		/// <summary>
		/// Timeline keys are deep-copied through the copy constructors, but listPoints is assigned
		/// by reference, so both followers share one point array. Spawn settings are not copied.
		/// </summary>
		public void CopyConfig(SpawningPathFollower follower)
		{
			colorTimeLine = new ColorChangeItem[follower.colorTimeLine.Length];
			for (int i = 0; i < follower.colorTimeLine.Length; i++)
			{
				colorTimeLine[i] = new ColorChangeItem(follower.colorTimeLine[i]);
			}

			scaleTimeLine = new ScaleChangeItem[follower.scaleTimeLine.Length];
			for (int i = 0; i < follower.scaleTimeLine.Length; i++)
			{
				scaleTimeLine[i] = new ScaleChangeItem(follower.scaleTimeLine[i]);
			}

			speedTimeLine = new SpeedChangeItem[follower.speedTimeLine.Length];
			for (int i = 0; i < follower.speedTimeLine.Length; i++)
			{
				speedTimeLine[i] = new SpeedChangeItem(follower.speedTimeLine[i]);
			}

			listPoints = follower.listPoints;
			pathIsLocal = follower.pathIsLocal;
		}

		void Start()
		{
			Reset();
		}

		/// <summary>
		/// In play mode, a re-enabled follower restarts from empty when clearOnEnable is set.
		/// </summary>
		void OnEnable()
		{
			if (Application.isPlaying)
			{
				if (clearOnEnable) Reset();
			}
		}

		/// <summary>
		/// Clearing comes first, and FixValues repairs the timelines before PreWarm reads them.
		/// </summary>
		void Reset()
		{
			ClearAll();
			timeLastSpawned = float.MinValue;
			FixValues();
			PreWarm();
		}

		void Update()
		{
			if (Application.isPlaying)
			{
				UpdateInternal(Time.deltaTime);
			}

		}

		/// <summary>
		/// For each pair of neighbouring color keys, draws the stretch of path between their times
		/// as 100 short lines tinted by GetColorAtTime, mapped to world space when the path is
		/// local.
		/// </summary>
		void OnDrawGizmos()
		{
			List<Vector3> listPosition = GetPointsInterpolatedParameterized();
			for (int i = 0; i < colorTimeLine.Length; i++)
			{
				ColorChangeItem colorItem = colorTimeLine[i];
				if (colorItem == null) continue;

				Gizmos.color = colorItem.color;
				float time = colorItem.time;
				if (i > 0)
				{
					float oldTime = colorTimeLine[i - 1].time;
					float deltaTime = time - oldTime;

					for (int j = 0; j < pathCheckPoints; j++)
					{
						float newTime = oldTime + deltaTime * j / (pathCheckPoints - 1);
						Gizmos.color = GetColorAtTime(newTime);

						float time1 = oldTime + deltaTime * j / pathCheckPoints;
						float time2 = oldTime + deltaTime * (j + 1) / pathCheckPoints;

						Vector3 point1 = Interpolation.GetValueAtTime(listPosition, time1);
						Vector3 point2 = Interpolation.GetValueAtTime(listPosition, time2);

						if (pathIsLocal)
						{
							Matrix4x4 m = transform.localToWorldMatrix;
							point1 = m.MultiplyPoint3x4(point1);
							point2 = transform.localToWorldMatrix.MultiplyPoint3x4(point2);
						}
						Gizmos.DrawLine(point1, point2);
					}
				}
			}
		}

	}
}
