/*
 * Carries a triggered-event notification: event number and name, ring number, tstamp with dto, and
 * the cameras string. The constructor copies all six values in the order the multicaster passes
 * them, without parsing cameras or checking ranges.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleEventTriggeredEvent
    {
        public short event_number;

        public string event_name;

        public short ring_number;

        public int tstamp;

        public short dto;

        public string cameras;

        public _DCatbrowserEvents_handleEventTriggeredEvent(short event_number, string event_name, short ring_number, int tstamp, short dto, string cameras)
        {
            this.event_number = event_number;
            this.event_name = event_name;
            this.ring_number = ring_number;
            this.tstamp = tstamp;
            this.dto = dto;
            this.cameras = cameras;
        }
    }
}
