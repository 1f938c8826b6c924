/*
 * Returns a bill number ID with error metadata that starts as an empty string rather than null.
 */
namespace TelriDor.VelraLia.Dto.Output.MainBill
{
    /// <summary>
    /// 红冲或票销账 返回模型
    /// </summary>
    public class PassOrRedWordResData
    {
        public string BillNumberID { get; set; }
        public object ErrorMetaData { get; set; } = "";
    }
}
