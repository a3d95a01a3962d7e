/*
 * Signature a handler must match to receive connection-down notifications and their reason.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_connectionDownEventHandler(object sender, _DCatbrowserEvents_connectionDownEvent e);
}
