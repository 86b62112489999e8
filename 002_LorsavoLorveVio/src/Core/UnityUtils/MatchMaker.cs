/*
 * Lets modules find each other at run time: objects register themselves, and others look them up
 * by type or ask to be told when one of a type is added or removed. A registered Unity object that
 * has been destroyed is dropped (and reported as removed) on the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UnityUtils
{
    public class MatchMaker
    {
        readonly List<object> objects = new List<object>();
        readonly Dictionary<Type, EventHandler<MatchMakerArgs>> addedHandlers = new Dictionary<Type, EventHandler<MatchMakerArgs>>();
        readonly Dictionary<Type, EventHandler<MatchMakerArgs>> removedHandlers = new Dictionary<Type, EventHandler<MatchMakerArgs>>();

        public void Register(object obj)
        {
            Prune();
            if (objects.Contains(obj))
            {
                return;
            }

            objects.Add(obj);
            Raise(addedHandlers, obj);
        }

        /// <summary>
        /// Calls the handler for every registered T, and for every T registered later.
        /// </summary>
        public void AddModuleChecker<T>(EventHandler<MatchMakerArgs> handler)
        {
            SubscribeToObjectAddedEvent<T>(handler);
            foreach (var obj in GetMultiple<T>())
            {
                handler(this, new MatchMakerArgs(obj));
            }
        }

        /// <summary>
        /// The first registered T, or the first on the game object of that name or on that game
        /// object where they are given; default when there is none.
        /// </summary>
        public T GetSingle<T>(string name = null, GameObject gameObject = null)
        {
            return GetMultiple<T>().FirstOrDefault(obj =>
            {
                var component = obj as Component;
                return (name == null || (component != null && component.gameObject.name == name))
                    && (gameObject == null || (component != null && component.gameObject == gameObject));
            });
        }

        public List<T> GetMultiple<T>()
        {
            Prune();
            return objects.OfType<T>().ToList();
        }

        public void SubscribeToObjectAddedEvent<T>(EventHandler<MatchMakerArgs> handler)
        {
            Subscribe(addedHandlers, typeof(T), handler, true);
        }

        public void UnSubscribeFromObjectAddedEvent<T>(EventHandler<MatchMakerArgs> handler)
        {
            Subscribe(addedHandlers, typeof(T), handler, false);
        }

        public void SubscribeToObjectRemovedEvent<T>(EventHandler<MatchMakerArgs> handler)
        {
            Subscribe(removedHandlers, typeof(T), handler, true);
        }

        public void UnSubscribeFromObjectRemovedEvent<T>(EventHandler<MatchMakerArgs> handler)
        {
            Subscribe(removedHandlers, typeof(T), handler, false);
        }

        static void Subscribe(Dictionary<Type, EventHandler<MatchMakerArgs>> handlers, Type type, EventHandler<MatchMakerArgs> handler, bool add)
        {
            EventHandler<MatchMakerArgs> current;
            handlers.TryGetValue(type, out current);
            handlers[type] = add ? current + handler : current - handler;
        }

        void Raise(Dictionary<Type, EventHandler<MatchMakerArgs>> handlers, object obj)
        {
            foreach (var entry in handlers.ToList())
            {
                if (entry.Value != null && entry.Key.IsInstanceOfType(obj))
                {
                    entry.Value(this, new MatchMakerArgs(obj));
                }
            }
        }

        void Prune()
        {
            var destroyed = objects.Where(obj => obj is UnityEngine.Object && (UnityEngine.Object)obj == null).ToList();
            foreach (var obj in destroyed)
            {
                objects.Remove(obj);
                Raise(removedHandlers, obj);
            }
        }
    }
}
