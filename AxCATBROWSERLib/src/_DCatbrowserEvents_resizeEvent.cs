/*
 * Holds the width and height reported by a resize notification, both shorts, so neither can exceed
 * 32767.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_resizeEvent
    {
        public short width;

        public short height;

        public _DCatbrowserEvents_resizeEvent(short width, short height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
