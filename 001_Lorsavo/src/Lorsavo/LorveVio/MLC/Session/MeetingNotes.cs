/*
 * Holds the meeting notes text and a one-shot select-all flag, and forwards Initialize, Show and
 * Hide to Controller, which must be assigned before any of them is called.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session {
	public class MeetingNotes {
		public MeetingNotes() {
			Text = string.Empty;
		}

		public string Text { get; set; }
		public bool SelectAll { get; set; }
		public MeetingNotesController Controller { get; set; }

		public void Initialize(LorveVioApp lorveVioApp) {
			Controller.Initialize(this, lorveVioApp);
		}

		public void Show() {
			Controller.Show();
		}

		public void Hide() {
			Controller.Hide();
		}
	}
}
