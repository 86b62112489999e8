/*
 * Fills a three-image page from configuration. Awake asks the config provider for the PageConfig
 * registered for this GameObject, then loads the three sprites from the repository and assigns
 * them once all have resolved. In the same step it registers the nested TopRightGallery config for
 * the gallery provider's GameObject and activates it. Sprite loading and gallery activation run
 * independently, so the gallery may appear before the images do.
 */
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Serialization;
using Lorsavo.LorveVio.Experience.PageGallery;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Project
{
    public class ImageGalleryPage : MonoBehaviour
    {
        private static readonly Lorsavo.LorveVio.Core.Logger.ILogger Log = LoggerFactory.GetLoggerForClass();

        #region Private Scene Serialized References
        [SerializeField]
        private Image topLeftImage;

        [SerializeField]
        private Image bottomLeftImage;

        [SerializeField]
        private Image bottomRightImage;

        [SerializeField]
        private GalleryPageProvider galleryPageController;
        #endregion

        #region Dependencies
        [Inject]
        protected ConfigProvider configProvider;

        [Inject]
        protected IRepository repository;
        #endregion

        #region Unity Lifecycle
        private void Awake()
        {
            // Fills the [Inject] fields; this must come before any use of configProvider or
            // repository.
            IoCContainer.Instance.BuildUp(this);
            IPromise<PageConfig> promise = configProvider.GetConfigAsync<PageConfig>(gameObject);

            // A null promise means no configuration is known for this object; the images stay
            // unset and the gallery is never activated here.
            if (promise == null)
            {
                Log.Error("No Configuration found for context " + gameObject.name);
            }
            else
            {
                promise.OnResolved(LoadPageConfig);
            }
        }
        #endregion

        #region Configuration
        private void LoadPageConfig(PageConfig pageConfig)
        {
            IPromise<Sprite> p1 = repository.LoadSprite(pageConfig.TopLeftImage.ResourceId);
            IPromise<Sprite> p2 = repository.LoadSprite(pageConfig.BottomLeftImage.ResourceId);
            IPromise<Sprite> p3 = repository.LoadSprite(pageConfig.BottomRightImage.ResourceId);

            // Sync resolves only after all three loads have resolved, so the images are set
            // together in one call rather than one by one.
            Promise.Sync(p1, p2, p3)
                   .OnResolved(_ => ResourceLoaded(p1.Data, p2.Data, p3.Data));

            // Registered before activation, so a config lookup that the gallery object makes as it
            // activates can already find it.
            configProvider.RegisterConfig(galleryPageController.gameObject, pageConfig.TopRightGallery.Config);

            galleryPageController.gameObject.SetActive(true);
        }
        #endregion
        #region ResourceLoading
        private void ResourceLoaded(Sprite topLeft, Sprite bottomLeft, Sprite bottomRight)
        {
            topLeftImage.sprite = topLeft;
            bottomLeftImage.sprite = bottomLeft; 
            bottomRightImage.sprite = bottomRight;
        }
        #endregion

        #region Nested Types
        [XmlRoot("PageConfig")]
        public class PageConfig
        {
            [XmlElement("TopLeftImage")]
            public ImageElement TopLeftImage;
            [XmlElement("BottomLeftImage")]
            public ImageElement BottomLeftImage;
            [XmlElement("BottomRightImage")]
            public ImageElement BottomRightImage;
            [XmlElement("TopRightGallery")]
            public TopRightGallery TopRightGallery;
        }

        [XmlRoot("TopRightGallery")]
        public class TopRightGallery
        {
            [XmlElement("Config")]
            public XmlElementLazyRef Config;
        }
        #endregion
    }
}
