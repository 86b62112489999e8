/*
 * Turns a Page description into a Unity UI hierarchy that stacks its elements top to bottom. Awake
 * must run before CreatePage: it caches the component's own RectTransform, whose size sets the
 * page width, and it creates the font cache. CreatePage stores the resource loader and page number
 * in fields and builds a root with a vertical layout. It then hands each element to a per-type
 * builder. Each builder may first wrap its element in a padding group. Groups lay their children
 * out side by side, and text takes its font settings from the element, falling back to the
 * inspector FontStyle.
 */
using System;
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.BasicTypes;
using Lorsavo.LorveVio.Core.Logger;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.Core.Utils;
using Lorsavo.LorveVio.Core.Utils.Extensions;
using Lorsavo.LorveVio.Experience.VideoPlayer;
using UnityEngine;
using UnityEngine.UI;

namespace Lorsavo.LorveVio.Experience.PageGallery
{
    public class VerticalPageLayoutBuilder : PageLayoutBuilder
    {
        private static readonly ILogger Log = LoggerFactory.GetLoggerForClass();

        /// <summary>
        /// Inspector-editable text defaults. Each value is used whenever a TextElement's
        /// FontElement is absent or leaves that field null; the colour is always taken from here.
        /// </summary>
        [Serializable]
        public class FontStyle
        {
            [SerializeField]
            private Font fontType;

            [SerializeField]
            private int fontSize = 32;

            [SerializeField]
            private Color fontColor = new Color(0, 0, 0, 1);

            [SerializeField]
            private float lineSpacing = 1f;

            [SerializeField]
            private TextAnchor alignment = TextAnchor.UpperCenter;

            public Font FontType
            {
                get { return fontType; }
                set { fontType = value; }
            }

            public int FontSize
            {
                get { return fontSize; }
                set { fontSize = value; }
            }

            public Color FontColor
            {
                get { return fontColor; }
                set { fontColor = value; }
            }

            public float LineSpacing
            {
                get { return lineSpacing; }
                set { lineSpacing = value; }
            }

            public TextAnchor Alignment
            {
                get { return alignment; }
                set { alignment = value; }
            }
        }

        ///////////////////////////////////////////////////////////
        // Inspector properties
        ///////////////////////////////////////////////////////////

        [SerializeField] private GameObject videoPrefab;
        /// <summary>
        /// Fallback font settings for text; Awake fills in a built-in Arial font if no font is
        /// assigned.
        /// </summary>
        [SerializeField] private FontStyle fontStyle;
        /// <summary>
        /// Chooses FitToTarget when true and FillToTarget when false, but only for images placed
        /// directly on the page; images inside groups always use FillToTarget.
        /// </summary>
        [SerializeField] private bool isScaleToFit;

        ///////////////////////////////////////////////////////////
        // Private fields
        ///////////////////////////////////////////////////////////

        private RectTransform contentRect;
        /// <summary>
        /// pageNumber and resourceLoader are written by CreatePage and read by the Create* helpers,
        /// so those helpers only work during a CreatePage call.
        /// </summary>
        private int pageNumber;
        private PageResourceLoader resourceLoader;
        /// <summary>
        /// Cache of fonts keyed by resource path; it also stores paths whose load returned null, so
        /// Resources.Load runs once per path.
        /// </summary>
        private Dictionary<string, Font> mapFonts;

        /// <summary>
        /// Builds and returns a new page root that has no parent and is still inactive, so the
        /// caller must parent and activate it. Page.Scale shrinks or grows the page relative to
        /// this component's own rect.
        /// </summary>
        public override RectTransform CreatePage(PageResourceLoader resourceLoader, Page page, int pageNumber)
        {
            this.resourceLoader = resourceLoader;
            this.pageNumber = pageNumber;

            // Get the page size

            float contentWidth = contentRect.rect.width*page.Scale;
            float contentHeight = contentRect.rect.height*page.Scale;

            // Create the page

            RectTransform rootTransform = CreateGameObjectWithComponent<RectTransform>();
            rootTransform.gameObject.SetActive(false); // Disable to avoid multiple refreshes
            
            rootTransform.name = "Page";
            rootTransform.sizeDelta = new Vector2(contentWidth, 0); // Get size from content
            rootTransform.anchorMin = page.Pivot;
            rootTransform.anchorMax = page.Pivot;
            rootTransform.pivot = page.Pivot;

            VerticalLayoutGroup verticalLayout = rootTransform.gameObject.AddComponent<VerticalLayoutGroup>();
            // Page.Padding is a Vector4 read as (left, right, top, bottom).
            verticalLayout.padding = ConvertToRectOffset(page.Padding);
            verticalLayout.spacing = page.Spacing;
            verticalLayout.childAlignment = TextAnchor.UpperCenter;
            verticalLayout.childForceExpandWidth = false;
            verticalLayout.childForceExpandHeight = false;

            ContentSizeFitter sizeFitter = rootTransform.gameObject.AddComponent<ContentSizeFitter>();
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained; // Size was assigned above
            sizeFitter.verticalFit = ContentSizeFitter.FitMode.MinSize; // set the page size to the layout size

            Vector2 contentSize = new Vector2();
            // Example: a 1000x800 rect at Scale 0.9 gives 900x720; padding (20, 20, 10, 10) leaves
            // contentSize 860x700 for the elements.
            contentSize.x = contentWidth - verticalLayout.padding.left - verticalLayout.padding.right;
            contentSize.y = contentHeight - verticalLayout.padding.top - verticalLayout.padding.bottom;
            
            // Call CreateImage(), CreateText() and CreateVideo() in a loop)
            foreach (PageElement element in page.Elements)
            {
                // Element types not matched here are skipped silently; groups are only handled at
                // this top level.
                if (element is ImageElement)
                {
                    CreateImage(rootTransform, contentSize, isScaleToFit, element as ImageElement);
                }
                else if (element is TextElement)
                {
                    CreateText(rootTransform, contentSize, element as TextElement);
                }
                else if (element is VideoElement)
                {
                    CreateVideo(rootTransform, contentSize.x, element as VideoElement);
                }
                else if (element is GroupElement)
                {
                    CreateGroup(rootTransform, contentSize.x, element as GroupElement);
                }
            }

            return rootTransform;
        }

        /// <summary>
        /// Editor-time check that logs an error when the video prefab is unassigned.
        /// </summary>
        private void OnValidate()
        {
            if (videoPrefab == null)
            {
                Log.Error("Reference to the Prefab 'videoPrefab' is missing.");
            }
        }

        /// <summary>
        /// Initialises state that CreatePage and GetFontType rely on.
        /// </summary>
        private void Awake()
        {
            contentRect = GetComponent<RectTransform>();

            mapFonts = new Dictionary<string, Font>();

            if (fontStyle.FontType == null)
            {
                fontStyle.FontType = Resources.GetBuiltinResource<Font>("Arial.ttf");
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // Create Image
        ///////////////////////////////////////////////////////////////////////

        private void CreateImage(RectTransform rootTransform, Vector2 contentSize, bool isScaleToFit,
            ImageElement imageElement)
        {
            // Create padding group
            
            RectOffset padding = ConvertToRectOffset(imageElement.Padding);
            // Returns rootTransform itself when the padding is all zero, otherwise a new padded
            // wrapper to parent the image under.
            RectTransform parentTransform = CreatePaddingGroup(rootTransform, contentSize.x, padding);

            // Decrease the bounds of the content size by the padding

            contentSize.x -= (padding.left + padding.right);
            // contentSize is a struct copy, so shrinking it here does not affect the caller's
            // value or sibling elements.
            contentSize.y -= (padding.bottom + padding.top);

            // Get the image
                
            Image resourceImage = CreateGameObjectWithComponent<Image>();
            resourceImage.name = string.Format("Image ({0})", imageElement.ResourceId);
            resourceImage.rectTransform.SetParent(parentTransform, false);
            resourceImage.preserveAspect = true;
            resourceImage.sprite = resourceLoader.GetSprite(imageElement.ResourceId);
            // The sprite's pixel rect is the basis for the displayed size.
            Vector2 sourceSize = resourceImage.sprite.rect.size;

            // Calculate the scale factor

            var scaleType = isScaleToFit ? ScaleType.FitToTarget : ScaleType.FillToTarget;
            // The isScaleToFit parameter, not the field, decides here; CreateGroup passes false.
            Vector2 scale = ScaleUtil.ScaleToTarget(sourceSize, contentSize, scaleType);
            // The element's own Scale multiplies both axes of the computed factor.
            scale.Scale(new Vector2(imageElement.Scale, imageElement.Scale));

            // Get the actual size of the image based on the scale
                
            LayoutElement layoutElement = resourceImage.gameObject.AddComponent<LayoutElement>();
            // Example: a 400x200 sprite with a factor of (2, 2) and element Scale 0.5 gives (1,
            // 1), so the minimum size is 400x200. The layout group uses these minimums to size the
            // image.
            layoutElement.minWidth = sourceSize.x*scale.x;
            layoutElement.minHeight = sourceSize.y*scale.y;
        }

        ///////////////////////////////////////////////////////////////////////
        // CreateText
        ///////////////////////////////////////////////////////////////////////

        private void CreateText(RectTransform rootTransform, Vector2 contentSize, TextElement textElement)
        {
            // Create padding group
            
            RectOffset padding = ConvertToRectOffset(textElement.Padding);
            // Same padding handling as CreateImage, including the by-value contentSize.
            RectTransform parentTransform = CreatePaddingGroup(rootTransform, contentSize.x, padding);

            // Decrease the bounds of the content size by the padding

            contentSize.x -= (padding.left + padding.right);
            contentSize.y -= (padding.bottom + padding.top);

            // Create Text

            Text newText = CreateGameObjectWithComponent<Text>();
            newText.name = string.Format("Text ({0})", textElement.TextId);
            newText.text = resourceLoader.GetText(textElement.TextId);
            // Lines below the rect are allowed to spill, so the preferred height measured below
            // reflects all of the text.
            newText.verticalOverflow = VerticalWrapMode.Overflow;
            // Each of these getters prefers the element's FontElement value and falls back to
            // fontStyle.
            newText.font = GetFontType(textElement);
            newText.fontSize = GetFontSize(textElement);
            // Text colour cannot be overridden per element.
            newText.color = fontStyle.FontColor;
            newText.alignment = GetAlignment(textElement);
            newText.lineSpacing = GetLineSpacing(textElement);
            
            // Set the size of the text 

            var textWidth = contentSize.x *textElement.Scale;
            // The width must be set before measuring, because the preferred height depends on how
            // the text wraps at this width.
            newText.rectTransform.sizeDelta = new Vector2(textWidth, 0);

            // Add the size to the layout element

            LayoutElement layout = newText.gameObject.AddComponent<LayoutElement>();
            layout.preferredWidth = textWidth;
            // Measured while the text is not yet parented, and the result is fixed as the minimum
            // too, so the layout group cannot squeeze the text shorter than its wrapped height.
            layout.preferredHeight = LayoutUtility.GetPreferredHeight(newText.rectTransform);
            layout.minWidth = layout.preferredWidth;
            layout.minHeight = layout.preferredHeight;

            // Assict the element
            newText.rectTransform.SetParent(parentTransform, false);
        }

        ///////////////////////////////////////////////////////////////////////
        // CreateVideo
        ///////////////////////////////////////////////////////////////////////

        private void CreateVideo(RectTransform rootTransform, float contentWidth, VideoElement videoElement)
        {
            // Create padding group
            
            RectOffset padding = ConvertToRectOffset(videoElement.Padding);
            // parentWidth is the width left inside the padding; the video gets that width times
            // its Scale. The height passed to SetSize is 0.
            RectTransform parentTransform = CreatePaddingGroup(rootTransform, contentWidth, padding);

            float parentWidth = contentWidth - padding.left - padding.right;

            // Put the content into a layout group with padding
            // This is to avoid that the content size will change when the padding changed

            var videoPlayer = PrefabUtils.Instantiate(videoPrefab, null, parentTransform, false);
            var videoPlayerBase = videoPlayer.GetComponent<VideoPlayerBase>();
            videoPlayerBase.SetVideo(resourceLoader.GetVideo(videoElement.ResourceId));
            videoPlayerBase.SetSize(new Vector2(parentWidth * videoElement.Scale, 0));
            // The first-frame sprite is optional; an empty or null id leaves the player's default.
            if (!string.IsNullOrEmpty(videoElement.FirstFrameId))
            {
                videoPlayerBase.SetFirstFrame(resourceLoader.GetSprite(videoElement.FirstFrameId));
            }
            // The page number set by CreatePage is passed on to the player.
            videoPlayerBase.SetElementNumber(pageNumber);
            videoPlayerBase.SetVolume(videoElement.Volume);

            // The instance is explicitly activated once every setting is applied.
            videoPlayer.SetActive(true);
        }

        /// <summary>
        /// Lays the group's children out side by side. Nested groups and unknown element types
        /// inside it are skipped.
        /// </summary>
        private void CreateGroup(RectTransform root, float contentWidth, GroupElement groupElement)
        {
            // Parent object
            
            RectTransform parentGroup = CreateGameObjectWithComponent<RectTransform>();
            parentGroup.name = "Group";
            parentGroup.SetParent(root, false);
            parentGroup.pivot = new Vector2(0.5f, 1);
            
            
            // The minimum width makes the group span the full available width.
            LayoutElement layout = parentGroup.gameObject.AddComponent<LayoutElement>();
            layout.minWidth = contentWidth;
                
            HorizontalLayoutGroup horizontalLayout = parentGroup.gameObject.AddComponent<HorizontalLayoutGroup>();
            horizontalLayout.padding = ConvertToRectOffset(groupElement.Padding);
            horizontalLayout.spacing = groupElement.Spacing;
            horizontalLayout.childAlignment = TextAnchor.UpperCenter;
            // Forced width expansion shares any leftover width evenly among the children.
            horizontalLayout.childForceExpandWidth = true;
            horizontalLayout.childForceExpandHeight = false;

            Vector2 contentSize;
            // Each child gets an equal share of what remains after padding and gaps. Example:
            // width 860, horizontal padding 20, spacing 10 and 3 elements give (860 - 20 - 20) / 3
            // ≈ 273.3.
            contentSize.x = (contentWidth - horizontalLayout.padding.horizontal - groupElement.Spacing * (groupElement.Elements.Count - 1)) / groupElement.Elements.Count;
            // Height 0 is the target height given to every child of the group.
            contentSize.y = 0;

            foreach (PageElement element in groupElement.Elements)
            {
                if (element is ImageElement)
                {
                    CreateImage(parentGroup, contentSize, false, element as ImageElement);
                }
                else if (element is TextElement)
                {
                    CreateText(parentGroup, contentSize, element as TextElement);
                }
                else if (element is VideoElement)
                {
                    CreateVideo(parentGroup, contentSize.x, element as VideoElement);
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////
        // CreatePaddingGroup
        ///////////////////////////////////////////////////////////////////////
        
        private RectTransform CreatePaddingGroup(RectTransform root, float contentWidth, RectOffset padding)
        {

            // All-zero padding reuses root, so an element without padding attaches directly to its
            // parent.
            if (padding.left == 0 && padding.right == 0 && padding.top == 0 && padding.bottom == 0)
            {
                return root; // Do not need extra group
            }

            RectTransform paddingGroup = CreateGameObjectWithComponent<RectTransform>();
            paddingGroup.name = "PaddingGroup";
            paddingGroup.SetParent(root, false);
            // The top-centre pivot matches the UpperCenter alignment of the parent layouts.
            paddingGroup.pivot = new Vector2(0.5f, 1);

            LayoutElement layout = paddingGroup.gameObject.AddComponent<LayoutElement>();
            // The minimum width uses the full width before padding is removed, so the wrapper
            // fills its slot and the padding sits inside it.
            layout.minWidth = contentWidth;

            VerticalLayoutGroup verticalLayout = paddingGroup.gameObject.AddComponent<VerticalLayoutGroup>();
            verticalLayout.padding = padding;
            verticalLayout.childAlignment = TextAnchor.UpperCenter;
            verticalLayout.childForceExpandWidth = false;
            verticalLayout.childForceExpandHeight = false;

            return paddingGroup;
        }
        
        ///////////////////////////////////////////////////////////////////////
        // Convert Vector4 to RectOffset
        ///////////////////////////////////////////////////////////////////////
        
        private RectOffset ConvertToRectOffset(Vector4 padding)
        {
            // RectOffset takes (left, right, top, bottom); the casts truncate toward zero, so 12.7
            // becomes 12.
            return new RectOffset((int)padding.x, (int)padding.y, (int)padding.z, (int)padding.w);
        }
        
        ///////////////////////////////////////////////////////////////////////
        // CreateGameObjecrWithComponent - replaces AddComponent
        ///////////////////////////////////////////////////////////////////////

        private T CreateGameObjectWithComponent<T>() where T : Component
        {
            // Each call makes a new GameObject at the scene root; callers parent it themselves.
            var newObject = new GameObject();
            return newObject.AddComponent<T>();
        }

        /// <summary>
        /// Loads a named font from Resources once per path through mapFonts. If the load fails, it
        /// logs an error on every use and returns the inspector font.
        /// </summary>
        private Font GetFontType(TextElement textElement)
        {
            if (textElement.FontElement != null && textElement.FontElement.FontType != null)
            {
                var assetName = textElement.FontElement.FontType;
                Font font;
                if (!mapFonts.TryGetValue(assetName, out font))
                {
                    font = Resources.Load<Font>(assetName);
                    // A null result is cached as well, so a missing font path is not loaded again.
                    mapFonts.Add(assetName, font);
                }
                if (font == null)
                {
                    Log.ErrorFormat("Can not find the font '{0}' in the an asset resource folder", assetName);
                    font = fontStyle.FontType;
                }
                return font;
            }

            return fontStyle.FontType;
        }

        /// <summary>
        /// FontSize, LineSpacing and Alignment on FontElement are nullable; a null FontElement or a
        /// null field falls back to fontStyle. GetLineSpacing and GetAlignment work the same way.
        /// </summary>
        private int GetFontSize(TextElement textElement)
        {
            if (textElement.FontElement != null)
            {
                if (textElement.FontElement.FontSize != null)
                {
                    return (int) textElement.FontElement.FontSize;
                }
            }
            return fontStyle.FontSize;
        }

        private float GetLineSpacing(TextElement textElement)
        {
            if (textElement.FontElement != null)
            {
                if (textElement.FontElement.LineSpacing != null)
                {
                    return (float)textElement.FontElement.LineSpacing;
                }
            }
            return fontStyle.LineSpacing;
        }

        private TextAnchor GetAlignment(TextElement textElement)
        {
            if (textElement.FontElement != null)
            {
                if (textElement.FontElement.Alignment != null)
                {
                    return (TextAnchor)textElement.FontElement.Alignment;
                }
            }
            return fontStyle.Alignment;
        }
    }
}
