/*
 * Carries the parsed command line to every helper: SQL Server login, master and business database
 * names, stage flags, pool sizes used only when positive, program folder and Kestrel port.
 */
namespace LinuxPackages.Models
{
    public class ConnectionEntity
    {
        public string DBServer { get; set; } = string.Empty;

        public string DBUserName { get; set; } = string.Empty;

        public string DBPassword { get; set; } = string.Empty;

        public string DBBusinessName { get; set; } = string.Empty;

        public string DBFxMasterName { get; set; } = string.Empty;

        public bool InstallPackage { get; set; }

        public bool UpgradePackage { get; set; }

        public bool Upgradedb { get; set; }

        public int MaxPool { get; set; }

        public int MinPool { get; set; }

        public string ProgramUrl {  get; set; }  = "";

        public string Port { get; set; } = "5005";
    }
}
