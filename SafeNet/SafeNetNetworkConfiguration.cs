/*
 * Carries the license manager host and port; when left null, SafeNetWrapper uses DefaultHostName
 * and DefaultPort as it first creates its connection.
 */
namespace SafeNet
{
    public class SafeNetNetworkConfiguration
    {
        public const int DefaultPort = 1947;
        public const string DefaultHostName = "localhost";

        public string HostName { get; set; }
        public int? Port { get; set; }

        public SafeNetNetworkConfiguration()
        {
            HostName = null;
            Port = null;
        }
    }
}
