/*
 * Tints every child renderer of a spawned path item by multiplying a given color into each
 * renderer's first-seen color. It works both in play mode and in the editor. SetColor fills the
 * renderer list and the saved base colors on first use, and OnDestroy passes each listed renderer
 * to DestroyMaterials.
 */
using Lorsavo.LorveVio.Core.UnityUtils.UnityExtensions;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience {
    public class SpawningPathItem : MonoBehaviour {
        public Renderer[] listRenderers = new Renderer[0];
        private Color[] colorsSaved = new Color[0];

        public void SetColor(Color color) {
            if (listRenderers.Length == 0) {
                listRenderers = GetComponentsInChildren<Renderer>(true);
            }

            // Base colors are captured once, so repeated calls tint from the original color rather
            // than compounding. For example, saved (1, 0.2, 0.4, 1) tinted by (0.5, 1, 1, 1) gives
            // (0.5, 0.2, 0.4, 1) on every call.
            if (colorsSaved.Length != listRenderers.Length) {
                colorsSaved = new Color[listRenderers.Length];
                for (int i = 0; i < listRenderers.Length; ++i) {
                    if (Application.isPlaying) {
                        colorsSaved[i] = listRenderers[i].material.color;
                    } else {
                        // Outside play mode the shared material is replaced by a hidden copy, so
                        // the tint lands on the copy and not on the material asset that other
                        // objects use.
                        Material tempMat = new Material(listRenderers[i].sharedMaterial) { hideFlags = HideFlags.HideAndDontSave };
                        listRenderers[i].sharedMaterial = tempMat;
                        colorsSaved[i] = tempMat.color;
                    }
                }
            }

            for (int i = 0; i < listRenderers.Length; ++i) {
                if (Application.isPlaying) {
                    listRenderers[i].material.color = Vector4.Scale(color, colorsSaved[i]);
                } else {
                    listRenderers[i].sharedMaterial.color = Vector4.Scale(color, colorsSaved[i]);
                }
            }
        }

        private void OnDestroy() {
            for (int i = 0; i < listRenderers.Length; ++i) {
                listRenderers[i].DestroyMaterials();
            }
        }
    }
}
