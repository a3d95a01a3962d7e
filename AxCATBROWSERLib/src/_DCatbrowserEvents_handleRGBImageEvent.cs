/*
 * Holds an image notification whose pixels come as the int data_ref rather than a string; width,
 * height, tstamp and tstamp_ns are uint and cannot be negative, while dto stays short.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleRGBImageEvent
    {
        public int data_ref;

        public uint width;

        public uint height;

        public uint tstamp;

        public uint tstamp_ns;

        public short dto;

        public _DCatbrowserEvents_handleRGBImageEvent(int data_ref, uint width, uint height, uint tstamp, uint tstamp_ns, short dto)
        {
            this.data_ref = data_ref;
            this.width = width;
            this.height = height;
            this.tstamp = tstamp;
            this.tstamp_ns = tstamp_ns;
            this.dto = dto;
        }
    }
}
