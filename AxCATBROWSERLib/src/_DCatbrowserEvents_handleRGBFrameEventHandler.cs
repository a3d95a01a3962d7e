/*
 * Signature a handler must match for frame notifications; it may replace e.data.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleRGBFrameEventHandler(object sender, _DCatbrowserEvents_handleRGBFrameEvent e);
}
