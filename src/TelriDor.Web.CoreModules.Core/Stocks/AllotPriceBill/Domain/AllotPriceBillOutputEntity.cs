using System.Collections.Generic;
using System.ComponentModel;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.AllotModules;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain
{
    /// <summary>
    /// 调价服务列表输出模型
    /// </summary>
    public class AllotPriceBillOutputEntity : AllotBill_IndexBaseModel
    {
        /// <summary>
        /// 金额小计
        /// </summary>		
        [DisplayName("金额小计")]
		public decimal TotalMoney { get; set; }
		/// <summary>
        /// 数量小计
        /// </summary>		
        [DisplayName("数量小计")]
		public decimal TotalQty { get; set; }
		/// <summary>
        /// 会计期间
        /// </summary>		
        [DisplayName("会计期间")]
		public int Period { get; set; }
		/// <summary>
        /// 红冲说明
        /// </summary>		
        [DisplayName("红冲说明")]
		public string RedReason { get; set; }
		/// <summary>
        /// 是否审核
        /// </summary>		
        [DisplayName("是否审核")]
		public int IfAudit { get; set; }
		/// <summary>
        /// 红冲单号
        /// </summary>		
        [DisplayName("红冲单号")]
		public int RedWord { get; set; }
		/// <summary>
        /// 备案凭证号
        /// </summary>		
        [DisplayName("备案凭证号")]
		public int ATID { get; set; }
		/// <summary>
        /// 是否勾兑
        /// </summary>		
        [DisplayName("是否勾兑")]
		public int WriteOff { get; set; }
		/// <summary>
        /// 勾兑日期
        /// </summary>		
        [DisplayName("勾兑日期")]
		public System.DateTime WriteOffDate { get; set; }
		/// <summary>
        /// 制单人名称
        /// </summary>		
        [DisplayName("制单人名称")]
		public string FullName { get; set; }
		/// <summary>
        /// 是否修改审核后的单据
        /// </summary>		
        [DisplayName("是否修改审核后的单据")]
		public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 调价服务单明细列表
        /// </summary>
        public List<AllotPriceBillDetailOutputEntity> Details { get; set; }

        /// <summary>
        /// 审核人姓名
        /// </summary>
        public string AuditorName
        {
            // AuditorName has no DisplayName attribute, unlike the audit fields above, so anything
            // that reads those labels will not show a caption for it.
            get;
            // ImportType below starts at -999, not 0, so a bill that was never imported can be
            // told apart from import type 0. The input model uses the same default.
            set;
        }

        /// <summary>
        /// 调价单号
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 导入类型
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 是否已接受
        /// </summary>
        public bool AllotReceive { get; set; }
        /// <summary>
        /// 接收时间
        /// </summary>
        public string AllotReceiveTime { get; set; }
        /// <summary>
        /// 接收者Id
        /// </summary>
        public long AllotAccepterID { get; set; }
        /// <summary>
        /// 接收者姓名
        /// </summary>
        public string AllotAccepterFullname { get; set; }
        /// <summary>
        /// 是否年度单据
        /// </summary>
        public bool IfYearBill { get; set; }
	}

    /// <summary>
    /// 调价服务列表明细输出模型
    /// </summary>
    public class AllotPriceBillDetailOutputEntity : AllotBill_DetailsBaseModel
    {
        /// <summary>
        /// 批次成本
        /// </summary>
        public decimal InputCostPrice { get; set; }
        /// <summary>
        /// GoodsOrder and GoodsNumber have no summary or DisplayName. The matching detail input
        /// model marks both with BillDetailsField.
        /// </summary>
        public int GoodsOrder { get; set; }
        /// <summary>
        /// AllotAccepterID is a long here but a string in AllotPriceBillEntity. Moving a value
        /// between the list model and the input model needs a conversion, and that conversion fails
        /// on a non-numeric id.
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 单价成本
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否录入成本
        /// </summary>
        public bool IsInputCostPrice { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>	
        public int SID { get; set; }
        /// <summary>
        /// 单据标识ID
        /// </summary>	
        public int AllotBillNumberID { get; set; }
        /// <summary>
        /// 调拨申请单明细标识ID
        /// </summary>	
        public int AllotBillID { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>	
        public string Serial { get; set; }
        /// <summary>
        /// 商品备注1
        /// </summary>	
        public string Remarks1 { get; set; }
        /// <summary>
        /// 商品备注2
        /// </summary>	
        public string Remarks2 { get; set; }

        /// <summary>
        /// 接受数量
        /// </summary>		
        public decimal? ReceiveQty { get; set; }
        /// <summary>
        /// 接受数量
        /// </summary>		
        public decimal? ReceiveMQty { get; set; }
        /// <summary>
        /// 接受数量
        /// </summary>		
        public decimal? ReceiveFloatQty { get; set; }

        /// <summary>
        /// 拒收数量
        /// </summary>		
        public decimal? RefundQty { get; set; }
        /// <summary>
        /// 拒收数量
        /// </summary>		
        public decimal? RefundMQty { get; set; }
        /// <summary>
        /// 拒收数量
        /// </summary>		
        public decimal? RefundFloatQty { get; set; }

        /// <summary>
        /// 要货申请数量
        /// </summary>		
        public decimal? ReachAllotQty { get; set; }

        /// <summary>
        /// 验收数量
        /// </summary>		
		public decimal? VerifyQty { get; set; }
        /// <summary>
        /// 验收数量
        /// </summary>		
		public decimal? VerifyMQty { get; set; }
        /// <summary>
        /// 验收数量
        /// </summary>		
		public decimal? VerifyFloatQty { get; set; }
    }
}
