/*
 * Maps a SessionAnnotation to a flat serializable record of id, name and annotated screen id, and
 * back again. JsonSession uses these two methods for each item in its Annotations list.
 */
using System;

namespace Lorsavo.LorveVio.MLC.Session.Json
{
	[Serializable]
	public class JsonSessionAnnotation {
		public string Id;
		public string Name;
		public string AnnotatedScreenId;

		public JsonSessionAnnotation() {
		}

		public static JsonSessionAnnotation ConvertToJson(SessionAnnotation annotation) {
			// map from one type to another
			return new JsonSessionAnnotation { Id = annotation.Id, Name = annotation.Name, AnnotatedScreenId = annotation.AnnotatedScreenId };
		}

		public static SessionAnnotation ConvertFromJson(JsonSessionAnnotation jsonAnnotation) {
			// The id goes through the constructor and the other two fields through the
			// initializer, so a round trip keeps all three.
			return new SessionAnnotation(jsonAnnotation.Id) { Name = jsonAnnotation.Name, AnnotatedScreenId = jsonAnnotation.AnnotatedScreenId };
		}
	}
}
