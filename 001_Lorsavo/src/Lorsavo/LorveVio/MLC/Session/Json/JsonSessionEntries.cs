/*
 * Converts a SessionEntries list to and from its JsonUtility record, keeping the id and the order
 * of entries. Each entry goes through a private dispatcher that checks its runtime type, so
 * slideshow page entries use JsonSlideshowPageEntry and every other entry uses JsonSessionEntry.
 * JsonSessionSerialization calls these converters for its entry-list reads and writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	[Serializable]
	public class JsonSessionEntries {
		public string Id;
		public List<JsonSessionEntry> Entries;

		public JsonSessionEntries() {
		}

		public static JsonSessionEntries ConvertToJson(SessionEntries sessionEntries) {
			JsonSessionEntries jsonSessionEntries = new JsonSessionEntries();

			jsonSessionEntries.Id = sessionEntries.Id;
			jsonSessionEntries.Entries = new List<JsonSessionEntry>();
			// Entries are appended in list order, so the JSON preserves the sequence in which they
			// were recorded.
			foreach (SessionEntry entry in sessionEntries.Entries) {
				jsonSessionEntries.Entries.Add(ConvertToJsonInternal(entry));
			}

			return jsonSessionEntries;
		}

		public static SessionEntries ConvertFromJson(JsonSessionEntries jsonSessionEntries) {
			SessionEntries sessionEntries = new SessionEntries(jsonSessionEntries.Id);

			// A null Entries field in the record makes this loop throw a NullReferenceException.
			foreach (JsonSessionEntry entry in jsonSessionEntries.Entries) {
				sessionEntries.Entries.Add(ConvertFromJsonInternal(entry));
			}

			return sessionEntries;
		}

		private static JsonSessionEntry ConvertToJsonInternal(SessionEntry entry) {
			// SlideshowPageEntry is a SessionEntry subtype, so it has to be tested before the
			// general case, which would otherwise take it.
			if (entry is SlideshowPageEntry) {
				return JsonSlideshowPageEntry.ConvertToJson(entry as SlideshowPageEntry);
			} else {
				return JsonSessionEntry.ConvertToJson(entry);
			}
		}

		private static SessionEntry ConvertFromJsonInternal(JsonSessionEntry entry) {
			if (entry is JsonSlideshowPageEntry) {
				return JsonSlideshowPageEntry.CreateFromJson(entry as JsonSlideshowPageEntry);
			} else {
				return JsonSessionEntry.ConvertFromJson(entry);
			}
		}
	}
}
