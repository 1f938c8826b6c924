using System;
using System.Collections.Generic;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Core.Sale.SaleGoodsExchangeBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill.SaleModules;
using SqlSugar;

namespace TelriDor.Web.CoreModules.Application.Sale.SaleGoodsExchangeBill.Dtos
{
    /// <summary>
    /// Display model for a saved exchange bill, filled from SaleGoodsExchangeBillOutputEntity.
    /// EntityClass with LowerCaseKey exposes the keys in lower case to the client.
    /// </summary>
    [CreateMapFrom(typeof(SaleGoodsExchangeBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class SaleGoodsExchangeBillOutput : SaleModules_IndexBaseModel
    {
        /// <summary>
        /// 获取或设置 调入仓库ID
        /// </summary>
        public int KInID { get; set; }

        /// <summary>
        /// Name of the store that receives the returned goods, shown next to KInID.
        /// </summary>
        public string KInFullName { get; set; }

        /// <summary>
        /// 获取或设置 调出仓库ID
        /// </summary>
        public int KOutID { get; set; }

        /// <summary>
        /// Name of the store that issues the replacement goods, shown next to KOutID.
        /// </summary>
        public string KOutFullName { get; set; }

        /// <summary>
        /// 获取或设置 Poster
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// Attachment flag for the bill, returned as an int rather than a bool.
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// Name of the poster, shown alongside the Poster id.
        /// </summary>
        public string PosterName { get; set; }

        /// <summary>
        ///获取或设置 审批时间（审核,签收都用这个时间）
        /// </summary>
        public DateTime CheckTime { get; set; }

        /// <summary>
        ///获取或设置 过账时间
        /// </summary>
        public DateTime PostTime { get; set; }

        /// <summary>
        /// 获取或设置 金额合计
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币合计
        /// </summary>
        public decimal NTotalMoney { get; set; }

        /// <summary>
        /// 获取或设置 折扣额合计
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币折扣额合计
        /// </summary>
        public decimal NDiscountMoney { get; set; }

        /// <summary>
        /// 获取或设置 服务折扣
        /// </summary>
        public decimal ServiceDiscountMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币服务折扣
        /// </summary>
        public decimal NServiceDiscountMoney { get; set; }

        /// <summary>
        /// 获取或设置 税额合计
        /// </summary>
        public decimal TaxMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币税额合计
        /// </summary>
        public decimal NTaxMoney { get; set; }

        /// <summary>
        /// 获取或设置 单据金额
        /// </summary>
        public decimal TotalInMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币单据金额
        /// </summary>
        public decimal NTotalInMoney { get; set; }

        /// <summary>
        /// 获取或设置 转入单据已核销金额
        /// </summary>
        public decimal IniCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 转入单据原币已核销金额
        /// </summary>
        public decimal IniNCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 已完成金额
        /// </summary>
        public decimal CompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 本位币已完成金额
        /// </summary>
        public decimal NCompleteTotal { get; set; }

        /// <summary>
        /// 获取或设置 优惠金额
        /// </summary>
        public decimal PreferenceMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币优惠金额
        /// </summary>
        public decimal NPreferenceMoney { get; set; }

        /// <summary>
        /// 获取或设置 核销单位ID
        /// </summary>
        public int ChargeOffBID { get; set; }

        /// <summary>
        /// 获取或设置 核销方式
        /// </summary>
        public int ChargeOffType { get; set; }

        /// <summary>
        /// 获取或设置 核销金额(核销单位)
        /// </summary>
        public decimal ChargeOffTotal { get; set; }

        /// <summary>
        /// 获取或设置 本位币核销金额
        /// </summary>
        public decimal NChargeOffTotal { get; set; }

        /// <summary>
        /// 获取或设置 数量小计
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 获取或设置 整单折扣%
        /// </summary>
        public decimal Discount { get; set; }

        /// <summary>
        /// 获取或设置 整单税率
        /// </summary>
        public decimal Tax { get; set; }

        /// <summary>
        /// 获取或设置 账期
        /// </summary>
        public int Period { get; set; }

        /// <summary>
        /// 获取或设置 红冲理由
        /// </summary>
        public string RedReason { get; set; }

        /// <summary>
        /// 获取或设置 草稿
        /// </summary>
        public bool Draft { get; set; }

        /// <summary>
        /// 获取或设置 审核标记
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 获取或设置 红字//0正常1红冲单2被红冲单
        /// </summary>
        public string RedWord { get; set; }

        /// <summary>
        /// 获取或设置 跨年标记
        /// </summary>
        public bool IfYearBill { get; set; }

        /// <summary>
        /// 获取或设置 欠款时停发
        /// </summary>
        public bool IfStopMoney { get; set; }

        /// <summary>
        /// 获取或设置 结算方式
        /// </summary>
        public string SettleStyle { get; set; }

        /// <summary>
        /// 获取或设置 新版 单据结算状态 
        /// </summary>
        public string SettleState { get; set; }

        /// <summary>
        /// 获取或设置 使用价格编号个数
        /// </summary>
        public string PrePriceNum { get; set; }


        /// <summary>
        /// 获取或设置 预警天数
        /// </summary>
        public int? AlertDay { get; set; }

        /// <summary>
        /// 获取或设置 是否参与发票清收
        /// </summary>
        public int IsInvoiceRefer { get; set; }

        /// <summary>
        /// 获取或设置 发票累计金额
        /// </summary>
        public decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 获取或设置 本位币发票累计金额
        /// </summary>
        public decimal NInvoiceMoney { get; set; }

        /// <summary>
        /// 获取或设置 业务流转源单据号
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 获取或设置 业务流转源单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// Non-nullable here, so a null in the source row maps to false.
        /// </summary>
        public bool CostSale { get; set; }

        /// <summary>
        /// 获取或设置 委托代销出库自动产生寄售
        /// </summary>
        public bool IsLend { get; set; }

        /// <summary>
        /// 获取或设置 来源系统
        /// </summary>
        public bool IsFromPos { get; set; }

        /// <summary>
        /// 获取或设置 账户ID
        /// </summary>
        public int ATID { get; set; }

        /// <summary>
        /// 获取或设置 往来科目IDARAPAC
        /// </summary>
        public int ARAPACID { get; set; }

        /// <summary>
        /// 获取或设置 运单编号
        /// </summary>
        public string WayBillcode { get; set; }

        /// <summary>
        /// 获取或设置 货品件数
        /// </summary>
        public string ArticlesNumber { get; set; }

        /// <summary>
        /// 获取或设置 包装方式
        /// </summary>
        public string PackWay { get; set; }

        /// <summary>
        /// 获取或设置 承运商ID
        /// </summary>
        public int CarrierUnitID { get; set; }
        /// <summary>
        /// 获取或设置 承运商名称
        /// </summary>
        public string CarrierunitFullname { get; set; }

        /// <summary>
        /// 获取或设置 送货地址
        /// </summary>
        public string DeliveryAddress { get; set; }

        /// <summary>
        /// 获取或设置 Reverser
        /// </summary>
        public int Reverser { get; set; }

        /// <summary>
        /// 获取或设置 冲销日期
        /// </summary>
        public DateTime ReverseDate { get; set; }

        /// <summary>
        /// 获取或设置 应收合计
        /// </summary>
        public decimal ARTotal { get; set; }

        /// <summary>
        /// 获取或设置 应付合计
        /// </summary> 
        public decimal APTotal { get; set; }

        /// <summary>
        /// 获取或设置 预收合计
        /// </summary>
        public decimal PreARTotal { get; set; }

        /// <summary>
        /// 获取或设置 预付合计
        /// </summary>
        public decimal PreAPTotal { get; set; }

        /// <summary>
        /// 获取或设置 已审核单据修改时，审核中记录和推送提醒
        /// </summary>
        public int ModifyAuditBill { get; set; }


        /// <summary>
        /// Present when the bill is settled across several accounts.
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// In and out lines are returned in separate lists, mirroring DetailsIn and DetailsOut on
        /// the input.
        /// </summary>
        public List<SaleGoodsExchangeBillOutputDetail> DetailsIn { get; set; }
        public List<SaleGoodsExchangeBillOutputDetail> DetailsOut { get; set; }


        /// <summary>
        /// User-defined header and detail fields are returned as entity types, while the input
        /// accepts them as DTOs.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }

        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }


        /// <summary>
        /// Mirrors CheckIndex on the input, so the client receives back the value it works with.
        /// </summary>
        public int CheckIndex { get; set; }

        /// <summary>
        /// 单据面板类型-- 0 基本面板 1 扩展面板
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// Keeps the same -999 default as the input, so an unset import type reads the same on both
        /// sides.
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
