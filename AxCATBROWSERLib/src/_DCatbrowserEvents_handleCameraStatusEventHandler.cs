/*
 * Signature a handler must match to receive camera-status notifications with their camera details.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleCameraStatusEventHandler(object sender, _DCatbrowserEvents_handleCameraStatusEvent e);
}
