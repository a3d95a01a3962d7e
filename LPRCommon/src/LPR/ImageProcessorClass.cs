/*
 * Base for stages that take video frames through AddFrame and pass them on by raising NewFrame.
 * Assigning Config stores the value and then calls ConfigUpdated, so a subclass can react to new
 * settings.
 */
using LPRCommon.Utility.SystemTools;
using LPRCommon.Utility.ErrorHandler;

using Emgu.CV;
using Emgu.CV.Structure;
using LPRCommon.Config;

namespace LPRCommon.LPR
{
	public abstract class ImageProcessorClass
	{
		public delegate void NewVideoFrameHandler(VideoFrameClass frame);
		public event NewVideoFrameHandler NewFrame;

		protected LPRCommon.Config.CameraConfig _Config;
		public LPRCommon.Config.CameraConfig Config
		{
			get
			{
				return _Config;
			}
			set
			{
				_Config = value;
				this.ConfigUpdated();
			}
		}

		protected virtual void ConfigUpdated()
		{
		}

		protected void Fire_NewFrame(VideoFrameClass frame)
		{
			if (NewFrame != null)
			{
				NewFrame(frame);
			}
		}

		protected ImageProcessorClass()
		{
		}

		public abstract void AddFrame(VideoFrameClass frame);
	}
}
