/*
 * Signature a handler must match to receive debug-message notifications and their text.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_debugMessageEventHandler(object sender, _DCatbrowserEvents_debugMessageEvent e);
}
