/*
 * Supplies the gallery's pages from a GalleryConfig found for this game object. Initialize fills
 * the injected fields, makes one PageResourceLoader that all pages share and fetches the config,
 * whose pages give ElementCount. LoadElement loads a page's resources, has the layout builder
 * create the page under this transform and caches the promise by page number. ElementLoaded reads
 * that cache, and Reload empties it.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.Serialization;
using Lorsavo.LorveVio.Core.UI.Gallery;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// Provides the pages of a gallery: the pages of the gallery config registered for its object
    /// (registered before it is activated), each laid out by the page layout builder under this
    /// object once its resources are loaded. Initialize calls back when the config is there.
    /// </summary>
    public class GalleryPageProvider : GalleryContentProvider
    {
        [SerializeField]
        private PageLayoutBuilder pageLayoutBuilder;

        [Inject]
        protected ConfigProvider configProvider;

        [Inject]
        protected IRepository repository;

        /// <summary>
        /// Stays empty until the config resolves, so ElementCount is 0 until then.
        /// </summary>
        private List<Page> pages = new List<Page>();
        private PageResourceLoader resourceLoader;
        /// <summary>
        /// Holds one promise per page number, so repeated LoadElement calls for a page share one
        /// load and one page object.
        /// </summary>
        private readonly Dictionary<int, IPromise<RectTransform>> pageObjects = new Dictionary<int, IPromise<RectTransform>>();

        public override int ElementCount
        {
            get { return pages.Count; }
        }

        public override void Initialize(Action callWhenFinished = null)
        {
            // The build-up must come first, because the loader made on the next line takes the
            // injected repository.
            IoCContainer.Instance.BuildUp(this);
            resourceLoader = new PageResourceLoader(repository);
            configProvider.GetConfigAsync<GalleryConfig>(gameObject)
                .Catch(e => Log.Error("No gallery config for " + name + ": " + e.Message))
                .OnResolved(config =>
                {
                    pages = config.Pages;
                    if (callWhenFinished != null)
                    {
                        callWhenFinished();
                    }
                });
        }

        public override bool ElementLoaded(int elementNumber)
        {
            IPromise<RectTransform> pageObject;
            // False both for a page never requested and for one still loading.
            return pageObjects.TryGetValue(elementNumber, out pageObject) && pageObject.IsDone;
        }

        public override void LoadElement(int elementNumber, Action<int, RectTransform> elementLoaded)
        {
            IPromise<RectTransform> pageObject;
            if (!pageObjects.TryGetValue(elementNumber, out pageObject))
            {
                // The list indexer throws when elementNumber is outside the config's pages.
                Page page = pages[elementNumber];
                pageObject = resourceLoader.Load(page).Then(loaded =>
                {
                    RectTransform pageTransform = pageLayoutBuilder.CreatePage(resourceLoader, page, elementNumber);
                    pageTransform.SetParent(transform, false);
                    return pageTransform;
                });
                pageObjects[elementNumber] = pageObject;
            }
            // Each call adds its own callback, so a page requested twice reports the same
            // transform to both callers.
            pageObject.OnResolved(pageTransform => elementLoaded(elementNumber, pageTransform));
        }

        public override void Reload()
        {
            foreach (IPromise<RectTransform> pageObject in pageObjects.Values)
            {
                // Pages still loading are destroyed once they resolve. The loader's resource
                // caches are kept, so rebuilt pages reuse sprites and texts already requested.
                pageObject.OnResolved(pageTransform => Destroy(pageTransform.gameObject));
            }
            pageObjects.Clear();
        }
    }
}
