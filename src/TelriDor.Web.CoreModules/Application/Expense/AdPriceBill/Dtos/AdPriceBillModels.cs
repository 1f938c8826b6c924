/*
 * Defines the output DTOs for the 涨价单 price-adjustment bill. AdPriceBillOutput is the header: it
 * inherits BillBase_IndexModel and is declared mappable from AdPriceBillOutputEntity through
 * CreateMapFrom. It holds the bill's handler, warehouse, counterpart, department, status and
 * totals, plus a Details list of AdPriceBillDetailOutput rows. It also carries user-defined header
 * and body extensions. Each detail row holds its product, unit, floating-unit, cargo and
 * source-bill fields, and the price before and after adjustment with the resulting change amount.
 * These are the values whose input counterparts the AdjustType-dependent validation checks.
 */
using Galbenia;
using System.Collections.Generic;

using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos.Validation;
using TelriDor.Web.CoreModules.Core.Expense.AdPriceBill.Domain;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using System;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using AutoMapper;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Core;
using TelriDor.Web.Core.NumericCalculator;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Cargo;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CoreModules.Application.Common.Validation;

using TelriDor.Web.Config;

using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor;

namespace TelriDor.Web.CoreModules.Application.Expense.AdPriceBill.Dtos
{
    #region 涨价单Models

    /// <summary>
    /// 涨价单
    /// </summary>
    [CreateMapFrom(typeof(AdPriceBillOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class AdPriceBillOutput : BillBase_IndexModel
    {
        /// <summary>
        /// 调价方式（0：按金额调整，1：调后单价，2：按数量调整）
        /// </summary>
        public int AdjustType { get; set; } = 0;

        #region 经手人
        /// <summary>
        /// 经手人
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }

        #endregion

        #region 仓库

        /// <summary>
        /// 调货出库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 调货出库
        /// </summary>
        public string KFullName { get; set; }


        #endregion
        #region 往来单位
        /// <summary>
        /// 往来单位
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 往来单位
        /// </summary>
        public string DFullName { get; set; }

        #endregion
        #region 营业部
        /// <summary>
        /// 营业部
        /// </summary>
        public int SID { get; set; }
        #endregion
    /// <summary>
    /// 营业部
    /// </summary>
    public string SFullName { get; set; }


        /// <summary>
        /// 期限
        /// </summary>
        public string OutputDeadLine { get; set; }
        /// <summary>
        /// 含有附件
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
       
        /// <summary>
        /// 制单时间
        /// </summary>
        
        public DateTime Posttime { get; set; }
        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 调整差额
        /// </summary>

        public decimal NTotalMoney { get; set; }
    

        /// <summary>
        /// 合计数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计月
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int IfAudit { get; set; }
        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 库存方式
        /// </summary>
        public int StockType { get; set; }
        /// <summary>
        /// 调价类型
        /// </summary>
        public int AdjustPriceType { get; set; }
        /// <summary>
        /// 导入方式
        /// </summary>
        public int ImportType { get; set; }
        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销单日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否审核后修改
        /// </summary>
        public bool IsRevisedAfterChecked { get; set; }
        /// <summary>
        /// 是否跨年
        /// </summary>
        public bool IsAppended { get; set; }
        /// <summary>
        /// 涨价跨年应收金额和商品成本均价调整
        /// </summary>
        public int PrePriceNum { get; set; }

        /// <summary>
        /// Body rows of the bill. The property has no initializer, so it stays null until the
        /// mapping or the caller assigns a list.
        /// </summary>
        public List<AdPriceBillDetailOutput> Details { get; set; }

        /// <summary>
        /// User-defined header fields, kept separate from the fixed columns above. UserDefineDetail
        /// below carries the body-level counterpart.
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 自定义表体
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
    }
    #endregion
    /// <summary>
    /// 单据表体的数据传输模型。
    /// </summary>
    [CreateMapFrom(typeof(AdPriceBillDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]


    public class AdPriceBillDetailOutput : BillBase_DetailsModel, IBillSerialEntityAgreeOn
    {
        #region 描述
        /// <summary>
        /// 【表体】备注
        /// </summary>
        public string Remarks { get; set; }
        #endregion
        /// <summary>
        /// 红蓝字
        /// </summary>
        public int RedWord { get; set; }


        #region 商品ID
        /// <summary>
        /// 商品ID
        /// </summary>
        public int PID { get; set; }
        #endregion

        /// <summary>
        /// 成本算法
        /// </summary>
        public int CostingMethod { get; set; }

        #region 商品编码

        /// <summary>
        /// 【表体】商品编码
        /// </summary>
        public string UserCode { get; set; }
        #endregion
        /// <summary>
        /// 成本算法为月平均或成本单价为空时，是否修改指定出库货位，指定入库货位和当月剩余库存的成本单价？(ChangeAllStock)2为全部修改，4为仅修改货位
        /// </summary>
        public int ChangeAllStock { get; set; }

        /// <summary>
        /// 强制录入成本单价
        /// </summary>
        public decimal InputCostPrice { get; set; }


        /// <summary>
        /// 箱号
        /// </summary>
        public string GoodsNumber { get; set; }
        #region 
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        #endregion
        #region  有效期至

        /// <summary>
        /// 有效期至
        /// </summary>
        public string ValidDate { get; set; }
        #endregion
        /// <summary>
        /// 商品成本单价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }
        #region 商品成本金额
        /// <summary>
        /// 商品成本金额
        /// </summary>
        public decimal GoodsCostOrder { get; set; }
        #endregion

        /// <summary>
        /// 是否录入了商品成本单价？(isInputCostPrice)
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 营业部
        /// </summary>
        public int SID { get; set; }
        #region 出库仓库缓存
        /// <summary>
        /// 调货出库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 调货出库
        /// </summary>
        public string KFullName { get; set; }
        #endregion

        #region 来源单据号
        /// <summary>
        /// 来源单据号
        /// </summary>
        public long FromBillNumberID { get; set; }
        #endregion

        /// <summary>
        /// 来源单据类型
        /// </summary>
        public BillType FromBillType { get; set; }

        /// <summary>
        /// 来源单据表体
        /// </summary>
        public int FromBillID { get; set; }

        #region 仓别
        /// <summary>
        /// 仓别 item ID. On the input row the same field goes to the free-item check when the bill
        /// runs under month-average costing.
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// Display name for ItemID.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Type ID of the 仓别 item, stored next to ItemID and ItemName.
        /// </summary>
        public int ItemTypeID { get; set; }
        #endregion
        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoId { get; set; }

        /// <summary>
        /// 【表体】货位缓存
        /// </summary>
        public string CargoFullName { get; set; }
        #region 数量
        /// <summary>
        ///【表体】数量
        /// </summary>
        public decimal Qty { get; set; }
        #endregion

        #region 包装id
        /// <summary>
        /// Package ID of the row's unit. On the input row it is checked together with PID by the
        /// unit validation.
        /// </summary>
        public int UID { get; set; }
        #endregion
        #region 分摊单位
        /// <summary>
        /// Name of the 分摊单位. It is read with MUnitRate, which defaults to 1 so that an unset rate
        /// converts one to one.
        /// </summary>
        public string Unit { get; set; }

        #endregion
        #region 换算率
        /// <summary>
        /// 分摊单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; } = 1;
        #endregion
        #region 包装id
        /// <summary>
        /// Package ID for MUnit.
        /// </summary>
        public int MUID { get; set; }
        #endregion
        #region 单位
        /// <summary>
        /// Unit name that goes with MUID.
        /// </summary>
        public string MUnit { get; set; }
        #endregion
        #region 浮动单位ID
        /// <summary>
        /// Floating unit ID. Validation asks for a floating rate and quantity only when double-unit
        /// mode is on and this ID is above zero.
        /// </summary>
        public int FloatUID { get; set; }
        #endregion
        #region 浮动换算率
        /// <summary>
        /// Conversion rate of the floating unit. Unlike MUnitRate it has no default, so an unmapped
        /// value is 0.
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        #endregion
        #region 浮动单位
        /// <summary>
        /// Name of the floating unit.
        /// </summary>
        public string FloatUnit { get; set; }
        #endregion
        #region 浮动单位数量
        /// <summary>
        /// Quantity counted in the floating unit.
        /// </summary>
        public decimal FloatQty { get; set; }
        #endregion

        #region 调前单价
        /// <summary>
        /// Unit price before the adjustment. It sits alongside AfterPrice for the same row.
        /// </summary>
        public decimal BeforePrice { get; set; }
        #endregion
        #region 调前金额
        /// <summary>
        /// Amount before the adjustment. For rows whose costing method is neither 0 nor 2,
        /// validation requires AfterTotal − BeforeTotal to equal ChangeTotal, for example 150 − 100
        /// = 50.
        /// </summary>
        public decimal BeforeTotal { get; set; }
        #endregion
        #region 调整率

        public decimal AdRate { get; set; }
        #endregion
        #region 调后单价
        /// <summary>
        /// Unit price after the adjustment. Under AdjustType 1 with costing method 0 it must be
        /// present and not negative. For costing methods other than 0 and 2 it must likewise be
        /// present and not negative.
        /// </summary>
        public decimal AfterPrice { get; set; }
        #endregion
        #region 调后金额
        /// <summary>
        /// Amount after the adjustment. Rows whose costing method is neither 0 nor 2 need it
        /// present, not negative, and consistent with BeforeTotal and ChangeTotal.
        /// </summary>
        public decimal AfterTotal { get; set; }
        #endregion

        /// <summary>
        /// 调整金额
        /// </summary>
        public decimal ChangeTotal { get; set; }
        #region 草稿状态(草稿)
        /// <summary>
        /// 【表体】草稿
        /// </summary>
        public bool Draft { get; set; }
        #endregion

        #region 当前单据类型
        /// <summary>
        /// 当前单据类型
        /// </summary>
        public BillType BillType { get; set; }
        #endregion

        /// <summary>
        /// 单据行状态
        /// </summary>
        public ModifyAuditBillDetailState BillDetailState { get; set; }

        #region 商品名称
        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;
        #endregion

        #region 序列号


        /// <summary>
        /// Serial number text of the row.
        /// </summary>
        public string Serial { get; set; }

        #endregion
        #region 针加序列号相关
        /// <summary>
        /// Serial-number flag of the product, kept with SerialLength for serial handling.
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// Expected length of the serial number.
        /// </summary>
        public int SerialLength { get; set; }


        #endregion
        #region 商品摘要

        /// <summary>
        /// Product summary text. Remarks2 below holds the extended attributes.
        /// </summary>
        public string Remarks1 { get; set; }


        #endregion
        #region 商品扩展属性
        /// <summary>
        /// 【表体】商品扩展属性
        /// </summary>
        public string Remarks2 { get; set; }
        #endregion
    }
}
