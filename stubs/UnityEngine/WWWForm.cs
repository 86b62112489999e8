// Part of the stand-in for the Unity engine: a form sent as a WWW post body, url-encoded, or
// multipart/form-data (RFC 7578) once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<string> names = new List<string>();
        readonly List<byte[]> values = new List<byte[]>();
        readonly List<string> fileNames = new List<string>();
        readonly List<string> types = new List<string>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, Encoding.UTF8.GetBytes(value), null, "text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            multipart = true;
            Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }

        void Add(string name, byte[] value, string fileName, string type)
        {
            names.Add(name);
            values.Add(value);
            fileNames.Add(fileName);
            types.Add(type);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                var result = new Dictionary<string, string>();
                result["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                var body = new MemoryStream();
                for (int i = 0; i < names.Count; i++)
                {
                    if (multipart)
                    {
                        string head = "--" + boundary + "\r\nContent-Type: " + types[i] + "\r\nContent-Disposition: form-data; name=\"" + names[i] + "\""
                            + (fileNames[i] != null ? "; filename=\"" + fileNames[i] + "\"" : "") + "\r\n\r\n";
                        Write(body, Encoding.UTF8.GetBytes(head));
                        Write(body, values[i]);
                        Write(body, Encoding.ASCII.GetBytes("\r\n"));
                    }
                    else
                    {
                        string pair = (i > 0 ? "&" : "") + Uri.EscapeDataString(names[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(values[i]));
                        Write(body, Encoding.ASCII.GetBytes(pair));
                    }
                }
                if (multipart) Write(body, Encoding.ASCII.GetBytes("--" + boundary + "--\r\n"));
                return body.ToArray();
            }
        }

        static void Write(Stream s, byte[] bytes) { s.Write(bytes, 0, bytes.Length); }
    }
}
