/*
 * Maps one inspection-request line to the Bill_SelfMadePQSendBill table through the TableMapper
 * and ColumnMapper attributes. ID is the identity primary key, and BillNumberId holds the owning
 * header's bill number id, so one header can own many lines. Each line records the production task
 * it belongs to in the TaskBill fields and its direct source bill in the FromBill fields.
 * Quantities come in pairs, a base-unit value and a float-unit value, from Qty and FloatQty
 * through the qualified, fail, concession, reject, trash and reach totals. ProduceDate and
 * ValidDate are held as text rather than dates, so nothing here parses or checks them.
 */
using System;
using System.ComponentModel.DataAnnotations;

using TelriDor.Web.Models;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.SelfMadePQSend
{
    /// <summary>
    /// 生产送检明细表 一张任务明细可能存在多张送检
    /// </summary>
    [Serializable]
    [TableMapper("Bill_SelfMadePQSendBill", "生产送检明细表 一张任务明细可能存在多张送检")]
    public class Bill_SelfMadePQSendBillDetailEntity
    {
        /// <summary>
        /// Sets nothing, so a new line starts with zero in every numeric field, false in Draft and
        /// IsBillRefer, null in every string, and BillType's zero value in TaskBillType. A PQType
        /// of zero matches the "not enabled" code listed on that property, and every quality total
        /// starts at zero until it is assigned. Quantity columns are NUMERIC(28,8), so a value such
        /// as 3.123456789 cannot be stored with all its digits, because only eight decimal places
        /// are kept.
        /// </summary>
        public Bill_SelfMadePQSendBillDetailEntity()
        {
        }
        /// <summary>
        /// 单据编号
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDataType = "BIGINT", ColumnDescription = "单据编号")]

        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDataType = "INT", ColumnDescription = "单据类型")]
        public int BillType { get; set; }
        /// <summary>
        /// 自增ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "INT", IsPrimaryKey = true, ColumnDescription = "自增ID", IsIdentity = true)]
        public long ID { get; set; }

        /// <summary>
        ///  PID
        /// </summary>
        [ColumnMapper(ColumnName = "PID", ColumnDataType = "INT", ColumnDescription = "商品ID")]
        public int PID { get; set; }

        /// <summary>
        ///  质检方式
        ///  0=不启用
        ///  1=全检
        ///  2=抽检
        ///  3=免检
        /// </summary>
        [ColumnMapper(ColumnName = "PQType", ColumnDataType = "TINYINT", ColumnDescription = "质检方式 0=不启用、1=全检、2=抽检、3=免检")]
        public int PQType { get; set; }

        /// <summary>
        ///  PQRatio.
        /// </summary>
        [ColumnMapper(ColumnName = "PQRatio", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "抽检比率")]
        public decimal PQRatio { get; set; }

        /// <summary>
        /// 自由项
        /// </summary>
        [ColumnMapper(ColumnName = "ItemID", ColumnDataType = "INT", ColumnDescription = "自由项")]
        public int ItemID { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [ColumnMapper(ColumnName = "ProduceDate", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "生产日期")]
        public string ProduceDate { get; set; }

        /// <summary>
        ///  ValidDate.
        /// </summary>
        [ColumnMapper(ColumnName = "ValidDate", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "效期")]
        public string ValidDate { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ColumnMapper(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "批号")]
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 数量（基本单位）
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 浮动换算单位
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT", ColumnDescription = "浮动换算单位")]
        public int FloatUID { get; set; }


        /// <summary>
        /// 基本单位  浮动的换算率
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位浮动换算率")]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 记录的单位信息  以便汇总 比如 KG   RMB
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { get; set; }


        /// <summary>
        /// 浮动计量单位数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "浮动数量")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public string Remarks { get; set; }

        /// <summary>
        /// 是否草稿
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        public bool Draft { get; set; }

        /// <summary>
        ///  生产任务单- 派工间接记录一个
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "生产任务单,派工间接记录一个")]
        public long TaskBillNumberID { get; set; }

        /// <summary>
        ///  ProductTaskBillID
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillID", ColumnDataType = "INT", ColumnDescription = "生产任务单,派工间接记录一个")]
        public long TaskBillID { get; set; }

        /// <summary>
        /// 生产任务单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillType", ColumnDataType = "INT", ColumnDescription = "生产任务单,派工间接记录一个")]
        public BillType TaskBillType { get; set; }

        /// <summary>
        /// 直接来源单据- 单据编号ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "直接来源单据，派工单")]
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 直接来源单据- 单据 自增ID
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "INT", ColumnDescription = "直接来源单据，派工单")]
        public long FromBillID { get; set; }

        /// <summary>
        /// 直接来源单据- 来源单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "直接来源单据，派工单")]
        public int FromBillType { get; set; }

        /// <summary>
        ///  ShowOrder
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }



        /// <summary>
        /// PQQualifiedQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal PQQualifiedQty { set; get; }

        /// <summary>
        /// PQQualifiedFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检合格浮动总数量")]
        public decimal PQQualifiedFloatQty { set; get; }

        /// <summary>
        /// PQFailQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQFailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格数量")]
        public decimal PQFailQty { set; get; }

        /// <summary>
        /// PQFailFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQFailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动数量")]
        public decimal PQFailFloatQty { set; get; }

        /// <summary>
        /// PQConcessionQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量")]
        public decimal PQConcessionQty { set; get; }

        /// <summary>
        /// PQConcessionFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收浮动总数量")]
        public decimal PQConcessionFloatQty { set; get; }

        /// <summary>
        /// PQRejectQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收总数量")]
        public decimal PQRejectQty { set; get; }

        /// <summary>
        /// PQRejectFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收浮动总数量")]
        public decimal PQRejectFloatQty { set; get; }

        /// <summary>
        /// PQTrashQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量")]
        public decimal PQTrashQty { set; get; }

        /// <summary>
        /// PQTrashFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废浮动总数量")]
        public decimal PQTrashFloatQty { set; get; }

        /// <summary>
        /// IsQCDone
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone", ColumnDataType = "TINYINT", ColumnDescription = "是否质检完成")]
        public int IsQCDone { set; get; }

        /// <summary>
        /// IsBillRefer
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，质检单")]
        public bool IsBillRefer { set; get; }

        /// <summary>
        /// PQReachQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检单回写的送检基本单位总数量")]
        public decimal PQReachQty { set; get; }

        /// <summary>
        /// PQReachFloatQty
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检单回写的送检浮动基本单位总数量")]
        public decimal PQReachFloatQty { set; get; }
    }
}
