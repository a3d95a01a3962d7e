/*
 * Holds a camera-status notification: the camera number, the up flag and camera_name, copied
 * unchanged from the multicaster's arguments.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleCameraStatusEvent
    {
        public short camera;

        public bool up;

        public string camera_name;

        public _DCatbrowserEvents_handleCameraStatusEvent(short camera, bool up, string camera_name)
        {
            this.camera = camera;
            this.up = up;
            this.camera_name = camera_name;
        }
    }
}
