/*
 * Converts a Session to and from a JsonUtility-serializable record. ConvertToJson copies the
 * scalar fields and builds fresh lists by converting each annotation and shared screenshot through
 * their own Json types. ConvertFromJson builds a new Session from the id, which also creates its
 * empty lists, and then fills them item by item in stored order.
 * JsonSessionSerialization.WriteSession and ReadSession are the callers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	[Serializable]
	public class JsonSession {

		public int Version;
		public string Id;
		public DateTime StartTimestamp;
		public DateTime EndTimestamp;
		public string SessionEntriesId;
		public string SessionDialogId;
		public List<JsonSessionAnnotation> Annotations;
		public List<JsonSessionSharedScreenshot> SharedScreenshots;
		public string Notes;

		public JsonSession() {
		}

		public static JsonSession ConvertToJson(Session session) {
			JsonSession jsonSession = new JsonSession();

			jsonSession.Version = session.Version;
			jsonSession.Id = session.Id;
			jsonSession.StartTimestamp = session.StartTimestamp;
			jsonSession.EndTimestamp = session.EndTimestamp;
			jsonSession.SessionEntriesId = session.SessionEntriesId;
			jsonSession.SessionDialogId = session.SessionDialogId;

			// Fresh lists mean the JSON record never shares list objects with the Session it came
			// from.
			jsonSession.Annotations = new List<JsonSessionAnnotation>();
			foreach (SessionAnnotation annotation in session.Annotations) {
				jsonSession.Annotations.Add(JsonSessionAnnotation.ConvertToJson(annotation));
			}

			jsonSession.SharedScreenshots = new List<JsonSessionSharedScreenshot>();
			foreach (SessionSharedScreenshot sharedScreenshot in session.SharedScreenshots) {
				jsonSession.SharedScreenshots.Add(JsonSessionSharedScreenshot.ConvertToJson(sharedScreenshot));
			}

			jsonSession.Notes = session.Notes;

			return jsonSession;
		}

		public static Session ConvertFromJson(JsonSession jsonSession) {
			// Passing the id to the constructor also sets Version to 1 and creates the two empty
			// lists that the loops below fill.
			Session session = new Session(jsonSession.Id);

			// Overwrites the constructor's default version with the stored one.
			session.Version = jsonSession.Version;
			session.StartTimestamp = jsonSession.StartTimestamp;
			session.EndTimestamp = jsonSession.EndTimestamp;
			session.SessionEntriesId = jsonSession.SessionEntriesId;
			session.SessionDialogId = jsonSession.SessionDialogId;

			// A null Annotations or SharedScreenshots list in the record makes these loops throw a
			// NullReferenceException.
			foreach (JsonSessionAnnotation jsonAnnotation in jsonSession.Annotations) {
				session.Annotations.Add(JsonSessionAnnotation.ConvertFromJson(jsonAnnotation));
			}

			foreach (JsonSessionSharedScreenshot jsonSharedScreenshot in jsonSession.SharedScreenshots) {
				session.SharedScreenshots.Add(JsonSessionSharedScreenshot.ConvertFromJson(jsonSharedScreenshot));
			}

			session.Notes = jsonSession.Notes;

			return session;
		}
	}
}
