/*
 * Extends the entry record with a page number for slideshow page entries. Conversion fills the
 * base fields first and then the page number.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	[Serializable]
	public class JsonSlideshowPageEntry : JsonSessionEntry {
		public JsonSlideshowPageEntry() {
		}

		public int PageNumber { get; set; }

		public static JsonSlideshowPageEntry ConvertToJson(SlideshowPageEntry entry) {
			var jsonEntry = new JsonSlideshowPageEntry();
			Initialize(jsonEntry, entry);
			return jsonEntry;
		}

		public static void Initialize(JsonSlideshowPageEntry jsonEntry, SlideshowPageEntry entry) {
			// Base fields are set first, so the page number is the only field added on top of a
			// normal entry.
			JsonSessionEntry.Initialize(jsonEntry, entry);
			jsonEntry.PageNumber = entry.PageNumber;
		}

		public static SlideshowPageEntry CreateFromJson(JsonSlideshowPageEntry jsonEntry) {
			// The action type is parsed from its stored name, and an unknown name throws as in
			// GetActionType.
			var actionType = GetActionType(jsonEntry.ActionType);
			return new SlideshowPageEntry(jsonEntry.SessionId, jsonEntry.EntryType, jsonEntry.Id, actionType, jsonEntry.PageNumber);
		}
	}
}
