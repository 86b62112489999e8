/*
 * Reads and writes sessions, entry lists, annotation data and shared screenshots as UTF-8 JSON on
 * streams, using .json as the file extension. Each Write method converts the model object to its
 * Json counterpart and serializes it with JsonUtility, and each Read method runs the reverse path.
 * Writes start at the stream's current position and leave the stream open, while reads consume it
 * to the end and close it.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	public class JsonSessionSerialization : ISessionSerialization {
		public JsonSessionSerialization() {
		}

		public string FileExtension {
			get { return ".json"; }
		}

		public void WriteSession(Stream stream, Session session) {
			JsonSession jsonSession = JsonSession.ConvertToJson(session);
			SerializeToStream(stream, jsonSession);
		}

		public void WriteSessionEntries(Stream stream, SessionEntries sessionEntries) {
			JsonSessionEntries jsonSessionEntries = JsonSessionEntries.ConvertToJson(sessionEntries);
			SerializeToStream(stream, jsonSessionEntries);
		}

		public void WriteSessionAnnotation(Stream stream, SessionAnnotationData sessionAnnotation) {
			JsonSessionAnnotationData jsonSessionAnnotation = JsonSessionAnnotationData.ConvertToJson(sessionAnnotation);
			SerializeToStream(stream, jsonSessionAnnotation);
		}

		public void WriteSessionSharedScreenshot(Stream stream, SessionSharedScreenshot sessionScreenshot) {
			JsonSessionSharedScreenshot jsonSessionScreenshot = JsonSessionSharedScreenshot.ConvertToJson(sessionScreenshot);
			SerializeToStream(stream, jsonSessionScreenshot);
		}

		public Session ReadSession(Stream stream) {
			JsonSession jsonSession = DeserializeFromStream<JsonSession>(stream);
			return JsonSession.ConvertFromJson(jsonSession);
		}

		public SessionEntries ReadSessionEntries(Stream stream) {
			JsonSessionEntries jsonSessionEntries = DeserializeFromStream<JsonSessionEntries>(stream);
			return JsonSessionEntries.ConvertFromJson(jsonSessionEntries);
		}

		public SessionAnnotationData ReadSessionAnnotation(Stream stream) {
			JsonSessionAnnotationData jsonSessionAnnotation = DeserializeFromStream<JsonSessionAnnotationData>(stream);
			return JsonSessionAnnotationData.ConvertFromJson(jsonSessionAnnotation);
		}

		public SessionSharedScreenshot ReadSessionSharedScreenshot(Stream stream) {
			JsonSessionSharedScreenshot jsonSessionScreenshot = DeserializeFromStream<JsonSessionSharedScreenshot>(stream);
			return JsonSessionSharedScreenshot.ConvertFromJson(jsonSessionScreenshot);
		}

		/// <summary>
		/// GetBytes emits no byte-order mark, so the stream receives exactly the JSON text's bytes;
		/// nothing is flushed or rewound here.
		/// </summary>
		private void SerializeToStream(Stream stream, object jsonObject) {
			string json = JsonUtility.ToJson(jsonObject);
			byte[] bytes = Encoding.UTF8.GetBytes(json);
			stream.Write(bytes, 0, bytes.Length);
		}

		private T DeserializeFromStream<T>(Stream stream) {
			string json;
			// Disposing the reader also closes the stream, so each stream yields one JSON object
			// and can't be read again.
			using (var reader = new StreamReader(stream, Encoding.UTF8)) {
				json = reader.ReadToEnd();
			}

			// JsonUtility matches JSON keys to T's serializable field names, so the Json types'
			// field names form the file format.
			return JsonUtility.FromJson<T>(json);
		}
	}
}
