/*
 * Plays a sprite array on the attached Image as a looping flipbook at a fixed frame rate and can
 * resize the Image to each sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Lorsavo.LorveVio.Experience.UI
{
    [RequireComponent(typeof(Image))]
    public class UIImageAnimation : MonoBehaviour
    {
        public Sprite[] sprites = new Sprite[0];
        public float fps = 1.0f;
        public bool setNativeSize;

        private int currentSpriteIndex = 0;
        private Image image;

        private float timeDiffSum;

        private void UpdateOutput()
        {
            // With an empty array nothing is shown, since the index is never below zero length.
            if (currentSpriteIndex < sprites.Length)
            {
                image.sprite = sprites[currentSpriteIndex];
                if (setNativeSize) image.SetNativeSize();
            }
        }

        private void Start()
        {
            image = transform.GetComponent<Image>();
            UpdateOutput();
        }

        private void Update()
        {
            // Whole frames elapsed are taken from the accumulated time and the remainder is kept.
            // Example: fps 10 with a 0.25 s frame gives offset 2, leaves 0.05 s and advances two
            // sprites, wrapping past the last one.
            timeDiffSum += Time.deltaTime;
            var offset = Mathf.FloorToInt(timeDiffSum * fps);
            timeDiffSum -= (offset / fps);
            currentSpriteIndex += offset;
            if (sprites.Length > 0 && currentSpriteIndex >= sprites.Length) currentSpriteIndex %= sprites.Length;
            UpdateOutput();
        }
    }
}
