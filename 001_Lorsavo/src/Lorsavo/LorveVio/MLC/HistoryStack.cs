/*
 * The back-navigation history: actions that undo what was shown, newest on top. Pop only removes
 * the top action; Back removes it and executes it.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC
{
    public class HistoryStack
    {
        private readonly List<IExecutable> actions = new List<IExecutable>();

        public void Push(IExecutable action)
        {
            actions.Add(action);
        }

        public IExecutable Peek()
        {
            return actions.Count > 0 ? actions[actions.Count - 1] : null;
        }

        public IExecutable Pop()
        {
            IExecutable top = Peek();
            if (top != null)
            {
                actions.RemoveAt(actions.Count - 1);
            }
            return top;
        }

        /// <summary>
        /// Drops every action above the last occurrence of the given one; nothing if it is absent.
        /// </summary>
        public void RemoveHistoryAfter(IExecutable action)
        {
            int index = actions.LastIndexOf(action);
            if (index >= 0)
            {
                actions.RemoveRange(index + 1, actions.Count - index - 1);
            }
        }

        public void Back()
        {
            IExecutable top = Pop();
            if (top != null)
            {
                top.Execute();
            }
        }
    }
}
