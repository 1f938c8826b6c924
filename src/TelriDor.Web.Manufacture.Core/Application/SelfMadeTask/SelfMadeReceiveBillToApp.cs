using TelriDor.Web.Manufacture.Core.Application.SelfMadeTask.Dtos;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeTask
{
    /// <summary>
    /// 自制品验收申请单 单据
    /// </summary>
    public class SelfMadeReceiveBillToApp
    {
        /// <summary>
        /// BillNumberID
        /// </summary>
        public long BillNumberID { get; set; }
        /// <summary>
        /// BillCode
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// BillDate
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 登账时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// Explain
        /// </summary>
        public string Explain { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 总验收数量 + 返修数量
        /// </summary>
        public decimal ZPQty { get; set; }
        /// <summary>
        /// 总合格品数量
        /// </summary>
        public decimal CPQty { get; set; }
        /// <summary>
        /// 总返品数量
        /// </summary>
        public decimal FPQty { get; set; }
        /// <summary>
        /// 主验收数量  只包括主产品的验收数量
        /// </summary>
        public decimal MainZPQty { get; set; }
        /// <summary>
        /// 主合格品数量
        /// </summary>
        public decimal MainCPQty { get; set; }
        /// <summary>
        /// 主返品数量
        /// </summary>
        public decimal MainFPQty { get; set; }
        /// <summary>
        /// 副产品
        /// </summary>
        public string SubProduct { get; set; }
        /// <summary>
        /// 当前业务指定的 存货单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>
        public List<SelfMadeReceiveDetailToApp> Details { get; set; }
        /// <summary>
        /// 副产品列表
        /// </summary>
        public List<SelfMadeReceiveDetailToApp> SubProducts { get; set; }
    }
}
