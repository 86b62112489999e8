/*
 * Loads an XML text resource from the repository and replaces each mlc-include tag in it with the
 * text of the resource the tag names, loading those resources asynchronously and recursively. A
 * stack holds resource ids still to visit and a dictionary holds the loaded texts.
 * xmlPromiseResolver handles the top id, pushes every include found in newly loaded text and calls
 * itself again. When the stack is empty it splices the texts into the root and resolves. Both
 * collections belong to the instance and are cleared by each LoadXMLAsString call.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;

namespace Lorsavo.LorveVio.MLC
{
    public class XmlIncludeLoader
    {
        /// <summary>
        /// startIndex is the tag's '&lt;' and endIndex its closing '&gt;' in the string the tag was
        /// found in.
        /// </summary>
        private class XMLInclude
        {
            public string resourceId;
            public int startIndex;
            public int endIndex;
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger<XmlIncludeLoader>();
        private const string XML_INCLUDE_ELEMENT = "<mlc-include";
        private readonly IRepository repository;

        private string xmlResourceId = string.Empty;

        private readonly Stack<string> xmlFileStack = new Stack<string>();
        private readonly Dictionary<string, string> xmlFileContentDict = new Dictionary<string, string>();

        public XmlIncludeLoader(IRepository repository)
        {
            this.repository = repository;
        }

        public IPromise<string> LoadXMLAsString(string resourceId)
        {
            xmlFileContentDict.Clear();
            xmlFileStack.Clear();

            xmlResourceId = resourceId;
            xmlFileStack.Push(resourceId);

            return Promise<string>.Create(xmlPromiseResolver);
        }

        private void xmlPromiseResolver(ResolveDelegate<string> resolve, RejectDelegate reject)
        {
            if (xmlFileStack.Count > 0)
            {
                string xmlFilename = xmlFileStack.Peek();
                // Ids already in the dictionary are popped without a reload, so a resource
                // included from several places is loaded only once.
                if (!xmlFileContentDict.ContainsKey(xmlFilename))
                {
                    repository.LoadText(xmlFilename)
                        .Then(xmlString =>
                        {
                            // Popped before this file's includes are pushed, so those includes are
                            // visited next.
                            var filename = xmlFileStack.Pop();
                            xmlString = SanitizeXml(xmlString);
                    
                            xmlFileContentDict[filename] = xmlString;
                            var xmlInclude = GetNextInclude(xmlString);
                            while (xmlInclude != null)
                            {
                                xmlFileStack.Push(xmlInclude.resourceId);
                                xmlInclude = GetNextInclude(xmlString, xmlInclude);
                            }
                            xmlPromiseResolver(resolve, reject);
                            return xmlString;
                        })
                        .Recover(e =>
                        {
                            // A resource that fails to load is stored as empty text, so its
                            // include tags are later removed with nothing in their place and
                            // loading carries on.
                            Log.Info("Can not load the the xml-include file: " + xmlFilename, e);
                            var filename = xmlFileStack.Pop();
                            xmlFileContentDict[filename] = string.Empty;
                            xmlPromiseResolver(resolve, reject);
                            return string.Empty;
                        });
                }
                else
                {
                    xmlFileStack.Pop();
                    xmlPromiseResolver(resolve, reject);
                }
            }
            else
            {
                var xmlString = xmlFileContentDict[xmlResourceId];
                var xmlInclude = GetNextInclude(xmlString);
                while (xmlInclude != null)
                {
                    // For <a><mlc-include src="x"/></a> the tag spans indices 3 to 24; those 22
                    // characters are cut out and x's text is inserted at 3. The next search starts
                    // at 4, inside the inserted text, so includes nested in included resources are
                    // expanded too.
                    xmlString = xmlString.Remove(xmlInclude.startIndex, xmlInclude.endIndex - xmlInclude.startIndex + 1);
                    xmlString = xmlString.Insert(xmlInclude.startIndex, xmlFileContentDict[xmlInclude.resourceId]);
                    xmlInclude = GetNextInclude(xmlString, xmlInclude);
                }
                resolve(xmlString);
            }
        }

        private XMLInclude GetNextInclude(string xmlString, XMLInclude xmlInclude = null)
        {
            // Each search starts one past the previous tag's start and ignores case.
            var startIndex = xmlInclude == null ? 0 : xmlInclude.startIndex + 1;
            var tagStart = xmlString.IndexOf(XML_INCLUDE_ELEMENT, startIndex, StringComparison.InvariantCultureIgnoreCase);
            if (tagStart != -1)
            {
                var newXmlInclude = new XMLInclude();
                newXmlInclude.startIndex = tagStart;

                // The resource id is the text between the first two double quotes after the tag
                // start, whichever attribute they belong to; endIndex is the first '>' after the
                // closing quote.
                var resourceIdStartIndex = xmlString.IndexOf('"', tagStart);
                var resourceIdEndIndex = xmlString.IndexOf('"', resourceIdStartIndex + 1);
                newXmlInclude.resourceId = xmlString.Substring(resourceIdStartIndex + 1,
                    resourceIdEndIndex - resourceIdStartIndex - 1);
                newXmlInclude.endIndex = xmlString.IndexOf('>', resourceIdEndIndex);

                return newXmlInclude;
            }

            return null;
        }

        private string SanitizeXml(string xmlString)
        {
            // If the text starts with an XML declaration, everything up to the last ?> is removed,
            // so inserted texts bring no second declaration; the root text is stripped as well.
            if (xmlString.StartsWith("<?xml"))
            {
                var startIndex = xmlString.LastIndexOf("?>") + "?>".Length;
                return xmlString.Remove(0, startIndex);
            }
            return xmlString;
        }
    }
}
