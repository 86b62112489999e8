/*
 * Draws a filled ellipse inscribed in the RectTransform as a fan of triangles, one per section.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Lorsavo.LorveVio.Experience.UI
{
	public class UICircle : MaskableGraphic {

		public int sections = 20;

		protected override void OnPopulateMesh(VertexHelper vh) {
			float w = rectTransform.rect.width;
			float h = rectTransform.rect.height;
			
			vh.Clear();

			// Each section adds two rim vertices and the centre, three in all, so its triangle
			// indices start at i * 3. Example: 20 sections give 60 vertices and 20 triangles of 18
			// degrees each; sections of 0 or less draw nothing.
			for (int i = 0; i < sections; i++) {
				UIVertex currentVertex = UIVertex.simpleVert;
				currentVertex.color = color;

				for (int j = 0; j < 2; j++) {
					// Angles i and i + 1 over sections of a full turn, scaled by half the width
					// and half the height around the pivot.
					float x = Mathf.Cos((float)(i + j) / sections * 2 * Mathf.PI) * w / 2;
					float y = Mathf.Sin((float)(i + j ) / sections * 2 * Mathf.PI) * h / 2;

					currentVertex.position = new Vector2(x, y);
					currentVertex.uv0 = new Vector2(0, 0);
					vh.AddVert(currentVertex);
				}

				currentVertex.position = new Vector2(0, 0);
				vh.AddVert(currentVertex);

				vh.AddTriangle(i * 3, i * 3 + 1, i * 3 + 2);
			}
		}
	}
}
