/*
 * Extends LineConfig with a BillNumberIds string per template line.
 */
namespace Ac.Model.Accounting.VoucherCreate
{
    public class AtypeBusinessTypeAtuo : LineConfig
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillNumberIds { get; set; }
    }
}
