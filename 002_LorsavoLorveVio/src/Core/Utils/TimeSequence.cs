using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// A Time based sequence of objects of arbitrary length.
    /// </summary>
    /// <remarks>
    /// Use this class when you need to store a sequence of objects using a timestamp in float format.
    /// </remarks>
    /// <typeparam name="T">Type of the object to be stored</typeparam>
    public class TimeSequence<T>
    {
        private int elementMax;

        private List<Element> elements;
        private List<float> timestamps;

        public TimeSequence() : this(-1)
        {
        }

        /// <param name="elementMax">Max. amount of elements to store. Setting this value to 0 or less removes the restriction</param>
        public TimeSequence(int elementMax)
        {
            this.elementMax = elementMax;
            elements = new List<Element>();
        }

        /// <summary>
        /// Add an element to the list
        /// </summary>
        public void Add(float time, T element)
        {
            Element newElement;

            if (elementMax > 0 && elements.Count > elementMax)
            {
                newElement = elements[0];
                elements.RemoveAt(0);
            }
            else
            {
                newElement = new Element();
            }

            newElement.Time = time;
            newElement.Data = element;
            elements.Add(newElement);
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        public void Clear()
        {
            elements.Clear();
        }

        /// <summary>
        /// Find all elements from the first one with a timestamp greater than or equal to <c>time</c> onwards.
        /// </summary>
        public IEnumerable<Element> FindElementsLaterThan(float time)
        {
            var startIndex = FindFirstIndexLaterThan(time);

            if (startIndex == -1) yield break;

            for (var i = startIndex; i < elements.Count; i++)
            {
                yield return elements[i];
            }
        }

        private int FindFirstIndexLaterThan(float time)
        {
            for (var i = 0; i < elements.Count; i++)
            {
                if (elements[i].Time >= time)
                {
                    return i;
                }
            }

            return -1;
        }

        public class Element
        {
            public float Time { get; set; }
            public T Data { get; set; }
        }
    }
}
