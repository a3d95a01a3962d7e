/*
 * Signature a handler must match to receive triggered-event notifications with their six values.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleEventTriggeredEventHandler(object sender, _DCatbrowserEvents_handleEventTriggeredEvent e);
}
