/*
 * Holds key/value settings read as text from a repository resource, looks them up by key with
 * prefixes taken from SettingsContext components up a GameObject's hierarchy, and writes them back
 * through the same repository. Loading starts in the constructor, and Initialization settles when
 * it ends. Callers should wait on it before reading, because properties stays null until then.
 * Components passed to the three-argument GetString are kept and told through KeyUpdated whenever
 * SetString changes a key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Threading;
using Lorsavo.LorveVio.Core.Utils;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Settings
{
	public class Settings : IAsyncInitialization
	{
		private static readonly ILogger Log = LoggerFactory.GetLoggerForClass ();

		private const string SettingsDefaultId = "settings.xml";

		HashSet<ConfigureFromSettings> callbacks = new HashSet<ConfigureFromSettings> ();

		private Repository.IRepository repository;
		private string resourceId;
		private Properties properties;

		public IPromise<bool> Initialization { get; private set; }

		public Settings (Repository.IRepository repository, string resourceId)
		{
			this.repository = repository;
			this.resourceId = resourceId;

			Initialization = InitializeAsync ();
		}

		private IPromise<bool> InitializeAsync ()
		{
			return Promise<bool>.Create ((resolveFunc, rejectFunc) =>
			{
				// With no resource id nothing is loaded. The settings start empty, the promise
				// resolves at once inside the constructor, and the id switches to the default so
				// Save has a target.
				if (String.IsNullOrEmpty (resourceId)) 
				{
					Log.Info ("Use the default settings: " + SettingsDefaultId);
					properties = new Properties ();
					resolveFunc.Invoke (true);
					// Use the default settings
					resourceId = SettingsDefaultId;
				} 
				else 
				{
					repository.LoadText (resourceId, false, true).Catch ((errorException) =>
					{
						Log.Error ("Can not load the settings: " + resourceId);
						// Empty properties are set on failure as well, so the getters still work
						// after the rejection.
						properties = new Properties ();
						rejectFunc.Invoke (errorException);
					}).OnResolved ((propertyAsString) => 
					{
						properties = new Properties ();
						properties.Load (resourceId, propertyAsString);

						resolveFunc.Invoke (true);
					});
				}
			});
		}

		public void Save ()
		{
			Log.Info ("Save settings: " + resourceId);
			// The text is encoded into memory and the stream is rewound so the repository reads it
			// from the start. The using block disposes the writer and the stream once SaveStream
			// returns.
			using (StreamWriter sw = new StreamWriter (new MemoryStream (), Encoding.UTF8)) {
				sw.Write (properties.DumpToString ());
				sw.Flush ();
				sw.BaseStream.Position = 0;
				repository.SaveStream (resourceId, sw.BaseStream);
			}
			Log.Info ("Successfully saved the settings: " + resourceId);
		}

		public string GetString (string key, GameObject go = null)
		{
			return properties.GetProperty (GetContextualizedKey(key, go));
		}

		public string GetString (string key, GameObject go = null, ConfigureFromSettings cfs = null)
		{
			// The component is registered for KeyUpdated on every later SetString, whatever key it
			// asked for. The set ignores a component that is already registered.
			callbacks.Add(cfs);

			return properties.GetProperty (GetContextualizedKey(key, go));
		}

		public void SetString (string key, string value)
		{
			properties.SetProperty (key, value);

			// a destroyed ConfigureFromSettings compares equal to null and is dropped
			callbacks.RemoveWhere (callback => callback == null);
			foreach (ConfigureFromSettings callback in callbacks) {
				// Every registered component hears of every change, with the raw key rather than a
				// contextualized one.
				callback.KeyUpdated (key, value);
			}
		}

		public int GetInt (string key, GameObject go = null)
		{
			return int.Parse (GetString (key, go));
		}

		public float GetFloat (string key, GameObject go = null)
		{
			return float.Parse (GetString (key, go));
		}

		/// <summary>
		/// Each SettingsContext from the object up to the root prepends its prefix, so the
		/// outermost prefix ends up first. For example, key speed on Door (UserDefined "door")
		/// under Level (GameObjectName) becomes door.speed, then Level.door.speed.
		/// </summary>
		private string GetContextualizedKey (string key, GameObject go)
		{
			if (go != null)
			{
				// go up the hierarchy to search for a settingsContext
				for (Transform it = go.transform; it != null; it = it.parent)
				{
					var settingsContext = it.GetComponent<SettingsContext>();
					if (settingsContext != null)
					{
						key = ((settingsContext.contextType == SettingsContext.ContextType.GameObjectName) ? it.gameObject.name : settingsContext.contextName) + "." + key;
					}
				}
			}

			return key;
		}

        public List<KeyValuePair<string, string>> GetAllSettings()
        {
            List<string> settingsKeys = properties.GetAllKeys();
            // Keys are sorted with the default string comparer, and each is paired with its
            // current value.
            settingsKeys.Sort();

            List<KeyValuePair<string, string>> retVal = new List<KeyValuePair<string, string>>();
            
            for (int i = 0; i < settingsKeys.Count; ++i)
            {
                retVal.Add(new KeyValuePair<string, string>(settingsKeys[i], properties.GetProperty(settingsKeys[i])));
            }

            return retVal;
        }
	}
}
