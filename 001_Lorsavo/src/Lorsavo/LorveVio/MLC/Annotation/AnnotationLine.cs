using System.Collections.Generic;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Annotation
{
    /// <summary>
    /// One drawn line: its points in screen space and its colour.
    /// </summary>
    public class AnnotationLine
    {
        public List<Vector2> points;
        public Color color;

        public AnnotationLine(List<Vector2> points, Color color)
        {
            this.points = points;
            this.color = color;
        }
    }
}
