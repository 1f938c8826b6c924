/*
 * Print style list request by BillType and PrintPaper, with Page defaulting to "0".
 */
namespace TelriDor.VelraLia.Dto.Input.System
{
    public class GetPrintStyleListInputDto: PubReqDataModel
    {
        public string BillType { get; set; }

        public string PrintPaper { get; set; }

        public string Page { get; set; } = "0";
    }
}
