/*
 * Carries one camera frame, with the motion and detection data attached to it, as it passes
 * through the processors. The Bitmap setter copies the supplied image into the frame's own buffer,
 * reusing that buffer when the size is unchanged, so later changes to the caller's image do not
 * reach the frame. FrameNumber1 numbers frames in construction order across all instances,
 * separately from FrameNumber, which the motion processor uses for ordering.
 */
using System;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LPRCommon.LPR
{
    public class VideoFrameClass
    {
        public DateTime TimeStamp;
        public byte[] RawData; //non pre-processed data
        public int Width; //non pre-processed data
        public int Height; //non pre-processed data
        protected Image<Bgr, Byte> InternalBitmap = null; // bitmap not stream

        public Image<Bgr, Byte> Bitmap
        {
            get
            {
                return InternalBitmap;
            }
            set
            {
                // A null value throws in either branch, because its Width is read or Copy is
                // called on it.
                if ((InternalBitmap != null) && (InternalBitmap.Width == value.Width) && (InternalBitmap.Height == value.Height))
                    value.CopyTo(InternalBitmap);
                else
                    InternalBitmap = value.Copy();
            }
        }
        public DetectionResult PreviousDetectionResult;
        public long FrameNumber;
        public bool MotionDetected;
        public bool UpdateDetectionRegion;
        public float MotionLevel;
        public int FrameNumber1;
        public static int CurrentFrameNumber = 0;

        public VideoFrameClass()
        {
            FrameNumber1 = CurrentFrameNumber++;
            InternalBitmap = null;

            PreviousDetectionResult = null;
            MotionDetected = false;
            MotionLevel = 0;
            UpdateDetectionRegion = false;

        }
    }
}
