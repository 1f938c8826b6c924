namespace Galbenia.Web.GraspCloundPrint
{
    /// <summary>
    /// The cloud print settings the print client is handed: its server, the company's account and
    /// the application's keys.
    /// </summary>
    public class GraspCloundPrintConfig
    {
        public string PrintServer { get; set; }

        public string PrintCompanyID { get; set; }

        public string PrintCompanyName { get; set; }

        public string Operator { get; set; }

        public string AppPublicKey { get; set; }

        public string AppSecretKey { get; set; }
    }
}
