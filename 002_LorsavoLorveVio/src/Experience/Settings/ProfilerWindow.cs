using System;
using System.Collections;
#if UNITY_5_5_OR_NEWER
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.UnityUtils;

using IoC = Lorsavo.LorveVio.Core.IoC.IoCContainer;

namespace Lorsavo.LorveVio.Experience.Settings
{
	public class ProfilerWindow : WindowBehaviour
	{
		private const float ToMegaByte = 1f / (1024f * 1024f);
		
		[SerializeField] private Text framesPerSecond;
		[SerializeField] private Text heapMemoryUsage;
		[SerializeField] private Text textureUsage;
		[SerializeField] private Text meshUsage;

		[Core.IoC.Inject]
		protected Core.UnityUtils.IUnityProvider unityProvider;

		public void StartGarbageCollector()
		{
			System.GC.Collect();
		}

		public void StartUnloadUnusedAssets()
		{ 
			unityProvider.UnloadUnusedAssets();
		}

		#region MonoBehaviour
		private void Awake()
		{
			base.Awake();
			IoC.Instance.BuildUp(this);
		}

		private void OnEnable()
		{
			StartCoroutine(OutputEachSecondsAsync(0.5f, OutputFrameCounter));
			StartCoroutine(OutputEachSecondsAsync(3f, OutputMemoryUsage));
		}
		#endregion

		private void OutputFrameCounter()
		{
            int fps = Mathf.CeilToInt(1f / Time.smoothDeltaTime);
            framesPerSecond.text = string.Format("{0,0}", fps);
		}

		private void OutputMemoryUsage()
		{
			var used = ConvertToMegaByte(Profiler.GetMonoUsedSizeLong());
			var heap = ConvertToMegaByte(Profiler.GetMonoHeapSizeLong());
			heapMemoryUsage.text = string.Format("{0:#####0.##} / {1:#####0.##}", used, heap);

			textureUsage.text = GetResourcesUsage<Texture>();
			meshUsage.text = GetResourcesUsage<Mesh>();
		}

		private IEnumerator OutputEachSecondsAsync(float waitForSeconds, Action outputMethod)
		{
			while (true)
			{
				outputMethod();
				yield return new WaitForSeconds(waitForSeconds);
			}
		}

		private string GetResourcesUsage<TResource>() where TResource : UnityEngine.Object
		{
			
			var textures = Resources.FindObjectsOfTypeAll<TResource>();
			var textureSize = 0;
			foreach (var texture in textures)
			{
				textureSize += Profiler.GetRuntimeMemorySize(texture);
			}

			
			return string.Format("{0:#####0.##} (Count: {1})", ConvertToMegaByte(textureSize), textures.Length);
		}

		private string ConvertToMegaByte(long sizeInBytes)
		{
			return string.Format("{0:0.##}", sizeInBytes * ToMegaByte);
		}
	}
}
#endif
