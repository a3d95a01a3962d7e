/*
 * Carries one frame notification's data string, short width and height, tstamp, tstamp_ns and dto.
 * The data field is public and writable because the multicaster copies it back to the caller after
 * handlers run.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleRGBFrameEvent
    {
        public string data;

        public short width;

        public short height;

        public int tstamp;

        public int tstamp_ns;

        public short dto;

        public _DCatbrowserEvents_handleRGBFrameEvent(string data, short width, short height, int tstamp, int tstamp_ns, short dto)
        {
            this.data = data;
            this.width = width;
            this.height = height;
            this.tstamp = tstamp;
            this.tstamp_ns = tstamp_ns;
            this.dto = dto;
        }
    }
}
