/*
 * Maps one dialog instance's component id to and from a serializable record whose single
 * componentId field becomes the JSON key. JsonSessionDialog calls these converters for each item
 * in its instances list.
 */
using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Session.Json {
	[Serializable]
	public class JsonSessionDialogInstance {
		public int componentId;

		public JsonSessionDialogInstance() {
		}

		public static JsonSessionDialogInstance ConvertToJson(SessionDialogInstance instance) {
			return new JsonSessionDialogInstance { componentId = instance.ComponentId };
		}

		public static SessionDialogInstance ConvertFromJson(JsonSessionDialogInstance jsonInstance) {
			return new SessionDialogInstance { ComponentId = jsonInstance.componentId };
		}
	}
}
