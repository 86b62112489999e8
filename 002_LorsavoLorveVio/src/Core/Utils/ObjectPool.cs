/*
 * Reuses objects of T. GetObject pops the most recently inserted item and creates one through the
 * factory only when the stack is empty, while Insert returns items to it.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Utils
{
    public class ObjectPool<T>
    {
        private Func<T> factory;
        private Stack<T> poolObjects;

        public ObjectPool(Func<T> objectFactory)
        {
            factory = objectFactory;
            poolObjects = new Stack<T>();
        }

        /// <summary>
        /// Runs clearAction on each item still in the pool, not on items handed out, then empties
        /// the pool.
        /// </summary>
        public void Clear(Action<T> clearAction)
        {
            foreach (var poolObject in poolObjects)
            {
                clearAction.Invoke(poolObject);
            }
            poolObjects.Clear();
        }

        public T GetObject()
        {
            if (poolObjects.Count > 0)
            {
                return poolObjects.Pop();
            }

            return factory.Invoke();
        }

        public void Insert(T item)
        {
            poolObjects.Push(item);
        }
    }
}
