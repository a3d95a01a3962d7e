/*
 * Carries the review position of a notification as an int tstamp and a short dto.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleReviewTimeEvent
    {
        public int tstamp;

        public short dto;

        public _DCatbrowserEvents_handleReviewTimeEvent(int tstamp, short dto)
        {
            this.tstamp = tstamp;
            this.dto = dto;
        }
    }
}
