/*
 * Serves both as the page parameters for the draft page and as the input to
 * ProduceModelToBillDraft, which passes PacketModelID, Qty, KInID, KOutID, DraftType and
 * PacketDiff to its stored procedure.
 */
namespace TelriDor.Web.ReportModules.Stocks.ProduceModel
{
   public class ProduceModelToDraftDto : TelriDor.Web.Core.Pages.PageBaseParams
    {
        public string ModelName { get; set; }
        public string PFullName { get; set; }
        public long PacketModelID { get; set; }
        public int DraftType { get; set; }
        public int PacketDiff { get; set; }
        public int KInID { get; set; }
        public int KOutID { get; set; }
        public decimal Qty { get; set; }
    }
}
