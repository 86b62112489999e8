/*
 * Converts a SessionDialog to and from a JsonUtility record whose lower-case field names become
 * the JSON keys. The creation time is stored as a long produced by
 * SessionExtension.ConvertUTCDateToUnixMilliseconds and turned back by
 * ConvertUnixMillisecondsToDate. Instances are converted one by one through
 * JsonSessionDialogInstance. Renaming a field changes its key, and files written under the old
 * name will no longer load it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	[Serializable]
	public class JsonSessionDialog {
		public int meetingDataId;
		public long createdAtUtcTimestamp;
		public List<JsonSessionDialogInstance> instances;

		public JsonSessionDialog() {
		}

		public static JsonSessionDialog ConvertToJson(SessionDialog sessionData) {
			JsonSessionDialog jsonSessionData = new JsonSessionDialog();

			jsonSessionData.meetingDataId = sessionData.MeetingDataId;
			jsonSessionData.createdAtUtcTimestamp = SessionExtension.ConvertUTCDateToUnixMilliseconds(sessionData.CreatedAtUtcTimestamp);

			jsonSessionData.instances = new List<JsonSessionDialogInstance>();
			// sessionData.Instances must be non-null here, or the loop throws.
			foreach (SessionDialogInstance instance in sessionData.Instances) {
				jsonSessionData.instances.Add(JsonSessionDialogInstance.ConvertToJson(instance));
			}

			return jsonSessionData;
		}

		public static SessionDialog ConvertFromJson(JsonSessionDialog jsonSessionDialog) {
			SessionDialog sessionData = new SessionDialog();

			sessionData.MeetingDataId = jsonSessionDialog.meetingDataId;
			sessionData.CreatedAtUtcTimestamp = SessionExtension.ConvertUnixMillisecondsToDate(jsonSessionDialog.createdAtUtcTimestamp);

			// A new list is created even when the record holds none, but a null instances field
			// makes the loop below throw.
			sessionData.Instances = new List<SessionDialogInstance>();
			foreach (JsonSessionDialogInstance jsonInstance in jsonSessionDialog.instances) {
				sessionData.Instances.Add(JsonSessionDialogInstance.ConvertFromJson(jsonInstance));
			}

			return sessionData;
		}
	}
}
