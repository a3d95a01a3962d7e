/*
 * Signature a handler must match to receive saved-snapshot notifications with filename and size.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleFrameDumpedEventHandler(object sender, _DCatbrowserEvents_handleFrameDumpedEvent e);
}
