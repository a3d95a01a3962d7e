/*
 * Pairs a camera number with the rings string sent for it; the string is stored as given,
 * unparsed.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleRingsForCameraEvent
    {
        public short camera_number;

        public string rings;

        public _DCatbrowserEvents_handleRingsForCameraEvent(short camera_number, string rings)
        {
            this.camera_number = camera_number;
            this.rings = rings;
        }
    }
}
