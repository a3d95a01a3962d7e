/*
 * Holds the text of a debug-message notification, stored as given, null included.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_debugMessageEvent
    {
        public string msg;

        public _DCatbrowserEvents_debugMessageEvent(string msg)
        {
            this.msg = msg;
        }
    }
}
