/*
 * Tests that a vertical page builder turns a page description (pivot, padding, spacing and text,
 * image, video and group elements) into a tree of UI layout components whose sizes follow from the
 * builder's rect, the page padding and scale, and the size of each resource. Each test starts the
 * app, writes the image, text and video resources into the repository, loads them through a
 * resource loader for a few frames, and only then asks the builder for the page. Sizes are checked
 * on the layout elements found by their generated names.
 */
using System.IO;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Repository;
using Lorsavo.LorveVio.Experience.PageGallery;
using Lorsavo.LorveVio.Experience.VideoPlayer;
using Lorsavo.LorveVio.Tests.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.UI
{
    public class PageLayoutTests : StartTest
    {
        /// <summary>
        /// The page padding leaves 400 - 10 - 20 = 370 units of width, which is the basis of the
        /// image, text, video and group sizes asserted below.
        /// </summary>
        const string PageXml = @"<Page>
  <Pivot x='0.5' y='1' />
  <Padding left='10' right='20' top='30' bottom='40' />
  <Spacing>5</Spacing>
  <Elements>
    <Image><ResourceId>images/wide.png</ResourceId></Image>
    <Text>
      <Padding left='5' right='5' top='0' bottom='0' />
      <TextId>texts/intro.txt</TextId>
      <FontElement><FontSize>20</FontSize><LineSpacing>1.5</LineSpacing><Alignment>MiddleLeft</Alignment></FontElement>
    </Text>
    <Video><Scale>0.5</Scale><ResourceId>videos/intro.mp4</ResourceId><FirstFrameId>images/wide.png</FirstFrameId><Volume>0.3</Volume></Video>
    <Group>
      <Padding left='10' right='10' top='0' bottom='0' />
      <Spacing>10</Spacing>
      <Elements><Image><ResourceId>images/square.png</ResourceId></Image><Text><TextId>texts/intro.txt</TextId></Text></Elements>
    </Group>
  </Elements>
</Page>";

        /// <summary>
        /// The resource sizes drive the expected layout: wide.png is 740 x 100, square.png 100 x
        /// 100, tall.png 100 x 400, and the video is 320 x 180 with 10 frames.
        /// </summary>
        void WriteResources()
        {
            Directory.CreateDirectory(Repo("images"));
            Directory.CreateDirectory(Repo("texts"));
            Directory.CreateDirectory(Repo("videos"));
            File.WriteAllBytes(Repo("images/wide.png"), new Texture2D(740, 100).EncodeToPNG());
            File.WriteAllBytes(Repo("images/square.png"), new Texture2D(100, 100).EncodeToPNG());
            File.WriteAllBytes(Repo("images/tall.png"), new Texture2D(100, 400).EncodeToPNG());
            File.WriteAllText(Repo("texts/intro.txt"), "a\nb");
            File.WriteAllBytes(Repo("videos/intro.mp4"), VideoTests.Mp4(320, 180, 10));
        }

        // A builder over a 400 x 600 rect.
        static VerticalPageLayoutBuilder Builder(bool isScaleToFit)
        {
            // The video prefab carries a player component so that the builder can instantiate it
            // for video elements.
            var videoPrefab = new GameObject("VideoPlayer", typeof(RectTransform));
            videoPrefab.AddComponent<VideoPlayerBase>();
            var go = new GameObject("Builder", typeof(RectTransform));
            // The object is inactive while the component is added, so the builder does not wake up
            // until the prefab and fit mode have been injected; it is enabled only after that.
            go.SetActive(false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(400f, 600f);
            var builder = go.AddComponent<VerticalPageLayoutBuilder>();
            Host.SetSerializedFields(builder, "videoPrefab", videoPrefab, "isScaleToFit", isScaleToFit);
            go.SetActive(true);
            return builder;
        }

        static RectTransform Create(VerticalPageLayoutBuilder builder, Page page, int pageNumber)
        {
            // The page resources are loaded first and given three frames to finish, because
            // CreatePage reads the loaded textures, texts and videos from the loader.
            var loader = new PageResourceLoader(IoCContainer.Instance.Resolve<IRepository>());
            loader.Load(page);
            Host.Step(3);
            return builder.CreatePage(loader, page, pageNumber);
        }

        static void Size(float width, float height, float actualWidth, float actualHeight)
        {
            // Both sizes are compared to three decimal places, because the layout math is done in
            // floats.
            Assert.Equal(width, actualWidth, 3);
            Assert.Equal(height, actualHeight, 3);
        }

        static T Find<T>(RectTransform page, string name) where T : Component
        {
            // Inactive children are included, and the page root itself is checked too, so the
            // first component in hierarchy order with that exact name wins; null means no match.
            foreach (T component in page.GetComponentsInChildren<T>(true))
            {
                if (component.name == name) return component;
            }
            return null;
        }

        [Fact]
        public void APageOfTextImageVideoAndGroupIsLaidOutWithItsPaddingSpacingAndScale()
        {
            Start("apps/one-scene.xml");
            WriteResources();
            var page = (Page)new XmlSerializer(typeof(Page)).Deserialize(new StringReader(PageXml));

            // The root keeps the builder's width of 400 and a height of zero, since its height
            // comes from the content size fitter asserted below.
            RectTransform root = Create(Builder(true), page, 4);

            var layout = root.GetComponent<VerticalLayoutGroup>();
            Assert.Equal(new Vector2(400f, 0f), root.sizeDelta);
            Assert.Equal(new Vector2(0.5f, 1f), root.pivot);
            Assert.Equal(new[] { 10, 20, 30, 40 }, new[] { layout.padding.left, layout.padding.right, layout.padding.top, layout.padding.bottom });
            Assert.Equal(5f, layout.spacing);
            Assert.Equal(ContentSizeFitter.FitMode.MinSize, root.GetComponent<ContentSizeFitter>().verticalFit);

            var image = Find<LayoutElement>(root, "Image (images/wide.png)");
            Assert.Same(root, image.transform.parent);
            // The wide image fills the 370 padded width, so its 740 x 100 texture scales by 0.5 to
            // 370 x 50.
            Size(370f, 50f, image.minWidth, image.minHeight);

            var text = Find<Text>(root, "Text (texts/intro.txt)");
            // The element's own padding sits on a wrapping vertical layout group, so the text is
            // one level below the root.
            Assert.Equal(5, text.transform.parent.GetComponent<VerticalLayoutGroup>().padding.left);
            Assert.Equal("a\nb", text.text);
            Assert.Equal(20, text.fontSize);
            Assert.Equal(TextAnchor.MiddleLeft, text.alignment);
            // The width is 370 minus the element padding of 5 + 5 = 360. The height of 60 matches
            // two lines ("a" and "b") at font size 20 times line spacing 1.5.
            Size(360f, 60f, text.GetComponent<LayoutElement>().preferredWidth, text.GetComponent<LayoutElement>().preferredHeight);

            var video = root.GetComponentInChildren<VideoPlayerBase>(true);
            Assert.True(video.gameObject.activeSelf);
            // A video scale of 0.5 gives 370 * 0.5 = 185 units of width. The first frame is the
            // 740-wide image named by FirstFrameId, and the element number is the page number
            // passed to Create.
            Assert.Equal(new Vector2(185f, 0f), video.GetComponent<RectTransform>().sizeDelta);
            Assert.Equal(740, video.FirstFrame.texture.width);
            Assert.Equal(new[] { 4f, 0.3f }, new[] { video.ElementNumber, video.Volume });
            Assert.True(video.Video.IsDone && !video.Video.HasError);

            var group = Find<HorizontalLayoutGroup>(root, "Group");
            Assert.Equal(10f, group.spacing);
            // The group's padding leaves 370 - 20 = 350, minus the spacing of 10 leaves 340,
            // shared by two children at 170 each.
            Assert.Equal(170f, Find<LayoutElement>(root, "Image (images/square.png)").minWidth);
            Assert.Same(group.transform, Find<Text>(group.GetComponent<RectTransform>(), "Text (texts/intro.txt)").transform.parent);
        }

        [Fact]
        public void AnImageFitsOrFillsTheWidthOfItsScaledPage()
        {
            Start("apps/one-scene.xml");
            WriteResources();
            // With a page scale of 0.5 the builder's 400 x 600 rect becomes 200 x 300.
            var page = new Page { Scale = 0.5f };
            page.Elements.Add(new ImageElement { ResourceId = "images/tall.png" });

            var fit = Find<LayoutElement>(Create(Builder(true), page, 0), "Image (images/tall.png)");
            var fill = Find<LayoutElement>(Create(Builder(false), page, 0), "Image (images/tall.png)");

            // Fit takes the smaller of 200 / 100 and 300 / 400, so the 100 x 400 image scales by
            // 0.75 to 75 x 300. Fill matches the width of 200, scaling by 2 to 200 x 800.
            Size(75f, 300f, fit.minWidth, fit.minHeight);
            Size(200f, 800f, fill.minWidth, fill.minHeight);
        }
    }
}
