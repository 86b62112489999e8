/*
 * Reads and writes objects as XML from files, strings and streams, using XmlSerializer and
 * XmlDocument. The static constructor builds two writer settings that differ only in whether
 * disposing the writer closes the underlying stream, and an empty namespace table that every
 * Serialize call passes so the root carries no xsi/xsd declarations. The file readers check that
 * the file exists, then log and return default or null instead of throwing. The stream methods
 * never dispose the stream, so the caller owns it.
 */
using System.IO;
using Lorsavo.LorveVio.Core.Logger;
using ICSharpCode.SharpZipLib.Zip;

using System.IO.Compression;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.Utils.Extensions;

namespace Lorsavo.LorveVio.Core.Utils
{
    public class XmlUtils
    {
        private static readonly ILogger Log;
        private static readonly XmlWriterSettings xmlSettings;
        private static readonly XmlWriterSettings xmlSettingsStream;
        private static readonly XmlSerializerNamespaces xmlNamespace;

        static XmlUtils()
        {
            Log = LoggerFactory.GetLoggerForClass();
            // Output is UTF-8 with four-space indents; CloseOutput means disposing the XmlWriter
            // also closes the stream it wraps, and Serialize relies on that to release its
            // FileStream.
            xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            xmlSettings.IndentChars = "    ";
            xmlSettings.CloseOutput = true;
            xmlSettings.Encoding = new UTF8Encoding(false); // Otherwise BOM is written for UTF-8

            // Same indentation and encoding, but a caller's stream stays open after the writer is
            // disposed.
            xmlSettingsStream = xmlSettings.Clone();
            xmlSettingsStream.CloseOutput = false;

            xmlNamespace = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
            // xmlns:xsi and xmlns:xsd to the root element.
            xmlNamespace.Add(string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns an instance of an object by deserialising an Xml file.
        /// </summary>
        /// <typeparam name="T">The object to instantiate.</typeparam>
        /// <param name="fileUrl">The full url to the xml file.</param>
        /// <returns>The object instantiated and deserialised from the xml file.</returns>
        public static T Deserialize<T>(string fileUrl)
        {
            // A missing file yields default(T), null for reference types, so callers must check
            // the result; malformed XML still throws from Deserialize.
            if (!File.Exists(fileUrl))
            {
                Log.Error("Error during 'Deserialize'. File does not exists: " + fileUrl);
                return default(T);
            }

            using (var fileStream = new FileStream(fileUrl, FileMode.Open, FileAccess.Read))
            {
                var serialiser = new XmlSerializer(typeof(T));
                return (T)serialiser.Deserialize(fileStream);
            }
        }
        
        public static T DeserializeFromString<T>(string xmlAsString)
        {
            using (var reader = new StringReader(xmlAsString))
            {
                var serialiser = new XmlSerializer(typeof(T));
                return (T)serialiser.Deserialize(reader);
            }
        }
        
        public static T DeserializeFromString<T>(string xmlAsString, string xmlRootName)
        {
            // Replaces the root element name the serializer expects, so XML whose root differs
            // from the name derived from T can still be read.
            var xmlRootAttribute = new XmlRootAttribute();
            xmlRootAttribute.ElementName = xmlRootName;
            xmlRootAttribute.IsNullable = true;
            
            using (var reader = new StringReader(xmlAsString))
            {
                var serialiser = new XmlSerializer(typeof(T), xmlRootAttribute);
                return (T)serialiser.Deserialize(reader);
            }
        }
        
        public static T DeserializeFromStream<T>(Stream xmlAsStream)
        {
            var serialiser = new XmlSerializer(typeof(T));
            return (T)serialiser.Deserialize(xmlAsStream);
        } 
        
        public static T DeserializeFromStream<T>(Stream xmlAsStream, string xmlRootName)
        {
            var xmlRootAttribute = new XmlRootAttribute();
            xmlRootAttribute.ElementName = xmlRootName;
            xmlRootAttribute.IsNullable = true;
            
            var serialiser = new XmlSerializer(typeof(T), xmlRootAttribute);
            return (T)serialiser.Deserialize(xmlAsStream);
        }
        
        /// <summary>
        /// Serialize an object into a an Xml file.
        /// </summary>
        /// <typeparam name="T">The object to serialize.</typeparam>
        /// <param name="fileUrl">The location to store the Xml file.</param>
        /// <param name="objectToSerialize">The object to Serialize.</param>
        public static void Serialize<T>(string fileUrl, T objectToSerialize)
        {
            // Missing parent folders are created first; FileMode.Create then truncates an existing
            // file or makes a new one.
            var directory = Path.GetDirectoryName(fileUrl);
            Directory.CreateDirectory(directory);

            var fileStream = new FileStream(fileUrl, FileMode.Create);
            // Disposing this writer also closes fileStream, because xmlSettings has CloseOutput
            // set.
            using (var xmlFile = XmlWriter.Create(fileStream, xmlSettings))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(xmlFile, objectToSerialize, xmlNamespace);
            }
        }

        public static Stream SerializeAsStream<T>(T objectToSerialize)
        {
            // Returned open and rewound to position 0 so the caller can read the XML at once; the
            // caller must dispose it.
            MemoryStream memoryStream = new MemoryStream();
            using (var xmlStream = XmlWriter.Create(memoryStream, xmlSettingsStream))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(xmlStream, objectToSerialize, xmlNamespace);
                memoryStream.Flush();
                memoryStream.Position = 0;
            }

            return memoryStream;
        }
        
        /// <summary>
        /// Writes at the stream's current position and leaves it open, since xmlSettingsStream has
        /// CloseOutput off.
        /// </summary>
        public static void SerializeToStream<T>(Stream stream, T objectToSerialize)
        {
            using (var xmlStream = XmlWriter.Create(stream, xmlSettingsStream))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(xmlStream, objectToSerialize, xmlNamespace);
                stream.Flush();
            }
        }

        public static XmlDocument LoadXmlDocument(string fileUrl)
        {
            if (!File.Exists(fileUrl))
            {
                Log.Error("Error during 'CreateXmlDocument'. File does not exists: " + fileUrl);
                return null;
            }

            using (FileStream fileStream = new FileStream(fileUrl, FileMode.Open, FileAccess.Read))
            {
                var xmlDoc = new XmlDocument();
                // With no resolver, DTDs and external entities named in the document are not
                // fetched during Load.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileStream);
                return xmlDoc;
            }
        }

        public static XmlDocument LoadXmlDocument(Stream stream)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(stream);
            return xmlDoc;
        }
    }
}
