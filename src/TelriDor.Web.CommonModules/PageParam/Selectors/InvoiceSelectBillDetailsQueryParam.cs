using Galbenia.Web.Ajax;

namespace TelriDor.Web.CommonModules.PageParam.Selectors
{
    /// <summary>
    /// 发票核销预览明细单据选择窗--参数
    /// </summary>
    [System.Serializable]
    public class InvoiceSelectBillDetailsQueryParam  
    {
        /// <summary>
        /// 单据Id
        /// </summary>
        public string BillNumberIDs { get; set; }
        /// <summary>
        /// 被选中的商品，清零对比用
        /// </summary>
        public string Pids { get; set; } = "";
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool IsIncludeCompleted { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";
        /// <summary>
        /// 单据类型
        /// </summary>
        public string BillTypes { get; set; }
        /// <summary>
        /// App 使用
        /// </summary>
        public int BillType { get; set; }
    }
}
