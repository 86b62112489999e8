/*
 * Holds an annotation's id, display name and annotated screen id; JsonSessionAnnotation converts
 * it to and from JSON.
 */
using Lorsavo.LorveVio.MLC.Annotation;

namespace Lorsavo.LorveVio.MLC.Session
{
    public class SessionAnnotation {
        public SessionAnnotation(string id) {
            Id = id;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string AnnotatedScreenId { get; set; }
    }
}
