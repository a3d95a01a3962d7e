/*
 * Holds the reason code of a connection-down notification for handlers to read.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_connectionDownEvent
    {
        public short reason;

        public _DCatbrowserEvents_connectionDownEvent(short reason)
        {
            this.reason = reason;
        }
    }
}
