/*
 * Maps each slideshow element to a builder for it. Page, row and generic item builders are
 * returned as interfaces. Image, video and text items get their own dedicated builder types.
 */
namespace Lorsavo.LorveVio.MLC
{
    public interface ISlideshowBuilderFactory
    {
        ISlideshowPageBuilder CreatePageBuilder(SlideshowPage page);
        ISlideshowPageRowBuilder CreateRowBuilder(SlideshowPageRow row);
        ISlideshowPageItemBuilder CreateItemBuilder(SlideshowPageItem item);
        SlideshowPageItemImageBuilder CreateImageBuilder(SlideshowPageItemImage imageItem);
        SlideshowPageItemVideoBuilder CreateVideoBuilder(SlideshowPageItemVideo videoItem);
        SlideshowPageItemTextBuilder CreateTextBuilder(SlideshowPageItemText textItem);
    }
}
