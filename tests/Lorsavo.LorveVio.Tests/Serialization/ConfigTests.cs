/*
 * Tests the ConfigProvider taken from the IoC container. Configs come from XML files that the
 * fixture puts in the bundled or persistent location, or from objects registered for an owner or a
 * game object. Results arrive as promises, so errors show up as rejections. Lazy element
 * references, typed references and XmlReference resolve in place or from a src file. The tests
 * also cover localization settings built from their XML model, and an ImageGalleryPage that fills
 * its images and its gallery config from a page config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.IoC;
using Lorsavo.LorveVio.Core.Serialization;
using Lorsavo.LorveVio.Experience.PageGallery;
using Lorsavo.LorveVio.Experience.Project;
using Lorsavo.LorveVio.Project;
using Lorsavo.LorveVio.Tests.Repository;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Serialization
{
    public class ConfigTests : RepositoryFixture
    {
        /// <summary>
        /// Target type for the small configs; only the Name element is read.
        /// </summary>
        public class Item
        {
            public string Name;
        }

        /// <summary>
        /// Field names match the element names of cfg/holder.xml, and each field tries a different
        /// kind of reference.
        /// </summary>
        public class Holder
        {
            public XmlElementLazyRef Inline;
            public XmlElementLazyRef Linked;
            public XmlElementRef<Item> Typed;
            public XmlReference<Item> RefInline;
            public XmlReference<Item> RefLinked;
        }

        /// <summary>
        /// Resolved again on every access, so it always uses the container's current provider.
        /// </summary>
        ConfigProvider Provider { get { return IoCContainer.Instance.Resolve<ConfigProvider>(); } }

        /// <summary>
        /// Sets a private instance field by reflection; a misspelt name leaves GetField returning
        /// null, and SetValue then throws NullReferenceException.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
        }

        // Job 31
        [Fact]
        public void ConfigProviderResolvesReadyPromisedAndReferencedConfigs()
        {
            // The root element is named Thing, and the lazy reference still reads it as an Item.
            Put(Local("cfg/item.xml"), "<Thing><Name>linked</Name></Thing>");
            Put(Bundled("cfg/holder.xml"),
                "<Holder><Inline><Name>inline</Name></Inline><Linked src=\"cfg/item.xml\"/><Typed><Name>typed</Name></Typed>" +
                "<RefInline><Name>ref</Name></RefInline><RefLinked src=\"cfg/ref.xml\"/></Holder>");
            // XmlReference reads the referenced file under the referencing element's name
            Put(Local("cfg/ref.xml"), "<RefLinked><Name>referenced</Name></RefLinked>");
            var holder = Wait(Provider.GetConfigAsync<Holder>("cfg/holder.xml"));

            var owner = new object();
            int changes = 0;
            // Registering the inline element for owner calls the owner's change handler once.
            Provider.SetConfigChangedHandler(owner, p => changes++);
            holder.Inline.RegisterFor(owner);
            Assert.Equal(1, changes);
            var inline = Wait(Provider.GetConfigAsync<Item>(owner));
            Assert.Equal("inline", inline.Name);
            // A second request for the same owner returns the same Item instance.
            Assert.Same(inline, Wait(Provider.GetConfigAsync<Item>(owner)));
            Assert.Equal("linked", Wait(holder.Linked.GetAsync<Item>()).Name);
            // Reading the linked file as a Holder fails, so that promise carries an error.
            Assert.True(holder.Linked.GetAsync<Holder>().HasError);
            // The typed reference is ready at once, without waiting.
            Assert.Equal("typed", holder.Typed.GetAsync().Data.Name);
            Assert.Equal("ref", holder.RefInline.ResolveValue().Data.Name);
            // The linked reference holds no element until it is resolved, and needsResolve turns
            // false once it has been.
            Assert.Null(holder.RefLinked.Element);
            Assert.True(holder.RefLinked.needsResolve());
            Assert.False(holder.RefInline.needsResolve());
            Assert.Equal("referenced", Wait(holder.RefLinked.ResolveValue()).Name);
            Assert.False(holder.RefLinked.needsResolve());
            Assert.Equal("cfg/ref.xml", holder.RefLinked.Source);

            var parent = new GameObject("parent");
            var child = new GameObject("child");
            child.transform.SetParent(parent.transform, false);
            // Only the parent has a config. Asking with true searches up to the parent; asking
            // with false looks only at the child and fails.
            Provider.RegisterConfig(parent, Promise.Resolved(new Item { Name = "promised" }));
            Assert.Equal("promised", Provider.GetConfigForGameObject<Item>(child, true).Data.Name);
            Assert.True(Provider.GetConfigForGameObject<Item>(child, false).HasError);
            // A config registered on the child itself takes precedence, and it is already
            // resolved.
            Provider.RegisterConfig(child, (object)new Item { Name = "ready" });
            Assert.Equal("ready", Provider.GetConfigAsync<Item>(child).Data.Name);
            Assert.NotNull(Provider.GetConfigInfo(child));
            // GetConfigInfo is null for an object with nothing registered.
            Assert.Null(Provider.GetConfigInfo(new object()));
        }

        [Fact]
        public void ConfigErrorsReject()
        {
            Put(Local("empty.xml"), "");
            // An unregistered owner and an empty file both fail without waiting, so Error can be
            // read straight away.
            Assert.Contains("Could not find requested config of type Item for instance", Provider.GetConfigAsync<Item>(new object()).Error.Message);
            // The empty-text exception thrown in Then rejects the load.
            Assert.Equal("empty xmlString from empty.xml", Provider.GetConfigAsync<Item>("empty.xml").Error.Message);
            // A missing file fails only once the load completes, so this one needs WaitError.
            Assert.Contains("Resource-file not found for resourceId none.xml", WaitError(Provider.GetConfigAsync<Item>("none.xml")).Message);
            Assert.Contains("no resource id defined", new XmlReference<Item>().ResolveValue().Error.Message);
        }

        // Job 34
        [Fact]
        public void LocalizationSettingsFromXmlModel()
        {
            var xml = "<Localization><LanguageSettings><DefaultLanguage>de</DefaultLanguage><Languages>" +
                "<Language><Code>de</Code><Icon>flags/de.png</Icon></Language><Language><Code>en</Code><Icon>flags/en.png</Icon></Language>" +
                "</Languages></LanguageSettings></Localization>";
            // The model comes straight from XmlSerializer, and Create copies its default language
            // and each language's code and icon in document order.
            var model = (LocalizationXml)new XmlSerializer(typeof(LocalizationXml)).Deserialize(new StringReader(xml));
            var settings = LocalizationSettings.Create(model);
            Assert.Equal("de", settings.DefaultLanguage);
            Assert.Equal(new[] { "de", "en" }, settings.Languages.ConvertAll(l => l.Code));
            Assert.Equal("flags/en.png", settings.Languages[1].Icon);
            // CreateEmpty leaves the default unset and the list empty, not null.
            var empty = LocalizationSettings.CreateEmpty();
            Assert.Null(empty.DefaultLanguage);
            Assert.Empty(empty.Languages);
        }

        // Job 14
        [Fact]
        public void ImageGalleryPageFillsImagesAndRegistersGalleryConfig()
        {
            Put(Bundled("pages/p1.png"), Png);
            Put(Local("pages/p2.png"), Png);
            // p1 is bundled and p2 is persistent; the bottom-right image reuses p1, and the
            // gallery's Config element is read as an Item.
            Put(Bundled("pages/page.xml"),
                "<PageConfig><TopLeftImage><ResourceId>pages/p1.png</ResourceId></TopLeftImage>" +
                "<BottomLeftImage><ResourceId>pages/p2.png</ResourceId></BottomLeftImage>" +
                "<BottomRightImage><ResourceId>pages/p1.png</ResourceId></BottomRightImage>" +
                "<TopRightGallery><Config><Name>gallery</Name></Config></TopRightGallery></PageConfig>");
            var page = new GameObject("page");
            page.SetActive(false);
            var images = new Image[3];
            for (int i = 0; i < 3; i++) images[i] = new GameObject("image" + i).AddComponent<Image>();
            var gallery = new GameObject("gallery").AddComponent<GalleryPageProvider>();
            gallery.gameObject.SetActive(false);
            var behaviour = page.AddComponent<ImageGalleryPage>();
            Set(behaviour, "topLeftImage", images[0]);
            Set(behaviour, "bottomLeftImage", images[1]);
            Set(behaviour, "bottomRightImage", images[2]);
            Set(behaviour, "galleryPageController", gallery);
            // ref.xml only points at page.xml through src. XmlRootAttribute("Page") lets
            // XmlSerializer read that root into an XmlElementLazyRef, which is registered for the
            // page.
            Put(Local("pages/ref.xml"), "<Page src=\"pages/page.xml\"/>");
            var reference = (XmlElementLazyRef)new XmlSerializer(typeof(XmlElementLazyRef), new XmlRootAttribute("Page"))
                .Deserialize(new StringReader(File.ReadAllText(Local("pages/ref.xml"))));
            Provider.RegisterConfig(page, reference);

            // The page fields were set while inactive; one frame after activation, the images and
            // the gallery are filled.
            page.SetActive(true);
            Host.Step();
            // Sprite names are the full file paths, so the suffix shows which location each image
            // came from.
            Assert.EndsWith("repo/pages/p1.png", images[0].sprite.name);
            Assert.EndsWith("persistent/pages/p2.png", images[1].sprite.name);
            Assert.NotNull(images[2].sprite);
            Assert.True(gallery.gameObject.activeSelf);
            // The page registers the gallery's config for the gallery's game object and activates
            // that object.
            Assert.Equal("gallery", Wait(Provider.GetConfigAsync<Item>(gallery.gameObject)).Name);
        }
    }
}
