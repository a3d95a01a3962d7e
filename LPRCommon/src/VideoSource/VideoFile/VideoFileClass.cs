/*
 * Plays a recorded video as a camera source (CameraConfig.VideoSource "file", path in
 * VideoPlaybackFile). Formats read with plain .NET and System.Drawing:
 * - Motion-JPEG AVI (RIFF "AVI ", each video chunk "##dc"/"##db" in "movi" holding one JPEG),
 *   played at the rate in its main header (dwMicroSecPerFrame); OpenDML "AVIX" parts are read too;
 * - any other file System.Drawing opens as a picture (JPEG, PNG, BMP, a multi-frame GIF or TIFF),
 *   its frames shown in turn at FramesPerSecond;
 * - a folder: its .jpg/.jpeg/.png/.bmp/.gif files in name order at FramesPerSecond.
 * Playback loops until StopPlaying. A missing or unreadable file is reported through ErrorEvent
 * and nothing is played.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.LPR;
using LPRCommon.Utility.ErrorHandler;
using LPRCommon.Utility.SystemTools;

namespace LPRCommon.VideoSource.VideoFile
{
    /// <summary>
    /// PlayLoop runs on its own thread and hands each decoded frame to the base class queue. The
    /// base's processing thread raises NewFrameReceived, so a slow subscriber makes the base drop
    /// queued frames instead of slowing the file's pace.
    /// </summary>
    public class VideoFileClass : VideoSourceClass
    {
        /// <summary>
        /// Rate for pictures and folders, and for an AVI whose header gives no rate.
        /// </summary>
        public int FramesPerSecond { get; set; } = 10;

        public string FileName { get; protected set; }
        /// <summary>
        /// Turns false as soon as StopPlaying clears PlayThread, even before the thread has
        /// finished.
        /// </summary>
        public bool IsPlaying { get { return PlayThread != null; } }

        private TrackedThread PlayThread;
        /// <summary>
        /// Written by the caller's thread and read by the play thread before every frame.
        /// </summary>
        private volatile bool StopRequested;

        // One entry per frame: for an AVI the (offset, length) of its JPEG, for pictures an index.
        private List<KeyValuePair<long, int>> AviFrames;
        private List<string> FolderFiles;
        private Image Picture;
        private int PictureFrames;
        /// <summary>
        /// Milliseconds between frames, taken from FramesPerSecond and replaced by the AVI header's
        /// rate when one is found.
        /// </summary>
        private int FrameIntervalMs;

        public bool StartPlaying(string filename)
        {
            // Ends any running playback and releases its picture first, so calling StartPlaying
            // again restarts cleanly with the new file.
            StopPlaying();
            FileName = filename;
            try
            {
                if (string.IsNullOrWhiteSpace(filename))
                {
                    FireErrorEvent(LogLevelEnum.Error, "VideoFile: no video file configured.");
                    return false;
                }
                // Open reports its own failures through ErrorEvent; the catch covers exceptions
                // from opening or decoding, such as an image System.Drawing cannot read.
                if (!Open(filename))
                    return false;
            }
            catch (Exception ex)
            {
                FireErrorEvent(LogLevelEnum.Error, "VideoFile: unable to open " + filename + ": " + ex.Message);
                return false;
            }

            // StopPlaying left the flag set, so it is cleared before the new thread reads it.
            StopRequested = false;
            StartProcessingPendingFrames();
            PlayThread = new TrackedThread(PlayLoop);
            PlayThread.Name = "Video file " + Path.GetFileName(filename);
            PlayThread.Start();
            FireErrorEvent(LogLevelEnum.Info, "VideoFile: playing " + filename);
            return true;
        }

        public void StopPlaying()
        {
            StopRequested = true;
            TrackedThread t = PlayThread;
            PlayThread = null;
            // A thread cannot join itself, so when StopPlaying runs on the play thread, e.g. from
            // an ErrorEvent handler raised in PlayLoop, it only sets the flag. Otherwise the wait
            // is bounded at 2 s.
            if (t != null && t.Thread != System.Threading.Thread.CurrentThread)
                t.Join(2000);
            StopProcessingPendingFrames();
            // Released after the wait for the play thread, since ReadFrame copies frames out of
            // Picture.
            if (Picture != null)
                Picture.Dispose();
            Picture = null;
        }

        private bool Open(string filename)
        {
            // Open sets exactly one of these three. PlayLoop and ReadFrame choose the playback
            // mode by testing them in this order.
            AviFrames = null; FolderFiles = null; Picture = null;
            // FramesPerSecond 10 gives 100 ms, and 3 gives 333 by integer division. A value of 0
            // or below is treated as 1, giving 1000 ms.
            FrameIntervalMs = 1000 / Math.Max(1, FramesPerSecond);

            if (Directory.Exists(filename))
            {
                string[] ext = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };
                // Extensions are compared in lower case, so ".JPG" matches. Only the folder's own
                // files are listed. Ordinal order puts "frame10.jpg" before "frame2.jpg".
                FolderFiles = Directory.GetFiles(filename).Where(f => ext.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .OrderBy(f => f, StringComparer.Ordinal).ToList();
                return Found(FolderFiles.Count, filename);
            }
            if (!File.Exists(filename))
            {
                FireErrorEvent(LogLevelEnum.Error, "VideoFile: file not found: " + filename);
                return false;
            }

            // FileShare.ReadWrite lets a file that another process still holds open for writing be
            // read.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] head = new byte[12];
                // The 12-byte RIFF header is the tag "RIFF", a 4-byte size and the form type "AVI
                // ". Any other file, including one shorter than 12 bytes, falls through to
                // System.Drawing.
                if (fs.Read(head, 0, 12) == 12 && Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "AVI ")
                {
                    AviFrames = new List<KeyValuePair<long, int>>();
                    ReadAviIndex(fs);
                    return Found(AviFrames.Count, filename);
                }
            }

            // Image.FromFile keeps the file open until Picture is disposed in StopPlaying.
            Picture = Image.FromFile(filename);
            // Frames are counted along the time dimension; a picture without one plays as a single
            // repeated frame.
            PictureFrames = Picture.FrameDimensionsList.Contains(FrameDimension.Time.Guid) ? Picture.GetFrameCount(FrameDimension.Time) : 1;
            return Found(PictureFrames, filename);
        }

        private bool Found(int frames, string filename)
        {
            if (frames > 0)
                return true;
            FireErrorEvent(LogLevelEnum.Error, "VideoFile: no frames found in " + filename);
            return false;
        }

        /// <summary>
        /// Walks the RIFF chunks of every part ("AVI " then any "AVIX"), collecting video chunks.
        /// </summary>
        private void ReadAviIndex(FileStream fs)
        {
            BinaryReader r = new BinaryReader(fs);
            // Each part's size counts from its form type. The next part starts 8 + size bytes on,
            // plus a pad byte when size is odd: a part of size 1000 at 0 is followed by one at
            // 1008. The loop ends at a non-RIFF tag or when fewer than 12 bytes remain.
            long riffStart = 0;
            while (riffStart + 12 <= fs.Length)
            {
                fs.Position = riffStart;
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                long size = r.ReadUInt32();
                fs.Position += 4; // form type
                if (id != "RIFF")
                    break;
                // Chunks start after the 12-byte part header. The end is capped at the file
                // length, so a truncated file's declared size cannot send the walk past its end.
                ReadChunks(r, riffStart + 12, Math.Min(fs.Length, riffStart + 8 + size));
                riffStart += 8 + size + (size & 1);
            }
        }

        /// <summary>
        /// Recursive walk over the chunks between pos and end. A LIST's data opens with a 4-byte
        /// list type, so its children run from data + 4 to data + size, capped at the parent's end.
        /// This is how both the header list and "movi" are reached.
        /// </summary>
        private void ReadChunks(BinaryReader r, long pos, long end)
        {
            Stream fs = r.BaseStream;
            while (pos + 8 <= end)
            {
                fs.Position = pos;
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                uint size = r.ReadUInt32();
                long data = pos + 8;
                if (id == "LIST")
                {
                    ReadChunks(r, data + 4, Math.Min(end, data + size));
                }
                else if (id == "avih" && size >= 4)
                {
                    // The first field of avih is microseconds per frame: 40000 gives 40 ms (25
                    // fps), and anything under 1000 becomes 1 ms. A zero keeps the FramesPerSecond
                    // interval.
                    uint usPerFrame = r.ReadUInt32();
                    if (usPerFrame > 0)
                        FrameIntervalMs = (int)Math.Max(1, usPerFrame / 1000);
                }
                else if (id.Length == 4 && (id.EndsWith("dc") || id.EndsWith("db")) && char.IsDigit(id[0]) && size > 0)
                {
                    // Stores the offset of the chunk's data, past its 8-byte header, so ReadFrame
                    // reads the JPEG directly. Empty chunks are skipped, and only the first
                    // character of the stream number is checked.
                    AviFrames.Add(new KeyValuePair<long, int>(data, (int)size));
                }
                // Chunks are word-aligned: a chunk at 100 with size 5 is followed by one at 100 +
                // 8 + 5 + 1 = 114.
                pos = data + size + (size & 1);
            }
        }

        private void PlayLoop()
        {
            // Found guaranteed count > 0, so the modulo in the loop is safe; i wraps to 0 after
            // the last frame, which makes playback loop.
            int count = AviFrames != null ? AviFrames.Count : FolderFiles != null ? FolderFiles.Count : PictureFrames;
            Stopwatch clock = Stopwatch.StartNew();
            long due = 0;
            long frameNumber = 0;
            int failures = 0;

            // Open's stream was closed when its using block ended, so the loop opens its own
            // stream for the AVI's frames.
            FileStream fs = AviFrames != null ? new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : null;
            try
            {
                for (int i = 0; !StopRequested; i = (i + 1) % count)
                {
                    Bitmap bmp = null;
                    try
                    {
                        // failures counts over the whole playback, including later loops, so at
                        // most three skipped frames are ever reported.
                        bmp = ReadFrame(fs, i);
                    }
                    catch (Exception ex)
                    {
                        // A frame that does not decode is skipped; the first few are reported.
                        if (failures++ < 3)
                            FireErrorEvent(LogLevelEnum.Warning, "VideoFile: frame " + i + " of " + FileName + " skipped: " + ex.Message);
                    }

                    if (bmp != null)
                    {
                        VideoFrameClass frame = new VideoFrameClass();
                        using (bmp)
                            frame.Bitmap = new Image<Bgr, byte>(bmp);
                        frame.Width = frame.Bitmap.Width;
                        frame.Height = frame.Bitmap.Height;
                        // Wall-clock time of decoding, not a time taken from the file.
                        frame.TimeStamp = DateTime.Now;
                        frame.FrameNumber = frameNumber++;
                        EnqueuePendingFrame(frame);
                    }

                    // Keeps the file's pace: each frame is due one interval after the previous one.
                    due += FrameIntervalMs;
                    // With 100 ms frames, the fifth frame is due at 500; if the clock reads 480
                    // the loop sleeps 20. Smaller lags are caught up by not sleeping. A lag beyond
                    // a second resets the schedule to now rather than rushing through frames.
                    long wait = due - clock.ElapsedMilliseconds;
                    if (wait > 0)
                        System.Threading.Thread.Sleep((int)wait);
                    else if (wait < -1000)
                        due = clock.ElapsedMilliseconds;
                }
            }
            catch (Exception ex)
            {
                // Ends the loop; PlayThread stays set, and IsPlaying true, until StopPlaying.
                FireErrorEvent(LogLevelEnum.Error, "VideoFile: playback of " + FileName + " stopped: " + ex.Message);
            }
            finally
            {
                if (fs != null)
                    fs.Dispose();
            }
        }

        private Bitmap ReadFrame(FileStream fs, int index)
        {
            if (AviFrames != null)
            {
                // FileStream.Read may return fewer bytes than asked, so reading repeats until the
                // buffer is full or the file ends. A short read decodes what was read.
                byte[] jpeg = new byte[AviFrames[index].Value];
                fs.Position = AviFrames[index].Key;
                int read = 0;
                while (read < jpeg.Length)
                {
                    int n = fs.Read(jpeg, read, jpeg.Length - read);
                    if (n <= 0) break;
                    read += n;
                }
                using (MemoryStream ms = new MemoryStream(jpeg, 0, read))
                using (Image img = Image.FromStream(ms))
                    return new Bitmap(img);
            }
            if (FolderFiles != null)
            {
                using (Image img = Image.FromFile(FolderFiles[index]))
                    return new Bitmap(img);
            }
            // SelectActiveFrame changes the shared image's current frame, so selecting a frame and
            // copying it are done under one lock.
            lock (Picture)
            {
                if (PictureFrames > 1)
                    Picture.SelectActiveFrame(FrameDimension.Time, index);
                return new Bitmap(Picture);
            }
        }
    }
}
