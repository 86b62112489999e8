/*
 * Groups session entries under one id; the list is created in the constructor and grows in
 * insertion order through Add.
 */
using System.Collections.Generic;

namespace Lorsavo.LorveVio.MLC.Session {
	public class SessionEntries {
		public SessionEntries(string id) {
			Id = id;
			Entries = new List<SessionEntry>();
		}

		public string Id { get; set; }
		public List<SessionEntry> Entries { get; private set; }

		public void Add(SessionEntry entry) {
			Entries.Add(entry);
		}
	}
}
