/*
 * Holds one port setting, which the constructor sets to 6282.
 */
namespace LPRCommon.Config
{
    public class MultiChannelServerConfig
    {
        public int Port;
        public MultiChannelServerConfig()
        {
            Port = 6282;
        }


    }
}
