using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using Lorsavo.LorveVio.Core.UnityUtils;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.VideoPlayer
{
    /// <summary>
    /// The video of a page element, set up by the page layout builder: the video to play, its size
    /// (width; a height of 0 is left to the layout), the sprite shown before it plays, the number of
    /// its page and its volume.
    /// </summary>
    [RequireComponent(typeof(NativeRawImage))]
    public class VideoPlayerBase : MonoBehaviourWithLogger
    {
        public IPromise<Video> Video { get; private set; }
        public Sprite FirstFrame { get; private set; }
        public int ElementNumber { get; private set; }
        public float Volume { get; private set; }

        public void SetVideo(IPromise<Video> video)
        {
            Video = video;
        }

        public void SetSize(Vector2 size)
        {
            GetComponent<RectTransform>().sizeDelta = size;
        }

        public void SetFirstFrame(Sprite sprite)
        {
            FirstFrame = sprite;
            GetComponent<NativeRawImage>().texture = sprite.texture;
        }

        public void SetElementNumber(int elementNumber)
        {
            ElementNumber = elementNumber;
        }

        public void SetVolume(float volume)
        {
            Volume = volume;
        }
    }
}
