/*
 * Holds one XML element read during XmlSerializer deserialization without fixing its type yet:
 * either the element's full text or, when it has a src attribute, only that resource id.
 * GetAsync<T> turns it into a T on the first call, either by deserializing the stored text or by
 * passing src to the ConfigProvider from the IoC container. The resulting promise is cached so
 * later calls reuse it. RegisterFor hands the reference to that ConfigProvider under an owner
 * object.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;

namespace Lorsavo.LorveVio.Core.Serialization
{
    public class XmlElementLazyRef : IXmlSerializable
    {
        private const string XmlReferenceAttribute = "src";

        private static readonly ILogger Log = LoggerFactory.GetLogger<XmlElementLazyRef>();

        /// <summary>
        /// After a successful ReadXml, either targetReference or xmlData is set; xmlData is cleared
        /// once it has been deserialized.
        /// </summary>
        private string targetReference;
        private string xmlTag;
        private string xmlData;

        private IPromise dataP;

        public XmlElementLazyRef()
        {
        }

        public string XmlTag
        {
            get { return xmlTag; }
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            if (reader.MoveToContent() != XmlNodeType.Element)
            {
                Log.ErrorFormat("Error parsing XML: expected element found {0}.", reader.Name);
                return;
            }

            xmlTag = reader.Name;
            if (!reader.MoveToAttribute(XmlReferenceAttribute))
            {
                // ReadOuterXml captures the element with its children and moves past it, which
                // lets the outer serializer continue with the next sibling.
                xmlData = reader.ReadOuterXml();
            }
            else
            {
                targetReference = reader.Value;
                // Moves back from the attribute to the element so that ReadOuterXml consumes the
                // whole element; the returned text is discarded because src stands in for the
                // content.
                reader.MoveToElement();
                reader.ReadOuterXml();
            }
        }

        public virtual void WriteXml(System.Xml.XmlWriter writer)
        {
            throw new System.NotSupportedException();
        }

        public IPromise<T> GetAsync<T>() where T : class
        {
            // The first T requested fixes the cached promise's type; a later request for a
            // different T gets a rejected promise and no second deserialization.
            if (dataP != null)
            {
                var castedPromise = dataP as IPromise<T>;
                if (castedPromise == null)
                {
                    var error = string.Format("Could not cast cached promise of type {0} to type {1}", dataP, typeof(IPromise<T>).Name);
                    Log.ErrorFormat(error);
                    return Promise.Rejected<T>(error);
                }
                return castedPromise;
            }

            if (targetReference != null)
            {
                var resultP = IoCContainer.Instance.Resolve<ConfigProvider>().GetConfigAsync<T>(targetReference);
                dataP = resultP;
                return resultP;
            }

            // Setting XmlResolver to null stops the reader from fetching external entities or DTDs
            // while it parses the stored text.
            var xmlTextReader = new XmlTextReader(new StringReader(xmlData));
            xmlTextReader.XmlResolver = null;
            xmlTextReader.MoveToContent();
            var xmlSerializer = new XmlSerializer(typeof (T), new XmlRootAttribute(xmlTextReader.LocalName));
            var config = xmlSerializer.Deserialize(xmlTextReader) as T;
            // With the text dropped after the first deserialization, only dataP can serve later
            // calls, which is why the cache is checked first.
            xmlData = null;

            var promise = Promise.Resolved<T>(config);
            dataP = promise;
            return promise;
        }

        public override string ToString()
        {
            string s = string.Empty;
            if (this.targetReference != null) {
                s += ", src=" + this.targetReference;
            }
            if (this.xmlData != null) {
                s += ", xmlData=" + this.xmlData;
            }
            if (this.dataP != null) {
                s += ", dataP=" + this.dataP;
            }
            // Every part starts with ", ", and Substring(2) strips the leading one; with src and
            // dataP set, the result reads "src=..., dataP=...".
            return s.Length >= 2 ? s.Substring(2) : s;
        }

        public void RegisterFor(object obj)
        {
            IoCContainer.Instance.Resolve<ConfigProvider>().RegisterConfig(obj, this);
        }
    }
}
