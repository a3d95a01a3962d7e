/*
 * Two serializable records: one describes a network interface by its IP text, the other a disk
 * drive by name, description, size and free space, all held as strings.
 */
using System;

namespace LPRCommon.Config
{
    [Serializable]
    public class NetworkInterfaceClass
    {
        public string IPNumber;
    }

    [Serializable]
    public class DiskDriveClass
    {
        public string Name;
        public string Description;
        public string Size;
        public string FreeSpace;
    }
}
