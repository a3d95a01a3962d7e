/*
 * Signature a handler must match to receive review-time notifications with tstamp and dto.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleReviewTimeEventHandler(object sender, _DCatbrowserEvents_handleReviewTimeEvent e);
}
