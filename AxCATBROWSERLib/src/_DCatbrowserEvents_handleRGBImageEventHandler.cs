/*
 * Signature a handler must match to receive image notifications carrying data_ref.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleRGBImageEventHandler(object sender, _DCatbrowserEvents_handleRGBImageEvent e);
}
