/*
 * Member wrapper for a config of type T, written in XML either inline or as an element with a src
 * attribute naming a resource. An inline element is deserialized into Element during ReadXml. A
 * src element records only the resource id and the tag name, and ResolveValue later loads the
 * stream from the repository and deserializes it on demand. Once Element is set, ResolveValue
 * returns it directly without loading again.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Utils;

namespace Lorsavo.LorveVio.Core.Serialization
{
    /// <summary>
    /// This class implements a simple xml like Access to resources
    /// for example use
    /// <DatabaseConfig>
    ///
    /// or
    /// <DatabaseConfig src="ResourceIdForTheConfig">
    ///
    /// into a member of type XmlReference
    /// </summary>
    public class XmlReference<T> : IXmlSerializable where T : class
    {
        private const string XmlReferenceAttribute = "src";
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(XmlReference<T>));

        private readonly IRepository repository;
        public T Element { get; private set; }
        private string xmlResourceId;
        private string xmlRootName;

        public XmlReference()
        {
            // XmlSerializer creates this type through its parameterless constructor, so the
            // repository comes from the IoC container here; a failed resolve is only logged.
            repository = IoCContainer.Instance.Resolve<IRepository>();
            if (repository == null)
            {
                Log.Error("Can not resolve the repository from the IoC-container");
            }
        }

        public string Source
        {
            get { return xmlResourceId; }
        }

        /// <summary>
        /// True when a source id is present and its element is not loaded yet.
        /// </summary>
        public bool needsResolve()
        {
            return !string.IsNullOrEmpty(this.xmlResourceId) && this.Element == null;
        }

        public IPromise<T> ResolveValue()
        {
            if (Element == null)
            {
                // Both values are required: the tag name recorded in ReadXml is passed to XmlUtils
                // together with the loaded stream.
                if (!string.IsNullOrEmpty(xmlResourceId) && !string.IsNullOrEmpty(xmlRootName))
                {
                    return repository.LoadStreamAsync(xmlResourceId, ResourceType.Any)
                        .Then((xmlData) =>
                              {
                                  // Element is set inside the continuation, so after the first
                                  // successful load, later calls take the already-resolved branch.
                                  Element = XmlUtils.DeserializeFromStream<T>(xmlData, xmlRootName);
                                  return Element;
                              });
                }
                else
                {
                    return Promise<T>.Create((resolve, reject) =>
                    {
                        reject(new Exception("no resource id defined in xml or empty root name"));
                    });
                }
            }
            else
            {
                return Promise.Resolved<T>(Element);
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            if (reader.MoveToContent() != XmlNodeType.Element)
            {
                Log.ErrorFormat("Error parsing XML: expected element found {0}.", reader.Name);
                return;
            }

            xmlRootName = reader.Name;
            // GetAttribute reads src without moving off the element; a null or empty value both
            // count as inline.
            xmlResourceId = reader.GetAttribute(XmlReferenceAttribute);

            // if the attribute is set, then the current element is not yet defined and only represents an anchor, which could be resolved later iff needed on demand
            if (String.IsNullOrEmpty(xmlResourceId))
            {
                // Inline case: the full element text, tag included, is deserialized with its own
                // tag as the root name.
                string xmlString = reader.ReadOuterXml();
                Element = XmlUtils.DeserializeFromString<T>(xmlString, xmlRootName);
            }
            else
            {
                // move reader back to the tag
                reader.MoveToElement();
                // proceed to the next tag
                reader.ReadOuterXml();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }
    }
}
