/*
 * Describes a setup object that exposes login options, project settings, screens and the loaded
 * app, with events for initialization and app loading.
 */
using System;
using Lorsavo.LorveVio.MLC.Authorization;

namespace Lorsavo.LorveVio.MLC
{
	public interface ILorveVioSetup
	{
        bool UseLoginService { get; }

        bool AutoLoginEnabled { get; }

        /// <summary>
        /// Used when AutoLoginEnabled is set and no login is already stored.
        /// </summary>
        Credentials AutoLoginCredentials { get; }

		bool IsInitialized { get; }

		bool LandscapeOnlyOrientation { get; }

		LorveVioApp LorveVioApp { get; }

		ITargetLostBehaviour TargetLostBehaviour { get; }

        LoginBehaviour LoginScreen { get; }

        ProjectSettings ProjectSettings { get; }

		event EventHandler InitializedEvent;

		event EventHandler LorveVioAppLoadedEvent;

        void LoadLorveVioApp(string configResourceId);

		void SetupDeviceOrientations();
	}
}
