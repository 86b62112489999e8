#if UNITY_5_5_OR_NEWER
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using Lorsavo.LorveVio.Core;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.InputController;

using IoC = Lorsavo.LorveVio.Core.IoC.IoCContainer;

namespace Lorsavo.LorveVio.Experience.Settings
{
	public class SystemWindow : WindowBehaviour
	{
		[SerializeField] private Toggle touchDebugToggler;
		#region dependency injection
		private TouchDebuggerOutput touchDebuggerOutput;
		#endregion

		private MatchMaker matchMaker;
		private IUnityProvider unityProvider;

		#region MonoBehaviour
		private void Awake()
		{
			base.Awake();
            if(IoC.Instance.CanResolve<MatchMaker>())
            {
                matchMaker = IoC.Instance.Resolve<MatchMaker>();
                touchDebuggerOutput = matchMaker.GetSingle<TouchDebuggerOutput>();
                touchDebugToggler.isOn = touchDebuggerOutput.gameObject.activeSelf;
            }
            unityProvider = IoC.Instance.Resolve<IUnityProvider>();
		}
		#endregion

		public void HandleTouchDebugOutputChanged()
		{
			if (touchDebuggerOutput != null)
			{
				touchDebuggerOutput.gameObject.SetActive(touchDebugToggler.isOn);
			}
		}

		public void StartGarbageCollector()
		{
			System.GC.Collect();
		}

		public void StartUnloadUnusedAssets()
		{ 
			unityProvider.UnloadUnusedAssets();
		}
	}
}
#endif
