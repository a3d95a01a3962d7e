/*
 * Plays one of six embedded alarm sounds through a single shared NAudio WaveOut device, and can
 * repeat it until told to stop. All state is static, so every caller shares one device and one
 * current sound. Play first calls Stop, then records the effect, volume and repeat flag, loads the
 * chosen resource into the device and starts playback. When playback ends, the PlaybackStopped
 * handler restarts the same sound if the repeat flag is still set. Stop clears that flag first, so
 * an explicit stop ends the loop.
 */
using LPRCommon.Utility.ErrorHandler;
using NAudio.Wave;
using System;
using System.IO;

namespace LPRCommon.Alerts
{
    public class AlertSoundEffectsClass
    {
        /// <summary>
        /// Set by Play when a repeating sound is requested. Cleared by Stop and by the stop handler
        /// just before each replay, and the replay then sets it again.
        /// </summary>
        protected static bool bRepeat;
        protected static int SoundEffect;
        protected static float Volume;
        /// <summary>
        /// Created once, when the class is first used, and reused by every Play call. It is given a
        /// fresh reader through Init each time.
        /// </summary>
        protected static WaveOut waveOutDevice = CreateNewWaveOutDevice();

        protected static WaveOut CreateNewWaveOutDevice()
        {
            WaveOut w = new WaveOut();
            w.PlaybackStopped += tmp_PlaybackStopped;
            // Without winmm (Mono on Linux) the device's finalizer would throw and end the process.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) GC.SuppressFinalize(w);
            return w;
        }

        /// <summary>
        /// Runs whenever the device stops, whether the sound reached its end or Stop was called.
        /// Because Stop clears bRepeat before stopping the device, an explicit stop never replays.
        /// A natural end with bRepeat set replays the stored effect and volume with repeat still
        /// on.
        /// </summary>
        private static void tmp_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (!bRepeat)
                return;
            bRepeat = false;
            Play(SoundEffect, Volume, true);
        }

        /// <summary>
        /// The flag is cleared before the device stops so the PlaybackStopped handler sees it as
        /// off. Errors raised by the device are logged, not thrown.
        /// </summary>
        public static void Stop()
        {
            bRepeat = false;
            try
            {
                waveOutDevice.Stop();
            }
            catch (Exception err1)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error stopping sound.", err1);
            }
        }

        /// <summary>
        /// Valid values of soundeffect are 0 to 5. Any other value skips Init and goes straight to
        /// setting the volume and playing. The volume is handed to WaveOut.Volume, which takes
        /// values from 0 to 1.
        /// </summary>
        public static void Play(int soundeffect, float volume, bool repeat = false)
        {
            Stop();
            if (bRepeat)
                return;

            bRepeat = repeat;
            SoundEffect = soundeffect;
            Volume = volume;

            try
            {
                // Case 0 reads a WAV resource directly, while cases 1 to 5 wrap MP3 byte resources
                // in a MemoryStream for Mp3FileReader.
                switch (soundeffect)
                {
                    case 0:
                    {
                        WaveFileReader mem = new WaveFileReader(Properties.Resources.Air_Horn);
                        waveOutDevice.Init(mem);
                        break;
                    }
                    case 1:
                    {
                        Mp3FileReader mem = new Mp3FileReader(new MemoryStream(Properties.Resources.anydo_popup));
                        waveOutDevice.Init(mem);
                        break;
                    }
                    case 2:
                    {
                        Mp3FileReader mem = new Mp3FileReader(new MemoryStream(Properties.Resources.bells));
                        waveOutDevice.Init(mem);
                        break;
                    }
                    case 3:
                    {
                        Mp3FileReader mem = new Mp3FileReader(new MemoryStream(Properties.Resources.bells_bells));
                        waveOutDevice.Init(mem);
                        break;
                    }
                    case 4:
                    {
                        Mp3FileReader mem = new Mp3FileReader(new MemoryStream(Properties.Resources.gonged_gonging));
                        waveOutDevice.Init(mem);
                        break;
                    }
                    case 5:
                    {
                        Mp3FileReader mem = new Mp3FileReader(new MemoryStream(Properties.Resources.nuclear_alarm));

                        waveOutDevice.Init(mem);
                        break;
                    }
                }
                // The volume is set on every call, so a replay triggered by the stop handler uses
                // the value stored in Volume.
                waveOutDevice.Volume = volume;
                waveOutDevice.Play();
            }
            catch (Exception err1)
            {
                GlobalErrorHandler.LogMessage(LogLevelEnum.Error, "Error stopping sound.", err1);
            }
        }
    }
}
