/*
 * Carries the inputs and outputs strings of an audio-settings notification, stored as passed,
 * unparsed.
 */
namespace AxCATBROWSERLib
{
    public class _DCatbrowserEvents_handleAudioConfigEvent
    {
        public string inputs;

        public string outputs;

        public _DCatbrowserEvents_handleAudioConfigEvent(string inputs, string outputs)
        {
            this.inputs = inputs;
            this.outputs = outputs;
        }
    }
}
