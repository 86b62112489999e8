/*
 * Fixed-capacity circular store whose slots all start as new T instances; Add overwrites the next
 * slot in turn, wrapping back to slot 0 after the last.
 */
namespace Lorsavo.LorveVio.Core.Utils
{
    public class RingBuffer<T> where T : new()
    {
        private readonly T[] buffer;
        private int indexCurrent;

		public RingBuffer(int count)
		{
			buffer = new T[count];
		
		    for (int i=0; i<count; i++)
		    {
			    buffer[i] = new T();
		    }
		}

        public void Add(T item)
        {
            buffer[indexCurrent] = item;

            indexCurrent++;
            if (indexCurrent >= buffer.Length)
            {
                indexCurrent = 0;
            }
        }

        /// <summary>
        /// Always the capacity, not how many items were added.
        /// </summary>
        public int Count
        {
            get { return buffer.Length; }
        }

        /// <summary>
        /// Reads raw slots, not insertion order: with capacity 3, after four adds slot 0 holds the
        /// fourth item.
        /// </summary>
        public T this[int index]
        {
            get { return buffer[index]; }
        }
    }
}
