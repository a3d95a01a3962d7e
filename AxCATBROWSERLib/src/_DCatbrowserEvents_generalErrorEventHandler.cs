/*
 * Signature a handler must match to receive general-error notifications with their three codes.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_generalErrorEventHandler(object sender, _DCatbrowserEvents_generalErrorEvent e);
}
