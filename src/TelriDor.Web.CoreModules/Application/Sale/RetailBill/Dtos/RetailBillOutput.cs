using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CoreModules.Core.Sale.RetailBill.Domain;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;

namespace TelriDor.Web.CoreModules.Application.Sale.RetailBill.Dtos
{
    /// <summary>
    /// 零售详情输出对象
    /// </summary>
    [CreateMapFrom(typeof(RetailBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class RetailBill_LoadBillDto : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// 我方账户ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// 本方账户ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// 我方账户全名
        /// </summary> 
        public string KInFullName { get; set; }

        /// <summary>
        /// 对方账户全名
        /// </summary> 
        public string KOutFullName { get; set; }
        /// <summary>
        /// 审核人ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 审核人全名
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        /// 结账时间
        /// </summary>
        public DateTime Posttime { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// Output amounts are non-nullable decimals, while the input DTO uses decimal? for the same
        /// fields. A null in the source entity has to become a value such as 0 during mapping, or
        /// the mapping fails.
        /// </summary>
        public decimal NTotalMoney { get; set; }

        public decimal DiscountMoney { get; set; }

        public decimal NDiscountMoney { get; set; }

        public decimal ServiceDiscountMoney { get; set; }

        public decimal NServiceDiscountMoney { get; set; }

        public decimal TaxMoney { get; set; }

        public decimal NTaxMoney { get; set; }

        public decimal TotalInMoney { get; set; }

        public decimal NTotalInMoney { get; set; }

        public decimal NChange { get; set; }

        public decimal Change { get; set; }

        public decimal PreferenceMoney { get; set; }

        public decimal NPreferenceMoney { get; set; }

        public decimal TotalQty { get; set; }

        public decimal Discount { get; set; }

        public decimal Tax { get; set; }

        /// <summary>
        /// Non-nullable here, unlike the input's int? Period, so a receipt with no period will show
        /// a value rather than null.
        /// </summary>
        public int Period { get; set; }

        public string RedReason { get; set; }

        public bool Draft { get; set; }

        /// <summary>
        /// 审核状态  SELECT * FROM [_800审核技能表] 审核状态表
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 是否红字 0或null：蓝字；1：红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 有附件 
        /// </summary>
        public int WithFile { get; set; }

        /// <summary>
        /// 价格取值 1:系统建议售价  势力品牌定价  ……（UT_881，tag2，行号根据【优先次序】列）  自定义字段[价格取值模板]
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// 0 或 null：未标记，1: 已引用
        /// </summary>
        public int IsInvoiceRefer { get; set; }

        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 1：来自手持POS  0 或null：来自常规客户端
        /// </summary>
        public int IsFromPos { get; set; }

        /// <summary>
        /// 导入方式  0正常  -99：excel导入
        /// </summary>
        public int ImportType { get; set; }

        /// <summary>
        /// Both ids are non-nullable in output, so an absent id has to reach the client as some
        /// integer value, not as null.
        /// </summary>
        public int ATID { get; set; }

        public int ARAPACID { get; set; }

        /// <summary>
        /// 核销
        /// </summary>
        public int WriteOff { get; set; }

        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }

        /// <summary>
        /// 单据检查状态：-1 -2未检查状态 1 无问题 0检查出错误 -999不需要检查
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 分摊付款信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }

        /// <summary>
        /// Each element maps from RetailBillOutputDetailEntity, and LowerCaseKey on the detail
        /// class controls how its keys are written. If a rename here is not matched in the detail
        /// entity, that field is no longer filled.
        /// </summary>
        public List<RetailBill_LoadBillDto_Detail> Details { get; set; }

        /// <summary>
        /// This is set by whatever builds the output. No mapping or default for it is defined in
        /// this class.
        /// </summary>
        public int GridType { get; set; }
    }

    /// <summary>
    /// This shape is read-only and filled from RetailBillOutputDetailEntity. It also implements
    /// IBillSerialEntityAgreeOn, so Serial has to stay a public string property that keeps that
    /// contract.
    /// </summary>
    [CreateMapFrom(typeof(RetailBillOutputDetailEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class RetailBill_LoadBillDto_Detail :
        SaleModules_DetailsBaseDto, IBillSerialEntityAgreeOn
    {
        /// <summary>
        /// 我方员工ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 我方员工全名
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// Non-nullable, so a line with no counter-party employee will show some integer value
        /// rather than null.
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 对方员工用户编码
        /// </summary> 
        public string EUserCode { get; set; }

        /// <summary>
        /// 对方员工全名
        /// </summary> 
        public string EFullName { get; set; }

        /// <summary>
        /// The input side sends TeamNo as int?, but here it is an int. A line saved with no team
        /// number needs a value supplied during mapping.
        /// </summary>
        public int TeamNo { get; set; }

        /// <summary>
        /// 行是否800启用
        /// </summary>
        public bool IsInputCostPrice { get; set; }


        /// <summary>
        /// 行进货成本价  380  800启用才需要传过来，目前是保存用
        /// </summary>
        public decimal InputCostPrice { get; set; }


        /// <summary>
        /// 对应明细实体 [_800商品成本] 中的 [GoodsCostOrder]
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 行生产批号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 行生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 行失效日期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 保存时要保存的批次成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// Quantity fields are non-nullable on output, but the stock figures further down stay
        /// nullable. For those, null marks a quantity that was not looked up, which is different
        /// from a stock of zero.
        /// </summary>
        public decimal BackQTY { get; set; }

        public decimal BackFloatQTY { get; set; }

        public decimal Costprice { get; set; }



        public decimal InvoiceQty { get; set; }

        public decimal InvoiceFloatQty { get; set; }

        public decimal InvoiceMoney { get; set; }

        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 是否赠品
        /// </summary>
        public bool IsGift { get; set; }

        public int PosId { get; set; }

        public string PromotionIDs { get; set; }

        /// <summary>
        /// Non-nullable, while the input's PriceStyle is int?.
        /// </summary>
        public int PriceStyle { get; set; }

        /// <summary>
        /// 共享价
        /// </summary>
        public decimal ShareFee { get; set; }

        /// <summary>
        /// 共享价（补计费）
        /// </summary>
        public decimal NShareFee { get; set; }

        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalFee { get; set; }

        /// <summary>
        /// 总价（补计费）
        /// </summary>
        public decimal NTotalFee { get; set; }

        /// <summary>
        /// 1 :草稿的价格为上次审核的价格。0：非草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 是否红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 往来单位ID_商品ID_赠品标志_含税销售单价
        /// </summary>
        public string Serial { get; set; }


        /// <summary>
        /// These free-text remarks carry no length limit here, and neither does their input
        /// counterpart.
        /// </summary>
        public string Remarks1 { get; set; }

        public string Remarks2 { get; set; }

        #region 先归集该零售单中所有涉及到的商品，再取虚拟库存量
        /// <summary>
        /// 虚拟库存数量 基本单位
        /// </summary>
        public decimal? VirtualstockQty { get; set; }

        /// <summary>
        /// 账本库存数量 基本单位
        /// </summary>
        public decimal? AccountQty { get; set; }
        #endregion

    }
}
