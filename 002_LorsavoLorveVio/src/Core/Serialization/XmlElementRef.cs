/*
 * Typed XmlElementLazyRef that fixes T where the member is declared and starts resolving as soon
 * as its element is read, so the cached promise already has type T when GetAsync is called.
 */
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.Async;

namespace Lorsavo.LorveVio.Core.Serialization
{
    public class XmlElementRef<T> : XmlElementLazyRef
       where T : class
    {
        public XmlElementRef()
        {
        }

        public override void ReadXml(System.Xml.XmlReader reader)
        {
            base.ReadXml(reader);

            // preload the result
            GetAsync<T>();
        }

        public IPromise<T> GetAsync()
        {
            return GetAsync<T>();
        }
    }
}
