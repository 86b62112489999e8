/*
 * Maps a shared screenshot's URI to and from a serializable record; JsonSession converts each item
 * of its SharedScreenshots list through these methods.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Session.Json
{
	[Serializable]
	public class JsonSessionSharedScreenshot {
		public string Uri;

		public JsonSessionSharedScreenshot() {
		}

		public static JsonSessionSharedScreenshot ConvertToJson(SessionSharedScreenshot sharedScreenshot) {
			// map from one type to another
			return new JsonSessionSharedScreenshot { Uri = sharedScreenshot.Uri };
		}

		public static SessionSharedScreenshot ConvertFromJson(JsonSessionSharedScreenshot jsonSharedScreenshot) {
			return new SessionSharedScreenshot(jsonSharedScreenshot.Uri);
		}
	}
}
