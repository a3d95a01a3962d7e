/*
 * Holds an error notification's error_code, sub0 and sub1 exactly as supplied; nothing here
 * interprets or range-checks the values.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_generalErrorEvent
    {
        public short error_code;

        public short sub0;

        public short sub1;

        public _DCatbrowserEvents_generalErrorEvent(short error_code, short sub0, short sub1)
        {
            this.error_code = error_code;
            this.sub0 = sub0;
            this.sub1 = sub1;
        }
    }
}
