/*
 * Records one action in a session: the session, the time, the type and id of the thing acted on,
 * and its ActionType. The short constructor stamps DateTime.UtcNow, while the longer one takes a
 * stored time so that loading keeps the original. After construction only SessionId and Message
 * can change.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Session {
	public class SessionEntry {
		#region public

		public SessionEntry(string sessionId, string entryType, string id, ActionType actionType) {
			SessionId = sessionId;
			Timestamp = DateTime.UtcNow;
			EntryType = entryType;
			Id = id;
			ActionType = actionType;
		}

		public SessionEntry(string sessionId, DateTime timestamp, string entryType, string id, ActionType actionType) {
			SessionId = sessionId;
			Timestamp = timestamp;
			EntryType = entryType;
			Id = id;
			ActionType = actionType;
		}

		public string SessionId { get; set; }
		public DateTime Timestamp { get; private set; }
		public string EntryType { get; private set; }
		public string Id { get; private set; }
		public ActionType ActionType { get; private set; }
		public string Message { get; set; }

		#endregion

		#region static public

		/// <summary>
		/// EntryType is the entity's runtime class name, so renaming that class changes what new
		/// entries record.
		/// </summary>
		public static SessionEntry Create(string sessionId, IEntity entity, ActionType actionType) {
			return new SessionEntry(sessionId, entity.GetType().Name, entity.Id, actionType);
		}

		#endregion
	}
}
