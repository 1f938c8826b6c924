/*
 * Result of a send action: a message text plus an integer success flag.
 */
namespace TelriDor.Web.ReportModules.Arap.ArApAuditAccount.SummaryDetail
{
    [System.SerializableAttribute()]
    public class SendBillResultOutput
    {
        public string Msg
        {
            get;
            set;
        }

        public int IsSucceed
        {
            get;
            set;
        }
    }
}
