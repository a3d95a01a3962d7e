/*
 * Signature a handler must match to receive resize notifications with width and height.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_resizeEventHandler(object sender, _DCatbrowserEvents_resizeEvent e);
}
