/*
 * A bar (header, footer, view menu) that shows one controller at a time: the last one pushed.
 * Pushing a controller hides the one shown before; popping the shown one hides it and shows the
 * one below again.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC.UI
{
    public abstract class MLBar<T> where T : class
    {
        private readonly List<T> controllers = new List<T>();
        private readonly Action<T> show;
        private readonly Action<T> hide;

        protected MLBar(Action<T> show, Action<T> hide)
        {
            this.show = show;
            this.hide = hide;
        }

        public T Current
        {
            get { return controllers.Count > 0 ? controllers[controllers.Count - 1] : null; }
        }

        public void Push(T controller)
        {
            T shown = Current;
            if (shown == controller)
            {
                return;
            }

            if (shown != null)
            {
                hide(shown);
            }
            controllers.Remove(controller);
            controllers.Add(controller);
            show(controller);
        }

        public void Pop(T controller)
        {
            bool wasShown = Current == controller;
            if (!controllers.Remove(controller) || !wasShown)
            {
                return;
            }

            hide(controller);
            if (Current != null)
            {
                show(Current);
            }
        }
    }
}
