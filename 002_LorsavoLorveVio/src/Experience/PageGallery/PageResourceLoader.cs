/*
 * Loads the resources of pages from the repository and keeps them by id. Load walks a page's
 * elements, recursing into groups, and starts a sprite or text request for each id not seen
 * before. It returns one promise that syncs those requests. The layout builder then reads the
 * results through GetSprite and GetText. Videos are not preloaded but requested through GetVideo.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Core.UI.VideoPlayer;
using UnityEngine;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    /// <summary>
    /// Loads the resources of a page from the repository: Load loads the sprites and texts of all
    /// its elements (groups included), and resolves when they are there, so the layout builder can
    /// take them at once. Videos are handed on as their loading promise.
    /// </summary>
    public class PageResourceLoader
    {
        private readonly IRepository repository;
        /// <summary>
        /// Shared by every page this loader loads, so an id is requested from the repository at
        /// most once.
        /// </summary>
        private readonly Dictionary<string, IPromise<Sprite>> sprites = new Dictionary<string, IPromise<Sprite>>();
        private readonly Dictionary<string, IPromise<string>> texts = new Dictionary<string, IPromise<string>>();

        public PageResourceLoader(IRepository repository)
        {
            this.repository = repository;
        }

        public IPromise<SyncInfo> Load(Page page)
        {
            var promises = new List<IPromise>();
            LoadElements(page.Elements, promises);
            // Only requests started by this call are synced; an id requested by an earlier Load is
            // not waited on again.
            return Promise.Sync(promises);
        }

        public Sprite GetSprite(string id)
        {
            IPromise<Sprite> sprite;
            // Returns null for an id that no Load has requested.
            return sprites.TryGetValue(id, out sprite) ? sprite.Data : null;
        }

        public string GetText(string id)
        {
            IPromise<string> text;
            return texts.TryGetValue(id, out text) ? text.Data : null;
        }

        public IPromise<Video> GetVideo(string id)
        {
            // Not cached: each call asks the repository again.
            return repository.LoadVideo(id);
        }

        private void LoadElements(IEnumerable<PageElement> elements, List<IPromise> promises)
        {
            foreach (PageElement element in elements)
            {
                if (element is ImageElement)
                {
                    LoadSprite(((ImageElement)element).ResourceId, promises);
                }
                else if (element is TextElement)
                {
                    string id = ((TextElement)element).TextId;
                    // A text id used twice, on this page or an earlier one, adds no second
                    // request; a null id throws from the dictionary.
                    if (!texts.ContainsKey(id))
                    {
                        texts[id] = repository.LoadText(id);
                        promises.Add(texts[id]);
                    }
                }
                else if (element is VideoElement)
                {
                    string firstFrameId = ((VideoElement)element).FirstFrameId;
                    // A video without a first-frame sprite adds nothing here; its video is left to
                    // GetVideo.
                    if (!string.IsNullOrEmpty(firstFrameId))
                    {
                        LoadSprite(firstFrameId, promises);
                    }
                }
                else if (element is GroupElement)
                {
                    LoadElements(((GroupElement)element).Elements, promises);
                }
            }
        }

        private void LoadSprite(string id, List<IPromise> promises)
        {
            if (!sprites.ContainsKey(id))
            {
                sprites[id] = repository.LoadSprite(id);
                promises.Add(sprites[id]);
            }
        }
    }
}
