/*
 * Carries one component id for an entry in SessionDialog.Instances.
 */
namespace Lorsavo.LorveVio.MLC.Session {
	public class SessionDialogInstance {
		public SessionDialogInstance() {
		}

		public int ComponentId { get; set; }
	}
}
