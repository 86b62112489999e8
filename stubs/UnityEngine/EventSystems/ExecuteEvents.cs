// Part of the stand-in for the Unity engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// This stub provides only these six handler functions, unlike Unity, which also has others
        /// such as pointerEnterHandler, dropHandler and scrollHandler.
        /// </summary>
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, e) => h.OnPointerDown(ValidateEventData<PointerEventData>(e)); } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, e) => h.OnPointerUp(ValidateEventData<PointerEventData>(e)); } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, e) => h.OnPointerClick(ValidateEventData<PointerEventData>(e)); } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, e) => h.OnBeginDrag(ValidateEventData<PointerEventData>(e)); } }
        public static EventFunction<IDragHandler> dragHandler { get { return (h, e) => h.OnDrag(ValidateEventData<PointerEventData>(e)); } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, e) => h.OnEndDrag(ValidateEventData<PointerEventData>(e)); } }

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if ((data as T) == null)
                throw new ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}", data.GetType(), typeof(T)));
            return data as T;
        }

        // Calls the handler on every active and enabled component of target that implements T.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Executes on the first object from root upwards that handles T, and returns it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return GetHandlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            if (go == null || !go.activeInHierarchy) return handlers;
            foreach (Component c in go.GetComponents<Component>())
            {
                var behaviour = c as Behaviour;
                if (c is T && (behaviour == null || behaviour.isActiveAndEnabled)) handlers.Add((T)(object)c);
            }
            return handlers;
        }
    }
}
