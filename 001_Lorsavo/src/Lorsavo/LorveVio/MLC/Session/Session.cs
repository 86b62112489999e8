/*
 * Holds one meeting session's in-memory state: ids, nickname, notes, start and end times, and
 * lists of annotations and shared screenshots. The constructor sets Version to 1 and creates both
 * lists, whose private setters mean callers add to them rather than replace them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Random = System.Random;

namespace Lorsavo.LorveVio.MLC.Session {
	public class Session {
		#region public

		public Session(string id) {
			Id = id;
			Version = 1;
			Annotations = new List<SessionAnnotation>();
			SharedScreenshots = new List<SessionSharedScreenshot>();
		}

		public int Version { get; set; }
		public string SessionDialogId { get; set; }
		public string SessionDialog { get; set; }
		public string Id { get; set; }
		public string UserNickname { get; set; }
		public string Notes { get; set; }
		public DateTime StartTimestamp { get; set; }
		public DateTime EndTimestamp { get; set; }
		public string SessionEntriesId { get; set; }

		public List<SessionAnnotation> Annotations { get; private set; }
		public List<SessionSharedScreenshot> SharedScreenshots { get; private set; }

		#endregion
	}
}
