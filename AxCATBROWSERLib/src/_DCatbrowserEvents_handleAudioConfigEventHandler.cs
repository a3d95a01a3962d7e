/*
 * Signature a handler must match to receive audio-settings notifications with their inputs and
 * outputs.
 */
namespace AxCATBROWSERLib
{
    public delegate void _DCatbrowserEvents_handleAudioConfigEventHandler(object sender, _DCatbrowserEvents_handleAudioConfigEvent e);
}
