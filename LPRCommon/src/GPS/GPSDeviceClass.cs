/*
 * A GPS source the data server and its cameras read a position from. Each configured GPSDeviceConfig
 * becomes one device; cameras look theirs up by GUID through GPSDeviceManagerClass.GetDevice and copy
 * Latitude, Longitude, Height, Speed and Heading into each detection.
 */
using System;
using LPRCommon.Config;

namespace LPRCommon.GPS
{
    public abstract class GPSDeviceClass
    {
        public GPSDeviceConfig Configuration { get; protected set; }

        public float Latitude { get; protected set; }
        public float Longitude { get; protected set; }
        public int Height { get; protected set; }
        public int Speed { get; protected set; }
        public int Heading { get; protected set; }

        /// <summary>
        /// Time of the last position received; DateTime.MinValue until the first fix.
        /// </summary>
        public DateTime LastUpdateTime { get; protected set; }

        protected GPSDeviceClass(GPSDeviceConfig config)
        {
            Configuration = config;
            LastUpdateTime = DateTime.MinValue;
        }

        public abstract bool Start();
        public abstract void Shutdown();

        protected void UpdatePosition(float latitude, float longitude, int height, int speed, int heading)
        {
            Latitude = latitude;
            Longitude = longitude;
            Height = height;
            Speed = speed;
            Heading = heading;
            LastUpdateTime = DateTime.Now;
        }
    }
}
