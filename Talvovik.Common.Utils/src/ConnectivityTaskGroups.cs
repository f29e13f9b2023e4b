/*
 * Names connectivity task groups as string constants, so every caller uses one shared spelling.
 */
namespace Talvovik.Common.Utils
{
    public class ConnectivityTaskGroups
    {
        public const string General = "Connectivity";
        public const string IBLPort = "IBL Port";
        public const string ComPorts = "Com Ports";
        public const string TalvovikPorts = "Talvovik Ports";
        public const string Network = "Network";
        public const string USB = "USB";
        public const string FileSystem  = "FileSystem";
        public const string IPSettings = "IP Settings";
    }
}
