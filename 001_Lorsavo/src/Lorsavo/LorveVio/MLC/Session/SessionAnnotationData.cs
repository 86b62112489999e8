/*
 * Pairs an annotation's drawn content with its id, screenshot id and annotated screen id; the id
 * is fixed at construction.
 */
using UnityEngine;
using Lorsavo.LorveVio.MLC.Annotation;

namespace Lorsavo.LorveVio.MLC.Session
{
    public class SessionAnnotationData
    {
        public SessionAnnotationData(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
        public string ScreenshotId { get; set; }
        public string AnnotatedScreenId { get; set; }
        public AnnotationData AnnotationData { get; set; }
    }
}
