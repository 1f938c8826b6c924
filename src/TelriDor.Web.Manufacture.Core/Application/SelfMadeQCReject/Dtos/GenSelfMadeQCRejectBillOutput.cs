
/*
 * Carries the result of generating a self-made QC reject bill: the workshop, handler and
 * department, the source bill keys, and per-row product, batch, date and quantity values. It holds
 * no logic.
 */
namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos
{
    // 生成出参对象
    public class GenSelfMadeQCRejectBillOutput
    {
        public int WID { get; set; }
        public string WFullName { get; set; }
        public int EID { get; set; }
        public string EFullName { get; set; }
        public int DID { get; set; }
        public string DFullName { get; set; }
        public long BillNumberID { get; set; }
        public int BillType { get; set; }
        public int ID { get; set; }
        public int FailBillID { get; set; }
        public int PID { get; set; }
        public string FullName { get; set; }
        public string GoodsNumber { get; set; }
        /// <summary>
        /// ProduceDate and ValidDate are plain strings here, so no date parsing or format check
        /// happens in this type.
        /// </summary>
        public string ProduceDate { get; set; }
        public string ValidDate { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public string Remarks { get; set; }
    }
}
