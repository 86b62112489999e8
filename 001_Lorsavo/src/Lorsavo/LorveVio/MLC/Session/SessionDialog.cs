/*
 * Holds a meeting's dialog data; Instances starts null and must be set before
 * JsonSessionDialog.ConvertToJson iterates it.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC.Session {
	public class SessionDialog {
		public SessionDialog() {
		}

		public int MeetingDataId { get; set; }
		public DateTime CreatedAtUtcTimestamp { get; set; }

		public List<SessionDialogInstance> Instances { get; set; }
	}
}
