using System;
using System.Collections.Generic;
using TelriDor.Web.Core.Entities;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;

namespace TelriDor.Web.CoreModules.Core.Stocks.AllotPriceBill.Domain
{
    /// <summary>
    /// 调价服务输入模型
    /// </summary>
    public class AllotPriceBillEntity
    {
        /// <summary>
        /// 单据标识ID
        /// </summary>		
		public long BillNumberId { get; set; }
		/// <summary>
        /// 单据日期
        /// </summary>		
        [BillBaseField]
		public string BillDate { get; set; }
		/// <summary>
        /// 单据编码(单据号)
        /// </summary>		
		public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>		
		public BillType BillType { get; set; }
		/// <summary>
        /// 经办人ID
        /// </summary>		
        [BillBaseField]
		public int EID { get; set; }
        /// <summary>
        /// 调入仓库ID
        /// </summary>		
		[BillBaseField]
		public int KInID { get; set; }
        /// <summary>
        /// 调出仓库ID
        /// </summary>		
		[BillBaseField]
		public int KOutID { get; set; }
		/// <summary>
        /// 部门ID
        /// </summary>		
		[BillBaseField]
		public int DID { get; set; }
		/// <summary>
        /// 往来单位ID
        /// </summary>		
        [BillBaseField]
		public int SID { get; set; }
		/// <summary>
        /// 制单人ID
        /// </summary>		
		public int Maker { get; set; }
		/// <summary>
        /// 修改人ID
        /// </summary>		
		public int Reviser { get; set; }
		/// <summary>
        /// 审核人ID
        /// </summary>		
		public int Poster { get; set; }
		/// <summary>
        /// 修改人姓名
        /// </summary>		
		public string ReviserName { get; set; }
		/// <summary>
        /// 审核人姓名
        /// </summary>		
		public string PosterName { get; set; }
		/// <summary>
        /// 建档时间
        /// </summary>		
		public DateTime CreateDate { get; set; }
		/// <summary>
        /// 最后修改时间
        /// </summary>		
		public DateTime LastUpdateTime { get; set; }
		/// <summary>
        /// 审核时间
        /// </summary>		
		public DateTime CheckTime { get; set; }
		/// <summary>
        /// 过账时间
        /// </summary>		
		public DateTime PostTime { get; set; }
		/// <summary>
        /// 金额小计
        /// </summary>		
        [BillBaseField]
		public decimal TotalMoney { get; set; }
		/// <summary>
        /// 数量小计
        /// </summary>		
        [BillBaseField]
		public decimal TotalQty { get; set; }
		/// <summary>
        /// 会计期间
        /// </summary>		
        [BillBaseField]
		public int Period { get; set; }
		/// <summary>
        /// 说明
        /// </summary>		
        [BillBaseField]
		public string Explain
        {
            // Explain is marked BillBaseField, like the other header fields the user edits. Maker,
            // Reviser, Poster and the timestamps carry no mark.
            get;
            // Explain and Comment are free text. Nothing in this model limits their length or
            // content.
            set;
        }
		/// <summary>
        /// 备忘录
        /// </summary>		
        [BillBaseField]
		public string Comment
        {
            // Comment is a separate field from Explain. Both are BillBaseField, so removing the
            // attribute from one takes that field out of whatever processes the marked header
            // fields.
            get;
            // Draft below decides whether a bill is treated as a draft or a posting. In the allot
            // validator, a true value skips batch-selection checks and changes which bill-code
            // check runs.
            set;
        }
		/// <summary>
        /// 红冲说明
        /// </summary>		
        [BillBaseField]
		public string RedReason { get; set; }
		/// <summary>
        /// 草稿(未过账)
        /// </summary>		
		public bool Draft { get; set; }
		/// <summary>
        /// 已审核
        /// </summary>		
		public IfAuditStatus IfAudit { get; set; }
		/// <summary>
        /// 红冲单号
        /// </summary>		
		public int RedWord { get; set; }
		/// <summary>
        /// 备案凭证号
        /// </summary>		
		public int ATID { get; set; }
		/// <summary>
        /// 已勾兑
        /// </summary>		
		public int WriteOff { get; set; }
		/// <summary>
        /// 自提单
        /// </summary>		
		[BillBaseField]
		public bool IfCargo { get; set; }
		/// <summary>
        /// 勾兑日期
        /// </summary>		
		public DateTime WriteOffDate { get; set; }
		/// <summary>
        /// 是否修改审核后的单据
        /// </summary>		
		public int ModifyAuditBill { get; set; }
        /// <summary>
        /// 调价单号
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 调价服务单明细列表
        /// </summary>
        public List<AllotPriceBillDetailEntity> Details { get; set; }

        /// <summary>
        /// 自定义模型 - 单据表头
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 自定义模型 - 明细
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 指定过账时是否跳过验证虚拟可用库存
        /// </summary>
        public bool SkipVirtualStock { get; set; }
        /// <summary>
        /// 指定过账时是否跳过验证当前单据日期成本库存
        /// </summary>
        public bool SkipCostPrice { get; set; }

        /// <summary>
        /// 文件列表  多个用 ',' 号分开
        /// </summary>
        public string FileIDList { get; set; }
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
        public string AllotAccepterID { get; set; }
        /// <summary>
        /// 接收者姓名
        /// </summary>
        public string AllotAccepterFullname { get; set; }
    }

    /// <summary>
    /// 调价服务明细输入模型
    /// </summary>
    public class AllotPriceBillDetailEntity
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int __RowIndex { get; set; }
        /// <summary>
        /// 单据标识ID
        /// </summary>		
		public long BillNumberId { get; set; }
		/// <summary>
        /// 备注
        /// </summary>		
        [BillDetailsField]
		public string Remarks { get; set; }
		/// <summary>
        /// 商品ID
        /// </summary>		
        [BillDetailsField]
		public int PID { get; set; }
        /// <summary>
        /// 核算方式
        /// </summary>
        [BillDetailsField]
        public int CostingMethod { get; set; }
		/// <summary>
        /// 商品编码
        /// </summary>		
        [BillDetailsField]
		public string UserCode { get; set; }
		/// <summary>
        /// 商品助记符
        /// </summary>		
        [BillDetailsField]
		public string FullName { get; set; }
		/// <summary>
        /// 标识ID
        /// </summary>		
        [BillDetailsField]
		public int ID { get; set; }
		/// <summary>
        /// 批次成本
        /// </summary>		
        [BillDetailsField]
		public decimal InputCostPrice { get; set; }
        /// <summary>
        /// BillDetailsField marks the detail columns the user edits. Unit fields such as UID, MUID
        /// and MUnitRate carry no mark.
        /// </summary>
        [BillDetailsField]
        public int GoodsOrder { get; set; }
        /// <summary>
        /// GoodsNumber goes with ProduceDate and ValidDate to describe a batch. The detail rows
        /// also carry the quantity triples (base, large unit, float) for receive, refund and
        /// verify. Those are nullable so that "not recorded" differs from zero.
        /// </summary>
        [BillDetailsField]
        public string GoodsNumber { get; set; }
		/// <summary>
        /// 生产日期
        /// </summary>		
        [BillDetailsField]
		public string ProduceDate { get; set; }
		/// <summary>
        /// 失效日期
        /// </summary>		
        [BillDetailsField]
		public string ValidDate { get; set; }
		/// <summary>
        /// 单价成本
        /// </summary>		
        [BillDetailsField]
		public decimal GoodsCostPrice { get; set; }
		/// <summary>
        /// 是否录入成本
        /// </summary>		
        [BillDetailsField]
		public bool IsInputCostPrice { get; set; }
		/// <summary>
        /// 往来单位ID
        /// </summary>	
        [BillDetailsField]
		public int SID { get; set; }
		/// <summary>
        /// 数量小计
        /// </summary>		
        [BillDetailsField]
		public decimal Qty { get; set; }
		/// <summary>
        /// 接受数量
        /// </summary>		
        [BillDetailsField]
		public decimal? ReceiveQty { get; set; }
		/// <summary>
        /// 拒收数量
        /// </summary>		
        [BillDetailsField]
		public decimal? RefundQty { get; set; }
		/// <summary>
        /// 验收数量
        /// </summary>		
        [BillDetailsField]
		public decimal? VerifyQty { get; set; }
		/// <summary>
        /// 要货申请数量
        /// </summary>		
        [BillDetailsField]
		public decimal? ReachAllotQty { get; set; }
		/// <summary>
        /// 单价
        /// </summary>		
        [BillDetailsField]
		public decimal Price { get; set; }
		/// <summary>
        /// 成交金额
        /// </summary>		
        [BillDetailsField]
		public decimal Total { get; set; }
		/// <summary>
        /// 是否基本单位
        /// </summary>		
		public bool IsBaseUnitID { get; set; }
		/// <summary>
        /// 单位ID
        /// </summary>		
		public int UID { get; set; }
		/// <summary>
        /// 大单位ID
        /// </summary>		
		public int MUID { get; set; }
		/// <summary>
        /// 大单位数量
        /// </summary>		
		public decimal MQty { get; set; }
		/// <summary>
        /// 接受大单位数量
        /// </summary>		
		public decimal? ReceiveMQty { get; set; }
		/// <summary>
        /// 拒收大单位数量
        /// </summary>		
		public decimal? RefundMQty { get; set; }
		/// <summary>
        /// 验收大单位数量
        /// </summary>		
		public decimal? VerifyMQty { get; set; }
		/// <summary>
        /// 大单位换算率
        /// </summary>		
		public decimal MUnitRate { get; set; }
		/// <summary>
        /// 大单位转换信息
        /// </summary>		
		public string MUnitMsg { get; set; }
		/// <summary>
        /// 大单位价格
        /// </summary>		
		public decimal MPrice { get; set; }
		/// <summary>
        /// 多单位ID
        /// </summary>		
		public int FloatUID { get; set; }
		/// <summary>
        /// 多单位换算率
        /// </summary>		
		public decimal FloatUnitRate { get; set; }
		/// <summary>
        /// 多单位转换信息
        /// </summary>		
		public string FloatUnitMsg { get; set; }
		/// <summary>
        /// 多单位
        /// </summary>		
        [BillDetailsField]
		public string FloatUnit { get; set; }
		/// <summary>
        /// 大单位特殊数量
        /// </summary>		
		public decimal FloatQty { get; set; }
		/// <summary>
        /// 接受大单位特殊数量
        /// </summary>		
		public decimal? ReceiveFloatQty { get; set; }
		/// <summary>
        /// 拒收大单位特殊数量
        /// </summary>		
		public decimal? RefundFloatQty { get; set; }
		/// <summary>
        /// 验收大单位特殊数量
        /// </summary>		
		public decimal? VerifyFloatQty { get; set; }
		/// <summary>
        /// 出入库批次ID
        /// </summary>		
		public int InCargoID { get; set; }
		/// <summary>
        /// 红冲单号
        /// </summary>		
		public int RedWord { get; set; }
		/// <summary>
        /// 出库批次ID
        /// </summary>		
		public int OutCargoID { get; set; }
		/// <summary>
        /// 商品明细标识ID
        /// </summary>		
		public int ItemID { get; set; }
		/// <summary>
        /// 单据标识ID
        /// </summary>		
		public int AllotBillNumberID { get; set; }
		/// <summary>
        /// 调拨申请单明细标识ID
        /// </summary>		
		public int AllotBillID { get; set; }
		/// <summary>
        /// 显示次序
        /// </summary>		
		public int ShowOrder { get; set; }
		/// <summary>
        /// 草稿(未过账)
        /// </summary>		
		public bool Draft { get; set; }
		/// <summary>
        /// 调入仓库ID
        /// </summary>		
		public int KInID { get; set; }
		/// <summary>
        /// 调出仓库ID
        /// </summary>		
		public int KOutID { get; set; }
		/// <summary>
        /// 序列号
        /// </summary>		
        [BillDetailsField]
		public string Serial { get; set; }
		/// <summary>
        /// 商品备注1
        /// </summary>		
        [BillDetailsField]
		public string Remarks1 { get; set; }
		/// <summary>
        /// 商品备注2
        /// </summary>		
        [BillDetailsField]
		public string Remarks2 { get; set; }
	}
}
