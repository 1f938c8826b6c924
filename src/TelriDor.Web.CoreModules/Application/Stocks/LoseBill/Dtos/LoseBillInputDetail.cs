/*
 * Represents one row of a submitted loss bill and maps to LoseBillDetailEntity. Most numeric
 * fields are nullable, so missing values reach LoseBillDetailValidator as null. The validator then
 * either rejects them or, for PID, UID, MUID and ItemID, checks them as 0 in its database lookups.
 * Only Qty carries an annotation-level [Required] check.
 */
using Galbenia.AutoMappers;
using TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain;
using TelriDor.Web.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Stocks.LoseBill.Dtos
{
    [CreateMapTo(typeof(LoseBillDetailEntity))]
    public class LoseBillInputDetail
    {
        /// <summary>
        /// Zero-based row position. The validators add 1 for messages and error rows, so index 0 is
        /// reported as row 1.
        /// </summary>
        public int __RowIndex { get; set; }
        public long BillNumberID { get; set; }
        /// <summary>
        /// Passed unchanged to the product validator, but checked as 0 when null in the unit,
        /// batch-number, free-item and service-goods checks.
        /// </summary>
        public int? PID { get; set; }
        /// <summary>
        /// 计价方式 1：均摊 0:个别
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// FullName is passed to every row check for use in its error message.
        /// </summary>
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string Remarks { get; set; }
        public Nullable<int> ID { get; set; }
        /// <summary>
        /// 输入的成本价
        /// </summary>
        public Nullable<decimal> InputCostPrice { get; set; }
        /// <summary>
        /// 成本价计算自增列
        /// </summary>
        public Nullable<int> GoodsCostOrder { get; set; }
        /// <summary>
        /// 批号
        /// </summary>
        public string GoodsNumber { get; set; }
        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }
        /// <summary>
        /// 有效日期
        /// </summary>
        public string ValidDate { get; set; }
        /// <summary>
        /// 成本价单价
        /// </summary>
        public decimal? GoodsCostPrice { get; set; }
        /// <summary>
        /// 是否输入成本价
        /// </summary>
        public bool IsInputCostPrice { get; set; } = false;
        public int? SID { get; set; }
        /// <summary>
        /// 基本单位数量
        /// </summary>
        [Required(ErrorMessage = "数量不能为空！")]
        public decimal? Qty { get; set; }
        /// <summary>
        /// Price and Total may be zero but not null. The detail validator rejects a null in either
        /// one, and it tests them only after the quantity rules.
        /// </summary>
        public Nullable<decimal> Price { get; set; }
        public Nullable<decimal> Total { get; set; }
        public bool IsBaseUnitID { get; set; }
        //基本单位ID
        public Nullable<int> UID { get; set; }
        //计量单位ID
        public Nullable<int> MUID { get; set; }
        /// <summary>
        /// 计量单位数量
        /// </summary>
        public Nullable<decimal> MQty { get; set; }
        public Nullable<decimal> MUnitRate { get; set; }
        public string MUnitMsg { get; set; }
        public Nullable<decimal> MPrice { get; set; }
        //浮动单位ID
        public Nullable<int> FloatUID { get; set; }
        /// <summary>
        /// FloatUnitRate and FloatQty must be non-null only when the double-unit setting is on and
        /// FloatUID is above 0.
        /// </summary>
        public Nullable<decimal> FloatUnitRate { get; set; }
        public string FloatUnitMsg { get; set; }
        public string FloatUnit { get; set; }
        public Nullable<decimal> FloatQty { get; set; }
        /// <summary>
        /// Validated against the bill's KOutID, with CargoFullName passed along for the message.
        /// </summary>
        public Nullable<int> CargoID { get; set; }//货位ID
        public string CargoFullName { get; set; }
        /// <summary>
        /// A null ItemID is checked as 0 in the free-item check.
        /// </summary>
        public Nullable<int> ItemID { get; set; }
        public Nullable<int> ShowOrder { get; set; }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 是否期初
        /// </summary>
        public bool IsIni { get; set; }
        public Nullable<int> RedWord { get; set; }
        /// <summary>
        /// 附属ID
        /// </summary>
        public Nullable<int> KID { get; set; }
        public Nullable<int> IfWX { get; set; }

        #region 序列号相关字段
        /// <summary>
        /// 序列号状态值 0 不存在序列号的商品 1 检查库存有无序列号 2 有序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 是否序列号商品
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public Nullable<int> SerialLength { get; set; }
        #endregion

        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }
        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }
    }
}
