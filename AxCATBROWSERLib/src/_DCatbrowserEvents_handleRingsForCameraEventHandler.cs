/*
 * Signature a handler must match to receive a camera's rings string.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleRingsForCameraEventHandler(object sender, _DCatbrowserEvents_handleRingsForCameraEvent e);
}
