using System;
using JalviTec.ORM;
namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 委外送检明细表 一张任务明细可能存在多张送检
    /// </summary>
    [TableMapper("Bill_SubcontractPQSendBill", "委外送检明细表 一张任务明细可能存在多张送检")]
    [Serializable]
    public class Bill_SubcontractPQSendBillEntity
    {
        #region	构造函数
        /// <summary>
        /// 委外送检明细表 一张任务明细可能存在多张送检
        /// </summary>
        public Bill_SubcontractPQSendBillEntity()
        {
        }

        #endregion
        #region	字段和属性定义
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
        [ColumnMapper(ColumnName = "ID", ColumnDataType = "BIGINT", IsPrimaryKey = true, IsIdentity = true, ColumnDescription = "自增ID")]
        public long ID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        [ColumnMapper(ColumnName = "PID", ColumnDataType = "BIGINT", ColumnDescription = "商品ID")]
        public long PID { get; set; }

        /// <summary>
        /// 质检方式 0=不启用、1=全检、2=抽检、3=免检
        /// </summary>
        [ColumnMapper(ColumnName = "PQType", ColumnDataType = "TINYINT", ColumnDescription = "质检方式 0=不启用、1=全检、2=抽检、3=免检")]
        public byte PQType { get; set; }

        /// <summary>
        /// 抽检比率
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
        public String ProduceDate { get; set; }

        /// <summary>
        /// 效期
        /// </summary>
        [ColumnMapper(ColumnName = "ValidDate", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "效期")]
        public String ValidDate { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ColumnMapper(ColumnName = "GoodsNumber", ColumnDataType = "NVARCHAR(200)", ColumnDescription = "批号")]
        public String GoodsNumber { get; set; }

        /// <summary>
        /// 基本单位数量
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 浮动换算单位
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDataType = "INT", ColumnDescription = "浮动换算单位")]
        public int FloatUID { get; set; }

        /// <summary>
        /// 基本单位浮动换算率
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位浮动换算率")]
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 浮动单位信息
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public String FloatUnitMsg { get; set; }

        /// <summary>
        /// 浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "浮动数量")]
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDataType = "NVARCHAR(600)", ColumnDescription = "摘要")]
        public String Remarks { get; set; }

        /// <summary>
        /// 草稿
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        public bool Draft { get; set; }

        /// <summary>
        /// 生产任务单,派工间接记录一个
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillNumberID", ColumnDataType = "INT", ColumnDescription = "生产任务单,派工间接记录一个")]
        public int TaskBillNumberID { get; set; }

        /// <summary>
        /// 生产任务单,派工间接记录一个
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillID", ColumnDataType = "INT", ColumnDescription = "生产任务单,派工间接记录一个")]
        public int TaskBillID { get; set; }

        /// <summary>
        /// 生产任务单,派工间接记录一个
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillType", ColumnDataType = "INT", ColumnDescription = "生产任务单,派工间接记录一个")]
        public int TaskBillType { get; set; }

        /// <summary>
        /// 直接来源单据，派工单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDataType = "BIGINT", ColumnDescription = "直接来源单据，派工单")]
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 直接来源单据，派工单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDataType = "BIGINT", ColumnDescription = "直接来源单据，派工单")]
        public long FromBillID { get; set; }

        /// <summary>
        /// 直接来源单据，派工单
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDataType = "INT", ColumnDescription = "直接来源单据，派工单")]
        public int FromBillType { get; set; }

        /// <summary>
        /// 排序编号
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { get; set; }

        /// <summary>
        /// 基本单位质检合格总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位质检合格总数量")]
        public decimal PQQualifiedQty { get; set; }

        /// <summary>
        /// 质检合格浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检合格浮动总数量")]
        public decimal PQQualifiedFloatQty { get; set; }

        /// <summary>
        /// 基本单位不合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQFailQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格数量")]
        public decimal PQFailQty { get; set; }

        /// <summary>
        /// 基本单位不合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQFailFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "基本单位不合格浮动数量")]
        public decimal PQFailFloatQty { get; set; }

        /// <summary>
        /// 让步接收总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收总数量")]
        public decimal PQConcessionQty { get; set; }

        /// <summary>
        /// 让步接收浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "让步接收浮动总数量")]
        public decimal PQConcessionFloatQty { get; set; }

        /// <summary>
        /// 拒收总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收总数量")]
        public decimal PQRejectQty { get; set; }

        /// <summary>
        /// 拒收浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "拒收浮动总数量")]
        public decimal PQRejectFloatQty { get; set; }

        /// <summary>
        /// 报废总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废总数量")]
        public decimal PQTrashQty { get; set; }

        /// <summary>
        /// 报废浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "报废浮动总数量")]
        public decimal PQTrashFloatQty { get; set; }

        /// <summary>
        /// 是否质检完成
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone", ColumnDataType = "TINYINT", ColumnDescription = "是否质检完成")]
        public byte IsQCDone { get; set; }

        /// <summary>
        /// 是否被下游单据引用，质检单
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDataType = "BIT", ColumnDescription = "是否被下游单据引用，质检单")]
        public bool IsBillRefer { get; set; }

        /// <summary>
        /// 质检单回写的送检基本单位总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检单回写的送检基本单位总数量")]
        public decimal PQReachQty { get; set; }

        /// <summary>
        /// 质检单回写的送检浮动基本单位总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachFloatQty", ColumnDataType = "NUMERIC(28,8)", ColumnDescription = "质检单回写的送检浮动基本单位总数量")]
        public decimal PQReachFloatQty { get; set; }
        #endregion
    }
}
