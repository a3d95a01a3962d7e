// Stand-in for the DTK plate engine (DTKANPRLib ANPREngine): the licensed native engine is not in
// the repo, and the callers' own P/Invoke of CreateANPREngine in DTKANPR.dll fails without it.
// ANPREngineClass is unlicensed and recognises nothing: a read yields only the plates a caller
// (a test) supplied beforehand through the static SupplyPlatesForNextRead, otherwise none.
using System.Collections.Generic;

namespace DTKANPRLib
{
    public interface ANPREngine
    {
        void Init(bool video);
        LicManager LicenseManager { get; }
        void ReadFromBitmap(int hBitmap, long customData);
        PlateCollection Plates { get; }
        void SetCountryCode(string countryCode);
        int RotateAngle { get; set; }
        bool Deinterlace { get; set; }
        bool DeinterlacedSource { get; set; }
        int DeviationAngle { get; set; }
        int Fps { get; set; }
        int MaxCharHeight { get; set; }
        int MinCharHeight { get; set; }
        int MotionDetectionTriggering { get; set; }
        PreciseModeEnum PreciseMode { get; set; }
        PlateColorSchemaEnum PlateColorSchema { get; set; }
        ImageContrastLevelEnum ContrastLevel { get; set; }
    }

    public class ANPREngineClass : ANPREngine
    {
        private static readonly Queue<IPlate[]> suppliedReads = new Queue<IPlate[]>();
        private readonly LicManagerClass licenseManager = new LicManagerClass();
        private readonly PlateCollectionClass plates = new PlateCollectionClass();

        /// <summary>
        /// Queues the plates the next ReadFromBitmap (of any engine) reports; each call covers one
        /// read.
        /// </summary>
        public static void SupplyPlatesForNextRead(params IPlate[] platesForRead)
        {
            lock (suppliedReads)
                suppliedReads.Enqueue(platesForRead ?? new IPlate[0]);
        }

        public void Init(bool video)
        {
        }

        public LicManager LicenseManager
        {
            get { return licenseManager; }
        }

        /// <summary>
        /// Replaces Plates with the supplied plates for this read, or with none; an unlicensed
        /// engine reads nothing (and leaves the supplied plates queued).
        /// </summary>
        public void ReadFromBitmap(int hBitmap, long customData)
        {
            IPlate[] read = new IPlate[0];
            lock (suppliedReads)
            {
                if (suppliedReads.Count > 0 && licenseManager.IsLicensed)
                    read = suppliedReads.Dequeue();
            }
            plates.Replace(read);
        }

        public PlateCollection Plates
        {
            get { return plates; }
        }

        /// <summary>The stand-in reads no plate text, so the country has no effect.</summary>
        public void SetCountryCode(string code)
        {
        }

        public int RotateAngle { get; set; }
        public bool Deinterlace { get; set; }
        public bool DeinterlacedSource { get; set; }
        public int DeviationAngle { get; set; }
        public int Fps { get; set; }
        public int MaxCharHeight { get; set; }
        public int MinCharHeight { get; set; }
        public int MotionDetectionTriggering { get; set; }
        public PreciseModeEnum PreciseMode { get; set; } = PreciseModeEnum.PM_Normal;
        public PlateColorSchemaEnum PlateColorSchema { get; set; } = PlateColorSchemaEnum.PCS_Unknown;
        public ImageContrastLevelEnum ContrastLevel { get; set; } = ImageContrastLevelEnum.ICL_Unknown;
    }
}
