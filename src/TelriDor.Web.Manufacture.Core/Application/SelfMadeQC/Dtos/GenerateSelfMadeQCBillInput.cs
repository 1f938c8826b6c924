using TelriDor.Web.CoreModules.Application.Application.Buy.BuyPQSendBill.Dtos;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQC.Dtos
{
    /// <summary>
    /// 生成质检单Dtos。
    /// </summary>
    public class GenerateSelfMadeQCBillInput
    {
        /// <summary>
        /// 合格发货产品质检单是否合格
        /// </summary>
        public bool GenBillIsPass { get; set; }
        /// <summary>
        /// 质检单生成明细参数
        /// </summary>
        public List<GenQCBillParams> GenQCBillParams { get; set; }
        /// <summary>
        /// 检验人Id。
        /// </summary>
        public int UserId { get; set; }
        /// <summary>
        /// 检验人姓名。
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 是否返回单据所有明细。
        /// </summary>
        public bool IsAllDetail { get; set; }
        /// <summary>
        /// 是否直接保存质检单主明细。
        /// </summary>
        public bool Record { get; set; }
        /// <summary>
        /// 页面Id。
        /// </summary>
        public string PageId { get; set; }

    }
}
