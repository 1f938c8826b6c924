using System;
using JalviTec.ORM;

namespace TelriDor.Repository.Entitys
{
    /// <summary>
    /// 生产送检明细表 一张任务明细可能存在多张送检
    /// </summary>
    [TableMapper("Bill_SelfMadePQSendBill", "生产送检明细表 一张任务明细可能存在多张送检")]
    [Serializable]
    public class Bill_SelfMadePQSendBill
    {
        /// <summary>
        /// 单据编码
        /// </summary>
        [ColumnMapper(ColumnName = "BillNumberId", ColumnDescription = "单据编号", ColumnDataType = "BIGINT")]
        public Int64 BillNumberId { set; get; }
        /// <summary>
        /// 单据类型
        /// </summary>
        [ColumnMapper(ColumnName = "BillType", ColumnDescription = "单据类型", ColumnDataType = "INT")]
        public int BillType { set; get; }
        /// <summary>
        /// 自增ID
        /// </summary>
        [ColumnMapper(ColumnName = "ID", ColumnDescription = "自增ID", ColumnDataType = "INT", IsPrimaryKey = true, IsIdentity = true)]
        public int ID { set; get; }
        /// <summary>
        /// 商品ID
        /// </summary>
        [ColumnMapper(ColumnName = "PID", ColumnDescription = "商品ID", ColumnDataType = "BIGINT")]
        public int PID { set; get; }
        /// <summary>
        /// 质检方式 0=不启用、1=全检、2=抽检、3=免检
        /// </summary>
        [ColumnMapper(ColumnName = "PQType", ColumnDescription = "质检方式 0=不启用、1=全检、2=抽检、3=免检", ColumnDataType = "TINYINT")]
        public int PQType { set; get; }
        /// <summary>
        /// 抽检比率
        /// </summary>
        [ColumnMapper(ColumnName = "PQRatio", ColumnDescription = "抽检比率", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRatio { set; get; }
        /// <summary>
        /// 自由项
        /// </summary>
        [ColumnMapper(ColumnName = "ItemID", ColumnDescription = "自由项", ColumnDataType = "INT")]
        public int ItemID { set; get; }
        /// <summary>
        /// 生产日期
        /// </summary>
        [ColumnMapper(ColumnName = "ProduceDate", ColumnDescription = "生产日期", ColumnDataType = "NVARCHAR(200)")]
        public string ProduceDate { set; get; }
        /// <summary>
        /// 效期
        /// </summary>
        [ColumnMapper(ColumnName = "ValidDate", ColumnDescription = "效期", ColumnDataType = "NVARCHAR(200)")]
        public string ValidDate { set; get; }
        /// <summary>
        /// 批号
        /// </summary>
        [ColumnMapper(ColumnName = "GoodsNumber", ColumnDescription = "批号", ColumnDataType = "NVARCHAR(200)")]
        public string GoodsNumber { set; get; }
        /// <summary>
        /// 基本单位数量
        /// </summary>
        [ColumnMapper(ColumnName = "Qty", ColumnDescription = "基本单位数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal Qty { set; get; }
        /// <summary>
        /// 浮动换算单位
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUID", ColumnDescription = "浮动换算单位", ColumnDataType = "INT")]
        public int FloatUID { set; get; }
        /// <summary>
        /// 基本单位浮动换算率
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitRate", ColumnDescription = "基本单位浮动换算率", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatUnitRate { set; get; }
        /// <summary>
        /// 浮动计算信息
        /// </summary>
        [ColumnMapper(ColumnName = "FloatUnitMsg", ColumnDataType = "NVARCHAR(100)")]
        public string FloatUnitMsg { set; get; }
        /// <summary>
        /// 浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "FloatQty", ColumnDescription = "浮动数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal FloatQty { set; get; }
        /// <summary>
        /// 摘要
        /// </summary>
        [ColumnMapper(ColumnName = "Remarks", ColumnDescription = "摘要", ColumnDataType = "NVARCHAR(600)")]
        public string Remarks { set; get; }
        /// <summary>
        /// 暂存标识字段
        /// </summary>
        [ColumnMapper(ColumnName = "Draft", ColumnDataType = "BIT")]
        public bool Draft { set; get; }

        #region 拉动作业需要的追踪字段


        /// <summary>
        /// 生产任务单,派工间接记录一个 上游任务单时和FrombillnumberId一致
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillNumberID", ColumnDescription = "生产任务单,派工间接记录一个 上游任务单时和FrombillnumberId一致", ColumnDataType = "BIGINT")]
        public Int64 TaskBillNumberID { set; get; }
        /// <summary>
        /// 生产任务单,派工间接记录一个 上游任务单时和FrombillnumberId一致
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillID", ColumnDescription = "生产任务单,派工间接记录一个 上游任务单时和FrombillnumberId一致", ColumnDataType = "INT")]
        public int TaskBillID { set; get; }
        /// <summary>
        /// 生产任务单,派工间接记录一个 上游任务单时和FrombillnumberId一致
        /// </summary>
        [ColumnMapper(ColumnName = "TaskBillType", ColumnDescription = "生产任务单,派工间接记录一个 上游任务单时和FrombillnumberId一致", ColumnDataType = "INT")]
        public int TaskBillType { set; get; }
        /// <summary>
        /// 直接来源单据，派工单 上游任务单时和TaskbillnumberId一致
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillNumberID", ColumnDescription = "直接来源单据，派工单 上游任务单时和TaskbillnumberId一致", ColumnDataType = "BIGINT")]
        public Int64 FromBillNumberID { set; get; }
        /// <summary>
        /// 直接来源单据，派工单 上游任务单时和TaskbillnumberId一致
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillID", ColumnDescription = "直接来源单据，派工单 上游任务单时和TaskbillnumberId一致", ColumnDataType = "INT")]
        public int FromBillID { set; get; }
        /// <summary>
        /// 直接来源单据，派工单 上游任务单时和TaskbillnumberId一致
        /// </summary>
        [ColumnMapper(ColumnName = "FromBillType", ColumnDescription = "直接来源单据，派工单 上游任务单时和TaskbillnumberId一致", ColumnDataType = "INT")]
        public int FromBillType { set; get; }
        /// <summary>
        /// 排序字段
        /// </summary>
        [ColumnMapper(ColumnName = "ShowOrder", ColumnDataType = "INT")]
        public int ShowOrder { set; get; }

        /// <summary>
        /// 质检合格基本单位总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedQty", ColumnDescription = "基本单位质检合格总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedQty { set; get; }
        /// <summary>
        /// 质检合格浮动总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQQualifiedFloatQty", ColumnDescription = "质检合格浮动总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQQualifiedFloatQty { set; get; }
        /// <summary>
        /// 质检不合格数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQFailQty", ColumnDescription = "基本单位不合格数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQFailQty { set; get; }
        /// <summary>
        /// 质检不合格浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQFailFloatQty", ColumnDescription = "基本单位不合格浮动数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQFailFloatQty { set; get; }
        /// <summary>
        /// 让步接收数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionQty", ColumnDescription = "让步接收总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionQty { set; get; }
        /// <summary>
        /// 让步接收浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQConcessionFloatQty", ColumnDescription = "让步接收浮动总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQConcessionFloatQty { set; get; }
        /// <summary>
        /// 拒收数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectQty", ColumnDescription = "拒收总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectQty { set; get; }
        /// <summary>
        /// 拒收浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQRejectFloatQty", ColumnDescription = "拒收浮动总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQRejectFloatQty { set; get; }
        /// <summary>
        /// 报废数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashQty", ColumnDescription = "报废总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashQty { set; get; }
        /// <summary>
        /// 报废浮动数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQTrashFloatQty", ColumnDescription = "报废浮动总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQTrashFloatQty { set; get; }
        /// <summary>
        /// 是否质检完成
        /// </summary>
        [ColumnMapper(ColumnName = "IsQCDone", ColumnDescription = "是否质检完成", ColumnDataType = "INT")]
        public int IsQCDone { set; get; }
        /// <summary>
        /// 是否被下游单据引用，质检单
        /// </summary>
        [ColumnMapper(ColumnName = "IsBillRefer", ColumnDescription = "是否被下游单据引用，质检单", ColumnDataType = "BIT")]
        public bool IsBillRefer { set; get; }

        /// <summary>
        /// 质检单回写的送检基本单位总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachQty", ColumnDescription = "质检单回写的送检基本单位总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachQty { set; get; }
        /// <summary>
        /// 质检单回写的送检浮动基本单位总数量
        /// </summary>
        [ColumnMapper(ColumnName = "PQReachFloatQty", ColumnDescription = "质检单回写的送检浮动基本单位总数量", ColumnDataType = "NUMERIC(28,8)")]
        public decimal PQReachFloatQty { set; get; }


        #endregion
    }

}
