/*
 * Converts a SessionEntry to and from a record made entirely of strings for JsonUtility. The
 * timestamp is written with a fixed millisecond pattern and read back with the same pattern, and
 * ActionType travels as its enum member name. Initialize is public so that subclasses such as
 * JsonSlideshowPageEntry can fill the shared fields first.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	[Serializable]
	public class JsonSessionEntry {
		public string SessionId;
		public string Timestamp;
		public string EntryType;
		public string Id;
		public string ActionType;
		public string Message;

		/// <summary>
		/// T and Z are literal characters, and fff keeps milliseconds, so sub-millisecond ticks are
		/// dropped: .1234567 seconds reads back as .123.
		/// </summary>
		private const string TimestampFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

		public JsonSessionEntry() {
		}

		public static JsonSessionEntry ConvertToJson(SessionEntry entry) {
			JsonSessionEntry jsonEntry = new JsonSessionEntry();
			Initialize(jsonEntry, entry);
			return jsonEntry;
		}

		public static void Initialize(JsonSessionEntry jsonEntry, SessionEntry entry) {
			jsonEntry.SessionId = entry.SessionId;
			jsonEntry.Timestamp = FormatTimestamp(entry.Timestamp);
			jsonEntry.EntryType = entry.EntryType;
			jsonEntry.Id = entry.Id;
			// ToString gives the member name, which GetActionType parses back.
			jsonEntry.ActionType = entry.ActionType.ToString();
			jsonEntry.Message = entry.Message;
		}

		public static SessionEntry ConvertFromJson(JsonSessionEntry jsonEntry) {
			DateTime timestamp = ParseTimestamp(jsonEntry.Timestamp);
			ActionType actionType = GetActionType(jsonEntry.ActionType);

			return new SessionEntry(jsonEntry.SessionId, timestamp, jsonEntry.EntryType, jsonEntry.Id, actionType) { Message = jsonEntry.Message };
		}

		public static ActionType GetActionType(string actionTypeAsString) {
			// Enum.Parse is case-sensitive here and throws ArgumentException for an unknown name
			// and ArgumentNullException for null.
			return (ActionType)Enum.Parse(typeof(ActionType), actionTypeAsString);
		}

		public static string FormatTimestamp(DateTime timestamp) {
			return timestamp.ToString(TimestampFormat);
		}

		public static DateTime ParseTimestamp(string timestamp) {
			// ParseExact throws a FormatException when the text doesn't match the pattern exactly;
			// the null provider means the current culture is used.
			return DateTime.ParseExact(timestamp, TimestampFormat, null);
		}
	}
}
