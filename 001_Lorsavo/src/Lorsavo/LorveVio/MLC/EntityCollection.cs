/*
 * An ordered list of entities that also finds an entity by its id.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC
{
    public class EntityCollection<T> : List<T> where T : IEntity
    {
        /// <summary>
        /// The first entity with the id, or null.
        /// </summary>
        public T Get(string id)
        {
            return Find(entity => entity != null && entity.Id == id);
        }
    }
}
