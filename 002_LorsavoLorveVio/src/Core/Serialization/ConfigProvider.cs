/*
 * Resolves configuration objects for arbitrary owner objects, such as components or game objects
 * used as dictionary keys. An owner can be registered with a ready object, a pending promise or an
 * XmlElementLazyRef. Lookups check those three dictionaries in that order and resolve references
 * lazily, caching each result as a ready object. Resource-id lookups load XML text and deserialize
 * it with XmlSerializer, taking the root element name from the text itself. Every registration
 * fires the owner's change handler, if SetConfigChangedHandler set one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.Serialization
{
    public class ConfigProvider
    {
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();
        private IRepository repository;

        public ConfigProvider(IRepository repository)
        {
            this.repository = repository;
        }

        private Dictionary<string, string> memoryXmls = new Dictionary<string, string>();

        /// <summary>
        /// Owner-keyed stores. One owner may appear in more than one of them, and
        /// GetConfigAsyncInternal prefers cachedConfigs, then cachedPromises, then configRefs.
        /// </summary>
        private Dictionary<object, object> cachedConfigs = new Dictionary<object, object>();
        private Dictionary<object, IPromise> cachedPromises = new Dictionary<object, IPromise>();

        private Dictionary<object, XmlElementLazyRef> configRefs =
            new Dictionary<object, XmlElementLazyRef>();

        /// <summary>
        /// Holds at most one handler per owner; setting it again replaces the earlier one.
        /// </summary>
        private Dictionary<object, Action<ConfigProvider>> configChangedHandlers = new Dictionary<object, Action<ConfigProvider>>();

        /// <summary>
        /// Registering a reference does not remove an earlier cached object or promise for the same
        /// owner, and those still take precedence on lookup.
        /// </summary>
        public void RegisterConfig(object forInstance, XmlElementLazyRef lazyRef)
        {
            configRefs[forInstance] = lazyRef;
            HandleConfigChanged(forInstance);
        }

        public void RegisterConfig(object forInstance, IPromise config)
        {
            cachedPromises[forInstance] = config;
            HandleConfigChanged(forInstance);
        }

        public void RegisterConfig(object forInstance, object config)
        {
            cachedConfigs[forInstance] = config;
            HandleConfigChanged(forInstance);
        }

        /// <summary>
        /// Reads in-memory text when an entry exists for resourceId, otherwise loads it from the
        /// repository. Empty text raises an exception in the continuation instead of reaching
        /// deserialization.
        /// </summary>
        public IPromise<T> GetConfigAsync<T>(string resourceId) where T : class
        {
            IPromise<string> loadPromise = null;
            string memoryXml;
            if (memoryXmls.TryGetValue(resourceId, out memoryXml))
            {
                loadPromise = Promise.Resolved<string>(memoryXml)
                    .Then<string>((loadedXmlString) => {
                        if (string.IsNullOrEmpty(loadedXmlString))
                            throw new Exception("empty xmlString");
                        return loadedXmlString;
                    });
            }
            else
            {
                loadPromise = repository.LoadText(resourceId, persistInLocal: false, bypassLocal: true)
                        .Then((loadedXmlString) => {
                            if (string.IsNullOrEmpty(loadedXmlString))
                                throw new Exception("empty xmlString from " + resourceId);
                            return loadedXmlString;
                        });
            }

            return loadPromise.Then<T>((loadedXmlString) => {
                    Log.DebugFormat("Deserializing Xml resource: {0}\n{1}", resourceId, loadedXmlString);

                    using (XmlReader reader = XmlReader.Create(new StringReader(loadedXmlString)))
                    {
                        reader.MoveToContent();
                        // The root name comes from whatever element the text actually starts with,
                        // so T needs no XmlRoot matching the file's tag; text starting with
                        // <DatabaseConfig> deserializes into T under root name DatabaseConfig.
                        var xmlSerializer = new XmlSerializer(typeof (T), new XmlRootAttribute(reader.LocalName));
                        return xmlSerializer.Deserialize(reader) as T;
                    }
                });
        }

        /// <summary>
        /// Returns null, not a rejected promise, for an unknown owner, so callers such as
        /// GetConfigForGameObject can fall through to other candidates.
        /// </summary>
        private IPromise<T> GetConfigAsyncInternal<T>(object forInstance) where T : class
        {
            object o;
            if (cachedConfigs.TryGetValue(forInstance, out o))
            {
                return Promise.Resolved<T>(o as T);
            }

            IPromise promise;
            if (cachedPromises.TryGetValue(forInstance, out promise))
            {
                // A promise registered with a different result type casts to null here, which
                // callers treat the same as not found.
                return promise as IPromise<T>;
            }

            XmlElementLazyRef config;
            if (configRefs.TryGetValue(forInstance, out config))
            {
                // Once the reference resolves, the object moves into cachedConfigs so later calls
                // skip the reference; a null result throws instead of being cached.
                return config.GetAsync<T>().Then<T>((loadedConfig) => {
                    if (loadedConfig == null)
                        throw new Exception(string.Format("Could not retrieve config for instance {0}", forInstance));

                    cachedConfigs[forInstance] = loadedConfig;
                    return loadedConfig;
                });
            }
            return null;
        }

        public IPromise<T> GetConfigAsync<T>(object forInstance) where T : class
        {
            return GetConfigAsyncInternal<T>(forInstance)
                ?? Promise.Rejected<T>(new Exception(string.Format("Could not find requested config of type {0} for instance {1}",
                        typeof (T).Name, forInstance)));
        }

        /// <summary>
        /// Walks the transform hierarchy upward from forInstance and returns the first owner that
        /// has any registration; with lookForParents false, only forInstance itself is checked.
        /// Example: in the chain child, parent, root with a config on parent, the child misses and
        /// the parent's promise is returned.
        /// </summary>
        public IPromise<T> GetConfigForGameObject<T>(GameObject forInstance, bool lookForParents) where T : class
        {
            for (var go = forInstance.transform; go != null; go = go.parent)
            {
                IPromise<T> p = GetConfigAsyncInternal<T>(go.gameObject);
                if (p != null)
                    return p;
                if (!lookForParents)
                    break;
            }

            return Promise.Rejected<T>(
                new Exception(string.Format("Could not find requested config of type {0} for gameobject {1} looking also at parents",
                        typeof(T).Name, forInstance.ToString())));
        }

        public void SetConfigChangedHandler(object forInstance, Action<ConfigProvider> changedHandler) {
            configChangedHandlers[forInstance] = changedHandler;
        }

        /// <summary>
        /// Runs synchronously inside every RegisterConfig overload, before any registered promise
        /// or reference has resolved.
        /// </summary>
        private void HandleConfigChanged(object forInstance) {
            Action<ConfigProvider> changedHandler;
            if (configChangedHandlers.TryGetValue(forInstance, out changedHandler)) {
                changedHandler(this);
            }
        }

        public struct ConfigInfo {
            public object Object;
            public IPromise Promise;
            public XmlElementLazyRef Reference;
            public override string ToString() {
                string s = string.Empty;
                if (this.Object != null) {
                    s += "object: " + this.Object.ToString();
                }
                if (this.Promise != null) {
                    s += "promise: " + this.Promise.ToString();
                }
                if (this.Reference != null) {
                    s += "reference: " + this.Reference.ToString();
                }
                return s;
            }
        }

        /// <summary>
        /// Reports all three stores at once, showing every registration an owner has rather than
        /// only the one a lookup would use; returns null only when none exist.
        /// </summary>
        public ConfigInfo? GetConfigInfo(object forInstance) {
            ConfigInfo info = new ConfigInfo();
            Boolean found = false;
            // Using |= instead of || makes every TryGetValue run, so all three fields get filled.
            found |= cachedConfigs.TryGetValue(forInstance, out info.Object);
            found |= cachedPromises.TryGetValue(forInstance, out info.Promise);
            found |= configRefs.TryGetValue(forInstance, out info.Reference);
            return found ? info : (ConfigInfo?)null;
        }
    }
}
