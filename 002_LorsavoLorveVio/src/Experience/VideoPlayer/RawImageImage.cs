/*
 * Shows a repository sprite on the attached `NativeRawImage`. `Awake` injects dependencies and
 * starts the load. `OnEnable` reloads if the promise was dropped, and once the promise resolves it
 * sets the texture and the sprite's normalized sub-rectangle. `OnDisable` drops the promise, so
 * the next enable loads again.
 */
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UnityUtils;

using UnityEngine;

namespace Lorsavo.LorveVio.Experience.VideoPlayer
{
    [RequireComponent(typeof(NativeRawImage))]
    public class RawImageImage : MonoBehaviourWithLogger
    {
        [SerializeField]
        private string imageResource;

        private NativeRawImage image;
        private IPromise<Sprite> sprite;

        [Inject]
        protected IRepository repository;

        private void Awake()
        {
            // Injection must come before `repository` is used on the line below.
            IoCContainer.Instance.BuildUp(this);
            image = GetComponent<NativeRawImage>();
            sprite = repository.LoadSprite(imageResource, false, true);
        }
            
        private void OnEnable()
        {
            if (sprite == null)
                sprite = repository.LoadSprite(imageResource, false, true);

            sprite.OnResolved(s => {
                // Converts the sprite's pixel rect to UV fractions. A rect (64,0,64,32) in a
                // 256x128 texture gives (0.25,0,0.25,0.25).
                image.uvRect = new Rect(s.rect.x / s.texture.width, s.rect.y / s.texture.height, s.rect.width / s.texture.width, s.rect.height / s.texture.height);
                image.texture = s.texture;
            });
        }

        private void OnDisable()
        {
            if (sprite != null)
                sprite = null;
        }
    }
}
