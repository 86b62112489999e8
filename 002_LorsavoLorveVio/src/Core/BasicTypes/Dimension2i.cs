/*
 * Mutable integer width and height pair, copied by value; ToString prints both fields in a
 * labelled, bracketed form.
 */
namespace Lorsavo.LorveVio.Core.BasicTypes
{
    public struct Dimension2i
    {
        public int Width;
        public int Height;

        public Dimension2i(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }

        public override string ToString()
        {
            return $"[Dimension2i: Width={Width}, Height={Height}]";
        }
    }
}
