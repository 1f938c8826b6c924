using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Bill.BuyModules;
using System;
using System.Collections.Generic;
using JalviTec.ORM;
using ColumnMapper = JalviTec.ORM.ColumnMapperAttribute;


namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyRequestBill.Domain
{
    /// <summary>
    /// The read shape of a purchase request, built on BuyModules_IndexBaseModel. Details,
    /// UserDefineIndex and UserDefineDetail start null and are filled only when the query loads
    /// them. ImportType defaults to -999, as in the transfer bill entities, so an unset value can
    /// be told apart from a real import type such as 0. IfAudit holds 1 for in approval, 2 for
    /// rejected and 3 for approved. IsDone and IsOrder are ints, not bools, which keeps them
    /// aligned with the stored flags.
    /// </summary>
    public class BuyRequestQueryEntity : BuyModules_IndexBaseModel
    {
        /// <summary>
        /// 建议订货日
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 审核流程,1=审批中，2=审批驳回,3=已审批
        /// </summary>
        public int IfAudit { get; set; }


        /// <summary>
        /// 要求到货日
        /// </summary>
        public DateTime RequestDate { get; set; }

        /// <summary>
        /// 复核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 要求确认
        /// </summary>
        public int IsAsk { get; set; }

        /// <summary>
        /// 是否已拆单
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 整单含税比率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 是否处理完成
        /// 0表示否,1表示是完成
        /// </summary>
        public int IsDone { get; set; }

        /// <summary>
        /// 是否已订货
        /// </summary>
        public int IsOrder { get; set; }

        /// <summary>
        /// 表身明细
        /// </summary>
        public List<BuyRequestQueryDetailsEntity> Details { get; set; }

        /// <summary>
        /// 表1关联
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        /// <summary>
        /// 表2关联
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }

        /// <summary>
        /// 导入方式
        /// NC,HN=NC/HANA 10=K3 8=WMS 7=汇云 35=U9 12=AX 
        /// 9=WMG（EXCEL）  5=鼎捷 4=埃森 2=ERP4（EXCEL） 1=速达 25=富通 24=金蝶 23=速科 22=和丰 21=义精联 20=番茄 19=元度
        /// </summary>
        public int ImportType { get; set; } = -999;
    }

    /// <summary>
    /// One purchase request line, marked as IEntity. The order, arrival and return quantities and
    /// amounts all start at 0, so a line with no follow-up bills sums to zero instead of null.
    /// VirtualstockQty and SuggestOrderDate are nullable and may be absent. IsStop uses 0 for
    /// normal and 1 for stopped; IsAsk uses 0 for not required and 1 for required. PriceSource
    /// defaults to null, not an empty string.
    /// </summary>
    public class BuyRequestQueryDetailsEntity: BillBase_DetailsModel,IEntity
    {
        /// <summary>
        /// 来源单号类型
        /// </summary>
        public BillType BillType { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 计划状态
        /// 0--未生成订货单/直送计划
        /// 1--已生成订货单
        /// </summary>
        public BuyRequestStateEnum PlanState { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public DateTime RequestDate { get; set; }

        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int PID { get; set; }


        /// <summary>
        /// 往来单位的CODE
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 往来单位FULLNAME
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string ItemTypeId { get; set; }
    
        /// <summary>
        /// 单据单位的汇率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 单据单位的文本
        /// </summary>
        public string MUnitMsg { get; set; }


        /// <summary>
        /// 单据单位
        /// </summary>
        public string Munit { get; set; }

        /// <summary>
        /// 基本单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 基本单位ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 单据单位ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 业务员,id储存
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 浮动单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 总额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountTotal { get; set; }

        /// <summary>
        /// 含税金额
        /// </summary>
        public decimal TaxTotal { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
        public decimal TaxPrice { get; set; }

        /// <summary>
        /// 不含税单价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 折扣单价
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 含税毛价
        /// </summary>
        public decimal MPrice { get; set; }

        /// <summary>
        /// 折扣毛价
        /// </summary>
        public decimal MDiscountPrice { get; set; }

        /// <summary>
        /// 浮动单位id
        /// </summary>
        public int FloatUID{ get; set; }

        /// <summary>
        /// 浮动单位换算率：单据单位/浮动单位
        /// </summary>
        public decimal FloatUnitRate{ get; set; }

        /// <summary>
        /// 浮动单位的文本
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 虚拟库存数量
        /// </summary>
         public decimal? VirtualstockQty { get; set; }

        /// <summary>
        /// 往来单位id
        /// </summary>
        public int DealBID { get; set; }

        /// <summary>
        /// 往来单位FullName
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 建议订货日
        /// </summary>
        public DateTime? SuggestOrderDate { get; set; }

        /// <summary>
        /// 终止原因
        /// </summary>
        public string StopReason { get; set; }

        /// <summary>
        /// 订货-数量
        /// </summary>
        public decimal OrderQty { get; set; } = 0;

        /// <summary>
        /// 订货-浮动数量
        /// </summary>
        public decimal OrderFloatQty { get; set; } = 0;

        /// <summary>
        /// 到货-数量
        /// </summary>
        public decimal ReachQty { get; set; } = 0;

        /// <summary>
        ///  到货-总金额
        /// </summary>
        public decimal ReachTotal { get; set; } = 0;

        /// <summary>
        /// 到货-浮动数量
        /// </summary>
        public decimal ReachFloatQty { get; set; } = 0;

        /// <summary>
        /// 单据单位数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 基本单位数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        ///  到货-折扣金额
        /// </summary>
        public decimal ReachDiscountTotal { get; set; } = 0;

        /// <summary>
        ///  到货-含税金额
        /// </summary>
        public decimal ReachTaxTotal { get; set; } = 0;

        /// <summary>
        ///  退货-数量
        /// </summary>
        public decimal BackQty { get; set; } = 0;


        /// <summary>
        ///  退货-本位币总金额
        /// </summary>
        public decimal BackTotal { get; set; } = 0;

        /// <summary>
        ///  退货-浮动数量
        /// </summary>
        public decimal BackFloatQty { get; set; } = 0;

        /// <summary>
        ///  退货-折扣金额
        /// </summary>
        public decimal BackDiscountTotal { get; set; } = 0;

        /// <summary>
        ///  退货-含税金额
        /// </summary>
        public decimal BackTaxTotal { get; set; } = 0;

        /// <summary>
        /// 来源单号ID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 来源单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 来源单号类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 状态：
        /// 0=正常，1=终止
        /// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// 要求订货确认：
        /// 0=不要求，1=要求
        /// </summary>
        public int IsAsk { get; set; }

        /// <summary>
        /// 是否处理完成
        /// 0表示否,1表示是完成
        /// </summary>
        public int IsDone { get; set; }

        /// <summary>
        /// 是否已订货
        /// </summary>
        public int IsOrder { get; set; }

        /// <summary>
        /// 回复信息
        /// </summary>
        public string FeedBack { get; set; }

        /// <summary>
        /// 品项当前含税比率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 品项表头中的折扣率
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
		/// 品项表头中的本位币含税单价，含税毛价
		/// </summary>
        public decimal MTaxPrice { get; set; }

        /// <summary>
		/// 往来项目
		/// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 请购员
        /// </summary>
        public string PBUsercode { get; set; }

        /// <summary>
        /// 请购员ID
        /// </summary>
        public int PBUsercodeID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 自定义辅助单位
        /// </summary>
        public string CustomAssistantUnit { get; set; }

        /// <summary>
        /// 自定义辅助单位ID
        /// </summary>
        public IList<Assistant> CustomAssistantUnits { get; set; }

        /// <summary>
        ///  价格来源
        /// </summary>
        public string PriceSource { get; set; } = null;
    }
}
