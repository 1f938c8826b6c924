/*
 * Holds a configuration id and its connection entity; ConnectionGroup.AddConnection hands it to
 * ConnectionUtils whole.
 */
namespace TelriDor.DbConnection
{
    // Represents a specific connection configuration
    public class ConnectionConfig
    {
        public ConnectionConfig()
        {
        }
        public string ConfigId { get; set; }
        public ConnectionEntity ConnectionString { get; set; }
    }
}
