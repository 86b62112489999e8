/*
 * Parses key = value lines into a string dictionary and serves lookups from it. Load reads UTF-8
 * lines, joins lines ending in a backslash through ReadMultiLine, and hands each logical line to
 * ProcessLine. ProcessLine skips blanks and '#' comments, splits at the first '=', trims both
 * sides and stores the pair. Each Load replaces the earlier content, and SetProperty or a later
 * duplicate key overwrites an earlier value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;

using Lorsavo.LorveVio.Core.Logger;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>Java-like Properties object.</summary>
    /// <remarks>
    /// <para>
    /// Properties map holds key-value pairs that are mostly of text
    /// type. Each property is stored in a separate text line.
    /// </para>
    /// <para>
    /// Each property can be customized in a hierarchical way by
    /// taking the relative path into account. Spaces are allowed
    /// in the key but not at the beginning.
    /// </para>
    /// </remarks>
    public class Properties
    {
        private const String MultiLineChar = "\\";
        private static readonly char[] Delimiter = new[] { '=' };

        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        private String propertiesName;
        private Dictionary<String, String> properties;

        public Properties()
        {
            properties = new Dictionary<String, String>();
        }

        public void Load(String propertiesName, String propertiesAsString)
        {
            // A null string loads as empty, leaving no properties.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(propertiesAsString ?? string.Empty)))
            {
                Load(propertiesName, memoryStream);
            }
        }

        public void Load(String propertiesName, Stream propertiesAsStream)
        {
            this.propertiesName = propertiesName;
            properties.Clear();

            var multiLine = new StringBuilder();

            using (StreamReader propertiesReader = new StreamReader(propertiesAsStream, Encoding.UTF8))
            {
                var currentLine = 0;
                String line;

                while ((line = propertiesReader.ReadLine()) != null)
                {
                    if (IsMultiLine(line))
                    {
                        var multiLinesRead = ReadMultiLine(propertiesReader, line, multiLine);
                        currentLine += multiLinesRead;
                        line = multiLine.ToString();
                    }

                    ProcessLine(line, ++currentLine);
                }
            }
        }

        public String DumpToString()
        {
            var sb = new StringBuilder();
            foreach (var keyvalue in properties)
            {
                sb.AppendLine(keyvalue.Key + " = " + keyvalue.Value);
            }
            return sb.ToString();
        }

        public String GetProperty(String key)
        {
            String value;
            // A missing key is logged as a warning and returns null; the overload with a default
            // does not log.
            if (!properties.TryGetValue(key, out value))
            {
                Log.WarnFormat("Key '{0}' not found in properties file '{1}'.", key, propertiesName);
            }

            return value;
        }

        public String GetProperty(String key, String defaultValue)
        {
            String value;
            if (!properties.TryGetValue(key, out value))
            {
                value = defaultValue;
            }

            return value;
        }

        public void SetProperty(String key, String value)
        {
            properties[key] = value;
        }

        public List<String> GetAllKeys()
        {
            // Returns a copy, so callers may change it without affecting the map.
            return new List<String>(properties.Keys);
        }

        private bool IsMultiLine(String line)
        {
            return line.EndsWith(MultiLineChar);
        }

        /// <summary>
        /// Resets the shared builder, then appends the first line and each following line with
        /// leading whitespace and trailing backslashes removed. It stops after the first line
        /// without a trailing backslash, or at the end of the stream. Returns how many lines it
        /// read beyond the first, so a backslash on the last line of the stream yields 0.
        /// </summary>
        private int ReadMultiLine(StreamReader reader, String currentLine, StringBuilder multiLine)
        {
            multiLine.Length = 0;
            multiLine.Append(currentLine.TrimEnd(MultiLineChar.ToCharArray()));

            var linesRead = 0;
            String line;
            while ((line = reader.ReadLine()) != null)
            {
                multiLine.Append(line.TrimStart().TrimEnd(MultiLineChar.ToCharArray()));
                ++linesRead;

                if (!IsMultiLine(line))
                {
                    break;
                }
            }

            return linesRead;
        }

        private void ProcessLine(String line, int lineNumber)
        {
            if (String.IsNullOrEmpty(line) || line.StartsWith("#"))
            {
                return;
            }

            // The limit of 2 splits only at the first '=', so "a=b=c" gives key "a" and value
            // "b=c"; a line with no '=' is logged and skipped.
            var keyvalue = line.Split(Delimiter, 2);
            if (keyvalue.Length != 2)
            {
                Log.ErrorFormat("Error in properties file '{0}' in line '{1}'. Missing key or value: {2}.", propertiesName, lineNumber, line);
                return;
            }

            var key = Decode(keyvalue[0]);
            var value = Decode(keyvalue[1]);

            // A key that is empty after trimming, as in " = x", is logged and skipped.
            if (String.IsNullOrEmpty(key))
            {
                Log.ErrorFormat("Error in text-localization file '{0}' in line '{1}'. Empty key: {2}.", propertiesName, lineNumber, line);
                return;
            }

            properties[key] = value;
        }

        private String Decode(String item)
        {
            if (String.IsNullOrEmpty(item))
            {
                return item;
            }

            // Trims the item and turns the two-character sequence backslash-n into a real newline.
            return item.Trim()
                .Replace("\\n", "\n");
        }
    }
}
