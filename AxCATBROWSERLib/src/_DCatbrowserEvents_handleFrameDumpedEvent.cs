/*
 * Describes a saved snapshot: the filename written, tstamp and tstamp_ns, dto, then width and
 * height as shorts. The constructor order differs from the RGB frame event, where the size comes
 * before the times.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleFrameDumpedEvent
    {
        public string filename;

        public int tstamp;

        public int tstamp_ns;

        public short dto;

        public short width;

        public short height;

        public _DCatbrowserEvents_handleFrameDumpedEvent(string filename, int tstamp, int tstamp_ns, short dto, short width, short height)
        {
            this.filename = filename;
            this.tstamp = tstamp;
            this.tstamp_ns = tstamp_ns;
            this.dto = dto;
            this.width = width;
            this.height = height;
        }
    }
}
